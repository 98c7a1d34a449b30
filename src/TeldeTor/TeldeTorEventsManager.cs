using Game.Main;
using Game.Network.Chat;
using UnityEngine.Events;

namespace TeldeTor
{
    public class TeldeTorEventsManager : EventManager
    {
        #region LISTENS STAFF
        UnityAction m_ChatLogedin;
        UnityAction<ChatRoom> m_ChatJoinedRoom;
        UnityAction<ChatRoom> m_ChatLeftRoom;
        UnityAction<ChatRoom, ChatMessage> m_OnChatMessage;
        #endregion
        #region EVENTS INVOKERS

        public void OnChatLogedin()
        {
            if (m_ChatLogedin != null)
                m_ChatLogedin();
        }

        public void AddChatLogedinListener(UnityAction cb)
        {
            m_ChatLogedin += cb;
        }

        public void OnChatJoinedRoom(ChatRoom room)
        {
            if (m_ChatJoinedRoom != null)
                m_ChatJoinedRoom(room);
        }

        public void AddChatJoinedRoomListener(UnityAction<ChatRoom> cb)
        {
            m_ChatJoinedRoom += cb;
        }

        public void OnChatLeftRoom(ChatRoom room)
        {
            if (m_ChatLeftRoom != null)
                m_ChatLeftRoom(room);
        }

        public void AddChatLeftRoomListener(UnityAction<ChatRoom> cb)
        {
            m_ChatLeftRoom += cb;
        }

        public void OnChatMessage(ChatRoom room, ChatMessage message)
        {
            if (m_OnChatMessage != null)
                m_OnChatMessage(room, message);
        }

        public void AddOnChatMessageListener(UnityAction<ChatRoom, ChatMessage> cb)
        {
            m_OnChatMessage += cb;
        }
        #endregion
    }
}
