// Stand-in for Matrix.Xmpp.Client.Message (MatriX XMPP client): a <message/> stanza with its type, body, history delay and MUC user extension.
using Matrix.Xmpp.Base;

namespace Matrix.Xmpp.Client
{
    public class Message : Stanza
    {
        public Message() : base(Namespaces.Client, "message")
        {
        }

        /// <summary>The type attribute; Normal when absent.</summary>
        public MessageType Type
        {
            get { return GetAttributeEnum("type", MessageType.Normal); }
            set
            {
                if (value == MessageType.Normal)
                {
                    SetAttribute("type", (string)null);
                }
                else
                {
                    SetAttributeEnum("type", value);
                }
            }
        }

        public string Body
        {
            get { return GetTag("body"); }
            set { SetTag("body", value); }
        }

        public Matrix.Xmpp.Delay.Delay Delay
        {
            get { return Element<Matrix.Xmpp.Delay.Delay>(); }
            set { Replace(value); }
        }

        public Matrix.Xmpp.Muc.User.X XMucUser
        {
            get { return Element<Matrix.Xmpp.Muc.User.X>(); }
            set { Replace(value); }
        }
    }
}
