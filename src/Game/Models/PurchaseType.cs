/*
 * Purchase categories, internal to this assembly; Count is 4.
 */
namespace Game.Models
{
    internal enum PurchaseType
    {
        Resources,
        Special,
        Arena,
        Events,
        Count
    }
}
