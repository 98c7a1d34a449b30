// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): CrossPlatformValidator checks the receipt it is given and throws IAPSecurityException when it is malformed, from another app, or its signature does not verify with the Google Play key.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class CrossPlatformValidator
    {
        private readonly byte[] m_GooglePublicKey;
        private readonly string m_AppBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            m_GooglePublicKey = googlePublicKey;
            m_AppBundleId = appBundleId;
        }

        public void Validate(string unityIAPReceipt)
        {
            JObject receipt = ParseObject(unityIAPReceipt, "receipt");
            string store = (string)receipt["Store"];
            string payloadText = (string)receipt["Payload"];
            if (string.IsNullOrEmpty(store) || string.IsNullOrEmpty(payloadText))
            {
                throw new IAPSecurityException("receipt has no Store or Payload");
            }
            if (store != "GooglePlay")
            {
                throw new IAPSecurityException("store not supported by this validator: " + store);
            }
            if (m_GooglePublicKey == null)
            {
                throw new IAPSecurityException("cannot validate a Google Play receipt without a Google Play key");
            }

            JObject payload = ParseObject(payloadText, "payload");
            string json = (string)payload["json"];
            string signature = (string)payload["signature"];
            if (string.IsNullOrEmpty(json) || string.IsNullOrEmpty(signature))
            {
                throw new IAPSecurityException("payload has no json or signature");
            }
            if (!GooglePlayReceiptSignature.Verify(m_GooglePublicKey, json, signature))
            {
                throw new IAPSecurityException("invalid signature");
            }

            JObject purchase = ParseObject(json, "purchase");
            if ((string)purchase["packageName"] != m_AppBundleId)
            {
                throw new IAPSecurityException("receipt is for " + (string)purchase["packageName"] + ", not " + m_AppBundleId);
            }
        }

        private static JObject ParseObject(string text, string what)
        {
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(text ?? string.Empty);
                if (obj == null)
                {
                    throw new IAPSecurityException(what + " is empty");
                }
                return obj;
            }
            catch (JsonException e)
            {
                throw new IAPSecurityException(what + " is not JSON: " + e.Message);
            }
            catch (InvalidCastException e)
            {
                throw new IAPSecurityException(what + " is not a JSON object: " + e.Message);
            }
        }
    }
}
