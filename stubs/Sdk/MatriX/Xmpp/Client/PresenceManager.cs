// Stand-in for Matrix.Xmpp.Client.PresenceManager (MatriX XMPP client): Chat.cs only creates it for the client after login.
namespace Matrix.Xmpp.Client
{
    public class PresenceManager
    {
        private readonly XmppClient m_XmppClient;

        public PresenceManager(XmppClient xmppClient)
        {
            m_XmppClient = xmppClient;
        }
    }
}
