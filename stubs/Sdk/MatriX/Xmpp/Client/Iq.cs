// Stand-in for Matrix.Xmpp.Client.Iq (MatriX XMPP client): an <iq/> stanza with its type; its payload is read with Element<T>().
using Matrix.Xmpp.Base;

namespace Matrix.Xmpp.Client
{
    public class Iq : Stanza
    {
        public Iq() : base(Namespaces.Client, "iq")
        {
        }

        public IqType Type
        {
            get { return GetAttributeEnum("type", IqType.Get); }
            set { SetAttributeEnum("type", value); }
        }
    }
}
