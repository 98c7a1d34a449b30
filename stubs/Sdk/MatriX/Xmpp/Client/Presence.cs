// Stand-in for Matrix.Xmpp.Client.Presence (MatriX XMPP client): a <presence/> stanza with its type and MUC user extension.
using Matrix.Xmpp.Base;

namespace Matrix.Xmpp.Client
{
    public class Presence : Stanza
    {
        public Presence() : base(Namespaces.Client, "presence")
        {
        }

        /// <summary>The type attribute; Available when absent.</summary>
        public PresenceType Type
        {
            get { return GetAttributeEnum("type", PresenceType.Available); }
            set
            {
                if (value == PresenceType.Available)
                {
                    SetAttribute("type", (string)null);
                }
                else
                {
                    SetAttributeEnum("type", value);
                }
            }
        }

        public Matrix.Xmpp.Muc.User.X MucUser
        {
            get { return Element<Matrix.Xmpp.Muc.User.X>(); }
            set { Replace(value); }
        }
    }
}
