/*
 * Signs a request body with a keyed SHA-1 hash, as an extension on the message string.
 */
namespace Game.Network.DorsaLor
{
    public static class HmacExtension
    {
        public static string WithHmac(this string message, string secret)
        {
            return Game.Network.Utils.WithHmac(message, secret);
        }
    }
}
