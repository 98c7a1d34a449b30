using System.Collections.Generic;
using Game.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace TeldeTor
{
    public static class TeldeTorBase
    {
        public static UnityAction<Dictionary<string, string>> m_OnPlayerAuthorized;

        public static void InitializeTeldeTor()
        {
            string login = PlayerPrefsHelper.GetTeldetorLogin();
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(PlayerPrefsHelper.GetTeldetorToken()))
            {
                Debug.Log("TeldeTor: the player isn't authorized yet");
                return;
            }
            Dictionary<string, string> info = new Dictionary<string, string>();
            info.Add("id", login);
            string email = PlayerPrefsHelper.GetTeldetorEmail();
            if (!string.IsNullOrEmpty(email))
            {
                info.Add("email", email);
            }
            if (m_OnPlayerAuthorized != null)
            {
                m_OnPlayerAuthorized(info);
            }
        }
    }
}
