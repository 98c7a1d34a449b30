// Stand-in for Firebase.Analytics (Firebase Unity SDK, analytics): logs what the game reports; with collection off, events are dropped.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        internal string Name { get; private set; }
        internal string Value { get; private set; }
    }

    public static class FirebaseAnalytics
    {
        private static bool m_CollectionEnabled = true;

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            m_CollectionEnabled = enabled;
            Debug.Log("FirebaseAnalytics.SetAnalyticsCollectionEnabled: " + enabled);
        }

        public static void SetUserId(string userId)
        {
            Debug.Log("FirebaseAnalytics.SetUserId: " + userId);
        }

        public static void SetUserProperty(string name, string property)
        {
            Debug.Log("FirebaseAnalytics.SetUserProperty: " + name + " = " + property);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            string text = name + " {" + string.Join(", ", parameters.Select(p => p.Name + ": " + p.Value)) + "}";
            Debug.Log(m_CollectionEnabled ? "FirebaseAnalytics.LogEvent: " + text : "FirebaseAnalytics.LogEvent (collection off, dropped): " + text);
        }
    }
}
