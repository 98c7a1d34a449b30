// Stand-in for Matrix.Xmpp.Client.MessageEventArgs, PresenceEventArgs and IqEventArgs (MatriX XMPP client): the arguments of the stanza events.
namespace Matrix.Xmpp.Client
{
    public class MessageEventArgs : Matrix.EventArgs
    {
        public MessageEventArgs(Message message)
        {
            Message = message;
        }

        public Message Message { get; private set; }
    }

    public class PresenceEventArgs : Matrix.EventArgs
    {
        public PresenceEventArgs(Presence presence)
        {
            Presence = presence;
        }

        public Presence Presence { get; private set; }
    }

    public class IqEventArgs : Matrix.EventArgs
    {
        public IqEventArgs(Iq iq)
        {
            Iq = iq;
        }

        public Iq Iq { get; private set; }
    }
}
