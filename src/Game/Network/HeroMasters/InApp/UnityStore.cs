/*
 * Unity IAP implementation of StoreBase. Init registers the given product ids and hands this
 * object to UnityPurchasing, which later calls OnInitialized. OnInitialized stores the controller
 * and extension provider in static fields and publishes the product list through the refresh
 * listener. A purchase starts in BuyProductID, which raises the started event, and finishes when
 * Unity calls ProcessPurchase; there the receipt is checked on the device with
 * CrossPlatformValidator and the result goes to the success or failure listener. Store-side
 * failures arrive in OnPurchaseFailed(Product, ...), which separates user cancellations from other
 * errors.
 */
using System;
using System.Collections.Generic;
using Game.Network.Http;
using Game.Network.DorsaLor;
using Game.Utils;
using Game.Utils.Json;
using Matrix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using ValidationResponse = Game.Network.HeroMasters.InApp.ValidationResponse;

namespace Game.Network.HeroMasters.InApp
{
    public class UnityStore : StoreBase, IStoreListener
    {
        public const string ERR_VALIDATION = "err_validation";

        /// <summary>
        /// Static, so initialization state is shared by every UnityStore instance. Both fields are
        /// null until OnInitialized runs, and IsInitialized relies on that.
        /// </summary>
        private static IStoreController m_StoreController;
        private static IExtensionProvider m_StoreExtensionProvider;
        /// <summary>
        /// Keys of the unified receipt JSON and of the Android payload inside it.
        /// </summary>
        private const string STORE = "Store";
        private const string PAYLOAD = "Payload";
        private const string TRANSACTION_ID = "TransactionID";
        private const string JSON = "json";
        private const string SIGNATURE = "signature";
        private const string DATA = "data";
        private const string PURCHASE_TIME = "purchaseTime";
        private const string PURCHASE_STATE = "purchaseState";

        public override bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        public override void Init(List<string> inApps)
        {
            if (IsInitialized())
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // Every id is registered as Consumable, so BuyNonConsumable differs from BuyConsumable
            // in name only.
            inApps.ForEach(inApp => builder.Add(inApp, ProductType.Consumable));
            // This call is asynchronous: the result comes back through OnInitialized or
            // OnInitializeFailed, and IsInitialized stays false until then.
            UnityPurchasing.Initialize(this, builder);
        }

        public override void BuyConsumable(string id)
        {
            BuyProductID(id);
        }

        public override void BuyNonConsumable(string id)
        {
            BuyProductID(id);
        }

        private void BuyProductID(String productId)
        {
            if (IsInitialized())
            {
                // WithID returns null for an id not registered in Init, which leads to the
                // product_is_not_found branch.
                Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                    m_StoreController.InitiatePurchase(product);
                    // Raised right after InitiatePurchase. The outcome arrives later through
                    // ProcessPurchase or OnPurchaseFailed.
                    OnStarted(productId);
                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    OnPurchaseFailed(productId, ERR_PRODUCT_IS_NOT_FOUND);
                }
            }
            else
            {
                Debug.LogError("BuyProductID FAIL. Not initialized.");
                OnPurchaseFailed(productId, ERR_NOT_INITIALIAZED);
            }
        }

        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("RestorePurchases started ...");

                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Unity IAP redelivers restored transactions through ProcessPurchase. This
                // callback only logs whether the restore request itself succeeded.
                apple.RestoreTransactions((result) =>
                {
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        //Interface for IStoreListener
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;

            Debug.Log("OnInitialized: PASS: " + m_StoreController.products.all.Length);

            var items = new List<IInAppItem>();
            foreach (var item in m_StoreController.products.all)
            {
                var inAppItem = new UnityInAppItem();
                inAppItem.ProductId = item.definition.id;
                inAppItem.CurrencyCode = item.metadata.isoCurrencyCode;
                inAppItem.MarketPriceAndCurrency = item.metadata.localizedPriceString;
                // localizedPrice is a decimal, and the float cast can round; e.g. 0.99 becomes the
                // nearest float value.
                inAppItem.Price = (float)item.metadata.localizedPrice;
                items.Add(inAppItem);
            }

            // This is the only place the catalog is published, so a refresh listener must be set
            // before Init to receive it.
            OnRefresh(items);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            if (args.purchasedProduct.hasReceipt)
            {
                // The receipt is Unity's unified JSON with Store, TransactionID and Payload
                // fields. Only Payload is used below.
                var lit = JObject.Parse(args.purchasedProduct.receipt);
                var store = (string)lit[STORE];
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                    case RuntimePlatform.OSXPlayer:
                        // On Apple platforms the Payload string is forwarded unchanged as the
                        // receipt, after the full receipt passes validation.
                        var payload = (string)lit[PAYLOAD];
                        if (IsValid(args.purchasedProduct.receipt))
                        {
                            OnPurchaseSucceded(args.purchasedProduct.definition.id, payload);
                        }
                        else
                        {
                            OnPurchaseFailed(args.purchasedProduct.definition.id, ERR_VALIDATION);
                        }
                        break;
                    case RuntimePlatform.Android:
                        
                        // The Android Payload is itself a JSON string with a json field (another
                        // JSON string) and a signature, and they are repacked as one object. E.g.
                        // Payload {"json":"{\"a\":1}","signature":"s"} becomes
                        // {"data":{"a":1},"signature":"s"}.
                        var dataJson = new JObject();
                        var validated = true;
                        validated = IsValid(args.purchasedProduct.receipt);
                        var payloadObj = JObject.Parse(lit.Get<string>(PAYLOAD));
                        var json = JObject.Parse(payloadObj.Get<string>(JSON));
                        dataJson[DATA] = json;
                        dataJson[SIGNATURE] = payloadObj[SIGNATURE];
                        if (validated)
                        {
                            OnPurchaseSucceded(args.purchasedProduct.definition.id, JsonConvert.SerializeObject(dataJson));
                        }
                        else
                        {
                            OnPurchaseFailed(args.purchasedProduct.definition.id, ERR_VALIDATION);
                        }
                        break;
                    // Other platforms only log a message, and no listener is called for them.
                    default:
                        Debug.Log("ProcessPurchase: unhandled store");
                        break;
                }
            }
            else
            {
                OnPurchaseFailed(args.purchasedProduct.definition.id, ERR_NO_RECEIPT);

                Debug.LogError("ProcessPurchase: no receipt for " + args.purchasedProduct.definition.id);
            }

            // Complete is returned on every path, so Unity IAP treats the transaction as finished
            // even after a failure was reported.
            return PurchaseProcessingResult.Complete;
        }

        private bool IsValid(string receipt)
        {
            // Built from the GooglePlayTangle and AppleTangle data and the app's bundle
            // identifier, which Validate checks the receipt against.
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

            try
            {
                validator.Validate(receipt);
                return true;
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                return false;
            }
        }

        /// <summary>
        /// IStoreListener callback, separate from the inherited OnPurchaseFailed(string, string)
        /// that it calls for reasons other than a cancel.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.LogFormat("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason);

            if (failureReason == PurchaseFailureReason.UserCancelled)
            {
                OnCancelld(product.definition.id);
            } else
            {
                // The enum name becomes the error string; e.g.
                // PurchaseFailureReason.PaymentDeclined gives "PaymentDeclined".
                OnPurchaseFailed(product.definition.id, failureReason.ToString());
            }
        }
    }
}
