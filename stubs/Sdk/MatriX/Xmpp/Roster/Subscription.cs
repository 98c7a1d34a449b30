// Stand-in for the Matrix.Xmpp.Roster namespace (MatriX XMPP client): Chat.cs imports it and turns the roster off (AutoRoster = false); the subscription states of a roster item are all it holds here.
namespace Matrix.Xmpp.Roster
{
    public enum Subscription
    {
        None,
        To,
        From,
        Both,
        Remove
    }
}
