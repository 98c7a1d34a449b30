/*
 * The chat's link with the game around it: the game's custom messages go to the listener set with
 * SetCustomMessageListener, showing or hiding the chat goes to the one set with
 * SetSetVisibleListener, and every message a joined room receives is reported here.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json.Linq;
using Game.Network.Chat;

namespace TeldeTor
{
    public static class TeldeTorExternalEvents
    {
        private static UnityAction<JObject> m_CustomMessageListener;
        private static Func<bool, bool> m_SetVisibleListener;

        public static void SetCustomMessageListener(UnityAction<JObject> listener)
        {
            m_CustomMessageListener = listener;
        }

        public static void SetSetVisibleListener(Func<bool, bool> listener)
        {
            m_SetVisibleListener = listener;
        }

        public static void SetVisible(bool visible)
        {
            if (m_SetVisibleListener != null)
            {
                m_SetVisibleListener(visible);
            }
        }

        public static void OnMessageReceived(TeldeTorMain.RoomData data, ChatMessage message)
        {
            Debug.Log(string.Format("Chat message {0} in {1} room, unread {2}", message.MessageId, data.m_RoomType, data.m_UnreadMessagesCount));
        }
    }
}
