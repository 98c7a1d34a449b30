// Stand-in for Matrix.Xmpp.Client.IqFilter (MatriX XMPP client): sends an iq with an id for its answer; answers come only over a stream, and the client opens none (see XmppClient.Open).
using System;

namespace Matrix.Xmpp.Client
{
    public class IqFilter
    {
        private readonly XmppClient m_XmppClient;

        public IqFilter(XmppClient xmppClient)
        {
            m_XmppClient = xmppClient;
        }

        public void SendIq(Iq iq, EventHandler<IqEventArgs> callback)
        {
            if (string.IsNullOrEmpty(iq.Id))
            {
                iq.Id = Guid.NewGuid().ToString("N");
            }
            m_XmppClient.Send(iq);
        }
    }
}
