/*
 * Holds one room occupant: its full JID, MUC affiliation, online flag and room state, with a
 * player id derived from the JID on demand.
 */
using System;

namespace Game.Network.Chat
{
	public class ChatMember
	{

        public bool OnLine { get; set; }
        public ChatRoom.RoomState ChatState { get; set; }

        private readonly Matrix.Jid m_Name;

        private Matrix.Xmpp.Muc.Affiliation m_Affiliation;

		private string m_Id;

        public ChatMember(Matrix.Jid name, Matrix.Xmpp.Muc.Affiliation affiliation, bool online) {
            m_Name = name;
            m_Affiliation = affiliation;
            OnLine = online;
            ChatState = ChatRoom.RoomState.Joined;
        }

        public ChatMember(Matrix.Jid name, Matrix.Xmpp.Muc.Affiliation affiliation, bool online, ChatRoom.RoomState state):this(name, affiliation, online)
        {
            ChatState = state;
        }
        public Matrix.Jid GetName() {
            return m_Name;
        }

        public string GetPlayerId()
        {
            if(m_Id == null) {
                String name = GetName().ToString();
                m_Id = name.Substring(name.IndexOf("/", StringComparison.OrdinalIgnoreCase)+1);
            }
            return m_Id;
        }

        public Matrix.Xmpp.Muc.Affiliation GetAffiliation()
        {
            return m_Affiliation;
        }

        public void SetAffiliation(Matrix.Xmpp.Muc.Affiliation aff)
        {
            m_Affiliation = aff;
        }
	}
}
