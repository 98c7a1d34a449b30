// Stand-in for Matrix.Xmpp.Namespaces (MatriX XMPP client): the XML namespaces of the elements the game reads and writes.
namespace Matrix.Xmpp
{
    public static class Namespaces
    {
        public const string Client = "jabber:client";
        public const string Delay = "urn:xmpp:delay";
        public const string Muc = "http://jabber.org/protocol/muc";
        public const string MucUser = "http://jabber.org/protocol/muc#user";
    }
}
