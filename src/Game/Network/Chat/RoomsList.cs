/*
 * The disco#items query element: empty when asking the conference service for its rooms, and
 * holding one item element (name, jid) per room in the answer.
 */
using Matrix.Xml;

namespace Game.Network.Chat
{
    public class RoomsList : XmppXElement
    {
        public const string NAMESPACE = "http://jabber.org/protocol/disco#items";
        public const string TAG = "query";

        public RoomsList() : base(NAMESPACE, TAG)
        {
        }
    }
}
