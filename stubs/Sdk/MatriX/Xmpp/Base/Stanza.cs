// Stand-in for Matrix.Xmpp.Base.Stanza (MatriX XMPP client): the from, to and id attributes common to message, presence and iq.
using Matrix.Xml;

namespace Matrix.Xmpp.Base
{
    public abstract class Stanza : XmppXElement
    {
        protected Stanza(string ns, string tagName) : base(ns, tagName)
        {
        }

        public Jid From
        {
            get { return GetAttributeJid("from"); }
            set { SetAttribute("from", value); }
        }

        public Jid To
        {
            get { return GetAttributeJid("to"); }
            set { SetAttribute("to", value); }
        }

        public string Id
        {
            get { return GetAttribute("id"); }
            set { SetAttribute("id", value); }
        }
    }
}
