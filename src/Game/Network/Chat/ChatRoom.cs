/*
 * One chat room: its full name, its type and join state, the last messages received in it and the
 * members seen present. Rooms are told apart by reference, not by name.
 */
using System;
using System.Collections.Generic;
using Matrix;
using Matrix.Xmpp.Muc;

namespace Game.Network.Chat
{
    public class ChatRoom
    {
        public enum RoomType
        {
            Global,
            Guild
        }

        public enum RoomState
        {
            Joining,
            Joined
        }

        private const string GLOBAL_ROOM_PREFIX = "gl_";

        private readonly string m_Name;
        private readonly RoomType m_RoomType;
        private RoomState m_State;
        private readonly List<ChatMessage> m_Messages = new List<ChatMessage>();
        private readonly List<ChatMember> m_Members = new List<ChatMember>();

        public ChatRoom(string name, RoomType type, RoomState state)
        {
            m_Name = name;
            m_RoomType = type;
            m_State = state;
        }

        /// <summary>
        /// A room whose local part starts with "gl_" (for example "gl_1@conference.chat.example",
        /// with or without a resource) is the global room; any other is a guild room.
        /// </summary>
        public static RoomType GetChatRoomType(string name)
        {
            return name.StartsWith(GLOBAL_ROOM_PREFIX, StringComparison.OrdinalIgnoreCase) ? RoomType.Global : RoomType.Guild;
        }

        public string GetName()
        {
            return m_Name;
        }

        public RoomType GetRoomType()
        {
            return m_RoomType;
        }

        public RoomState GetState()
        {
            return m_State;
        }

        public void Joined()
        {
            m_State = RoomState.Joined;
        }

        /// <summary>
        /// Keeps the last Chat.MAX_CHAT_MESSAGES messages, dropping the oldest.
        /// </summary>
        public void AddMessage(ChatMessage message)
        {
            m_Messages.Add(message);
            if (m_Messages.Count > Chat.MAX_CHAT_MESSAGES)
            {
                m_Messages.RemoveAt(0);
            }
        }

        public List<ChatMessage> GetMessages()
        {
            return m_Messages;
        }

        public void ClearMessages()
        {
            m_Messages.Clear();
        }

        public List<ChatMember> GetMembers()
        {
            return m_Members;
        }

        public void AddUser(Jid jid, Affiliation affiliation, bool online)
        {
            m_Members.Add(new ChatMember(jid, affiliation, online));
        }

        /// <summary>
        /// jid is the member's full name in the room, "room@host/player".
        /// </summary>
        public void RemoveUser(string jid)
        {
            m_Members.RemoveAll(member => string.Equals(member.GetName().ToString(), jid));
        }
    }
}
