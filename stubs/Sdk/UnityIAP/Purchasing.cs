// Stand-in for Unity IAP's set-up (UnityEngine.Purchasing): ConfigurationBuilder, StandardPurchasingModule and UnityPurchasing.Initialize, which opens the stand-in store (FakeStore).
using System.Collections.Generic;
using StandIns.Sdk;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule m_Instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return m_Instance;
        }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        internal List<ProductDefinition> products => m_Products;

        /// <summary>Adds the product once (a second AddProduct with the same id replaces the first).</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_Products.RemoveAll(p => p.id == id);
            m_Products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Opens the stand-in store with the builder's products; the listener hears OnInitialized (or
        /// OnInitializeFailed with no products) on a later frame.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("UnityPurchasing.Initialize: " + builder.products.Count + " products");
            var store = new FakeStore(listener, builder.products);
            SdkCallbacks.OnLaterFrame(() =>
            {
                if (builder.products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                }
                else
                {
                    listener.OnInitialized(store, store);
                }
            });
        }
    }
}
