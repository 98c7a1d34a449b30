/*
 * Sends device logs by handing the current Unity activity to a native log-sender object. Both Java
 * objects are created on first use and kept in static fields, so later calls reuse them.
 */
using UnityEngine;

namespace Game.Android.Native
{
    public class LogsHelper
    {
        private static AndroidJavaObject m_Activity;

        private static AndroidJavaObject GetActivity()
        {
            // The current activity is read from UnityPlayer only once and then reused from the
            // cache.
            if (m_Activity == null)
            {
                AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                m_Activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
            }
            return m_Activity;
        }

        private static AndroidJavaObject m_Logger;
        private static AndroidJavaObject GetLogsHelper()
        {
            if (m_Logger == null)
            {
                m_Logger = new AndroidJavaObject("com.obbevik.hmplugins.LogsSender");
            }
            return m_Logger;
        }


        public static void SendLogs()
        {
            var logger = GetLogsHelper();
            logger.Call("sendLogs", GetActivity());
        }
    }
}
