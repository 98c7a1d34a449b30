// Stand-in for Google Play's receipt signature (Unity IAP, UnityEngine.Purchasing.Security): the stand-in store signs a purchase's json with HMAC-SHA256 keyed by the Google Play tangle bytes, base64; the validator checks it the same way.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine.Purchasing.Security
{
    internal static class GooglePlayReceiptSignature
    {
        internal static string Sign(byte[] key, string json)
        {
            using (var hmac = new HMACSHA256(key))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(json)));
            }
        }

        internal static bool Verify(byte[] key, string json, string signature)
        {
            byte[] given;
            try
            {
                given = Convert.FromBase64String(signature);
            }
            catch (FormatException)
            {
                return false;
            }
            using (var hmac = new HMACSHA256(key))
            {
                return CryptographicOperations.FixedTimeEquals(hmac.ComputeHash(Encoding.UTF8.GetBytes(json)), given);
            }
        }
    }
}
