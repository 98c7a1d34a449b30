// Stand-in for Matrix.Xmpp.Muc.Affiliation (MatriX XMPP client): a room member's affiliation (XEP-0045).
namespace Matrix.Xmpp.Muc
{
    public enum Affiliation
    {
        None,
        Owner,
        Admin,
        Member,
        Outcast
    }
}
