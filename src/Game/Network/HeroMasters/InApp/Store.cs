/*
 * The stores a purchase can come from, in the order of their names in StringBuffer.
 */
namespace Game.Network.HeroMasters.InApp
{
    public enum Store
    {
        none,
        apple,
        google,
        amazon,
        gameroom,
        steam,
        twitch
    }
}
