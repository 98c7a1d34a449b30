// Stand-in for Matrix.Xmpp.Muc.MucManager (MatriX XMPP client): enters a multi-user chat room by sending the room presence through the client.
using Matrix.Xml;
using Matrix.Xmpp.Client;

namespace Matrix.Xmpp.Muc
{
    public class MucManager
    {
        private readonly XmppClient m_XmppClient;

        public MucManager(XmppClient xmppClient)
        {
            m_XmppClient = xmppClient;
        }

        /// <summary>
        /// Sends &lt;presence to="room/nickname"&gt;&lt;x xmlns="http://jabber.org/protocol/muc"/&gt;&lt;/presence&gt;;
        /// with disableHistory the x asks for no history (maxstanzas="0").
        /// </summary>
        public void EnterRoom(Jid roomJid, string nickname, bool disableHistory)
        {
            var x = new XmppXElement(Namespaces.Muc, "x");
            if (disableHistory)
            {
                var history = new XmppXElement(Namespaces.Muc, "history");
                history.SetAttribute("maxstanzas", "0");
                x.Add(history);
            }

            var presence = new Presence();
            presence.To = new Jid(roomJid.User, roomJid.Server, nickname);
            presence.Add(x);
            m_XmppClient.Send(presence);
        }
    }
}
