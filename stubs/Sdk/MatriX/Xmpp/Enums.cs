// Stand-in for the MatriX XMPP client's stanza enums (Matrix.Xmpp): message, presence and iq types and the presence show value.
namespace Matrix.Xmpp
{
    public enum MessageType
    {
        Normal,
        Chat,
        GroupChat,
        Headline,
        Error
    }

    public enum PresenceType
    {
        Available,
        Unavailable,
        Subscribe,
        Subscribed,
        Unsubscribe,
        Unsubscribed,
        Probe,
        Error
    }

    public enum IqType
    {
        Get,
        Set,
        Result,
        Error
    }

    public enum Show
    {
        NONE,
        Away,
        Chat,
        Dnd,
        Xa
    }
}
