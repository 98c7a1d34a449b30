// Stand-in for Matrix.License.LicenseManager (MatriX XMPP client): the client's licence check. No key verifies here, so every key is refused and XmppClient.Open reports the refusal.
using System;
using UnityEngine;

namespace Matrix.License
{
    public static class LicenseManager
    {
        private static string m_Error = "no licence was set";

        /// <summary>
        /// The real client verifies the key against its issuer; no issuer stands behind this stand-in, so the key is refused.
        /// </summary>
        public static void SetLicense(string license)
        {
            m_Error = string.IsNullOrEmpty(license) ? "empty licence key" : "licence key refused: it does not verify";
            Debug.LogWarning("MatriX LicenseManager.SetLicense: " + m_Error);
        }

        internal static LicenseException GetRefusal()
        {
            return new LicenseException("MatriX: " + m_Error + "; the client does not connect");
        }
    }

    public class LicenseException : Exception
    {
        public LicenseException(string message) : base(message)
        {
        }
    }
}
