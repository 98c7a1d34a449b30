// Stand-in for Matrix.Xmpp.Muc.User.X, Item and Invite (MatriX XMPP client): the <x xmlns="http://jabber.org/protocol/muc#user"/> extension with its member item and invitations.
using System.Collections.Generic;
using Matrix.Xml;

namespace Matrix.Xmpp.Muc.User
{
    public class X : XmppXElement
    {
        public X() : base(Namespaces.MucUser, "x")
        {
        }

        public Item Item
        {
            get { return Element<Item>(); }
            set { Replace(value); }
        }

        public IEnumerable<Invite> GetInvites()
        {
            return Elements<Invite>();
        }
    }

    public class Item : XmppXElement
    {
        public Item() : base(Namespaces.MucUser, "item")
        {
        }

        public Item(Affiliation affiliation) : this()
        {
            Affiliation = affiliation;
        }

        /// <summary>The affiliation attribute; None when absent.</summary>
        public Affiliation Affiliation
        {
            get { return GetAttributeEnum("affiliation", Affiliation.None); }
            set { SetAttributeEnum("affiliation", value); }
        }
    }

    public class Invite : XmppXElement
    {
        public Invite() : base(Namespaces.MucUser, "invite")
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
    }
}
