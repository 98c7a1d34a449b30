// Stand-in for the store behind Unity IAP (UnityEngine.Purchasing): answers unpaid, so every purchase ends in OnPurchaseFailed(PaymentDeclined). Only the tests assembly can set PaidForTests; then a purchase is paid with a Google Play receipt signed as Security.GooglePlayReceiptSignature describes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns.Sdk;
using UnityEngine.Purchasing.Security;

[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine.Purchasing
{
    public class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        /// <summary>Set by code under tests/ only (internal to the stand-ins, visible to the Tests assembly).</summary>
        internal static volatile bool PaidForTests;

        private readonly IStoreListener m_Listener;
        private readonly ProductCollection m_Products;

        internal FakeStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            m_Listener = listener;
            // Unity IAP's own fake store (the editor's) prices every product so.
            m_Products = new ProductCollection(definitions.Select(d => new Product(d, new ProductMetadata("$0.01", "USD", 0.01m))).ToList());
        }

        public ProductCollection products => m_Products;

        public void InitiatePurchase(Product product)
        {
            Debug.Log("FakeStore.InitiatePurchase: " + (product == null ? "null" : product.definition.id) + (PaidForTests ? " (paid for tests)" : " (unpaid)"));
            SdkCallbacks.OnLaterFrame(() =>
            {
                if (product == null || !m_Products.all.Contains(product) || !product.availableToPurchase)
                {
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                }
                else if (!PaidForTests)
                {
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
                else
                {
                    WriteReceipt(product);
                    PurchaseProcessingResult result = m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
                    Debug.Log("FakeStore.ProcessPurchase: " + product.definition.id + " => " + result);
                }
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (this is T)
            {
                return (T)(object)this;
            }
            throw new ArgumentException("FakeStore: no extension " + typeof(T).Name);
        }

        /// <summary>Nothing was bought through an Apple store here, so there is nothing to restore.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("FakeStore.RestoreTransactions: nothing to restore");
            SdkCallbacks.OnLaterFrame(() => callback(true));
        }

        /// <summary>A Unity IAP receipt for Google Play: {"Store","TransactionID","Payload":"{\"json\",\"signature\"}"}.</summary>
        private static void WriteReceipt(Product product)
        {
            string token = Guid.NewGuid().ToString("N");
            var purchase = new JObject();
            purchase["orderId"] = "GPA." + DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture);
            purchase["packageName"] = Application.identifier;
            purchase["productId"] = product.definition.storeSpecificId;
            purchase["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            purchase["purchaseState"] = 0;
            purchase["purchaseToken"] = token;
            string json = purchase.ToString(Formatting.None);

            var payload = new JObject();
            payload["json"] = json;
            payload["signature"] = GooglePlayReceiptSignature.Sign(GooglePlayTangle.Data(), json);

            var receipt = new JObject();
            receipt["Store"] = "GooglePlay";
            receipt["TransactionID"] = token;
            receipt["Payload"] = payload.ToString(Formatting.None);

            product.receipt = receipt.ToString(Formatting.None);
        }
    }
}
