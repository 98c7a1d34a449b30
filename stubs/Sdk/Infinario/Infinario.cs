// Stand-in for Infinario.Infinario (Infinario analytics SDK): logs the session, the player's identity and properties, and the tracked events.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Infinario
{
    public class Infinario
    {
        private static readonly Infinario m_Instance = new Infinario();

        private string m_ProjectToken;
        private string m_CustomerId;

        private Infinario()
        {
        }

        public static Infinario GetInstance()
        {
            return m_Instance;
        }

        public void Initialize(string projectToken, string appVersion)
        {
            m_ProjectToken = projectToken;
            Log("Initialize: project " + projectToken + ", app " + appVersion);
        }

        public void TrackSessionStart()
        {
            Track("session_start", new Dictionary<string, object>());
        }

        public void SessionStatus(bool paused)
        {
            Track(paused ? "session_end" : "session_start", new Dictionary<string, object>());
        }

        public void Identify(string customerId)
        {
            Identify(customerId, new Dictionary<string, object>());
        }

        public void Identify(string customerId, Dictionary<string, object> properties)
        {
            m_CustomerId = customerId;
            Log("Identify " + customerId + Format(properties));
        }

        public void Update(Dictionary<string, object> properties)
        {
            Log("Update " + m_CustomerId + Format(properties));
        }

        public void Track(string eventType, Dictionary<string, object> properties)
        {
            Log("Track " + eventType + " for " + (m_CustomerId ?? "anonymous") + Format(properties));
        }

        private void Log(string message)
        {
            Debug.Log("Infinario[" + m_ProjectToken + "]: " + message);
        }

        private static string Format(Dictionary<string, object> properties)
        {
            return properties == null ? string.Empty : " {" + string.Join(", ", properties.Select(kv => kv.Key + ": " + kv.Value)) + "}";
        }
    }
}
