/*
 * Base for an in-app store that holds one listener per purchase event and a lazily created shared
 * instance, which is always a UnityStore. Callers chain the Set...Listener methods to register
 * handlers. Subclasses raise events through the protected On... methods as store callbacks arrive.
 * Each listener slot holds a single delegate, so setting one replaces the previous handler rather
 * than adding to it.
 */
using System;
using System.Collections.Generic;

namespace Game.Network.HeroMasters.InApp
{
    public abstract class StoreBase : IStore
    {
        /// <summary>
        /// Error codes a subclass passes as the second argument of the failed listener, in place of
        /// a receipt.
        /// </summary>
        protected const string ERR_NOT_INITIALIAZED = "not_initialized";
        protected const string ERR_PRODUCT_IS_NOT_FOUND = "product_is_not_found";
        protected const string ERR_NO_RECEIPT = "no_receipt";

        private static IStore m_Instance = null;
        /// <summary>
        /// Listeners start as no-op lambdas, so events raised before any registration are dropped.
        /// The setters can still store null, which the On... methods check for.
        /// </summary>
        private Action<string, string> OnInAppPurchaseSucceded = (a, b) => { };
        private Action<string, string> OnInAppPurchaseFailed = (a, b) => { };
        private Action<string> OnInAppPurchaseStarted = (a) => { };
        private Action<string> OnInAppPurchaseCancelled = (a) => { };
        private Action<List<IInAppItem>> OnItemsRefresh = (a) => { };

        public abstract bool IsInitialized();

        public abstract void Init(List<string> inApps);

        public abstract void BuyConsumable(string id);

        public abstract void BuyNonConsumable(string id);

        IStore IStore.Instance { get { return Instance; } }

        /// <summary>
        /// Created on first access and then shared through the static field, including by the
        /// explicit IStore.Instance above.
        /// </summary>
        public static IStore Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new UnityStore();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// Returns this so registrations can be chained, e.g.
        /// Instance.SetOnInAppPurchaseSuccededListener(a).SetOnInAppPurchaseFailedListener(b).
        /// </summary>
        public IStore SetOnInAppPurchaseSuccededListener(Action<string, string> listener)
        {
            OnInAppPurchaseSucceded = listener;
            return this;
        }

        protected void OnPurchaseSucceded(string id, string receipt)
        {
            if (OnInAppPurchaseSucceded != null)
            {
                OnInAppPurchaseSucceded(id, receipt);
            }
        }

        public virtual IStore SetOnInAppPurchaseFailedListener(Action<string, string> listener)
        {
            OnInAppPurchaseFailed = listener;
            return this;
        }

        /// <summary>
        /// UnityStore passes an error code or a failure reason name here, not a receipt.
        /// </summary>
        protected void OnPurchaseFailed(string id, string receipt)
        {
            if (OnInAppPurchaseFailed != null)
            {
                OnInAppPurchaseFailed(id, receipt);
            }
        }

        public virtual IStore SetOnInAppPurchaseCancelledListener(Action<string> listener)
        {
            OnInAppPurchaseCancelled = listener;
            return this;
        }

        protected void OnCancelld(string id)
        {
            if (OnInAppPurchaseCancelled != null)
            {
                OnInAppPurchaseCancelled(id);
            }
        }

        public virtual IStore SetOnItemsRefreshListener(Action<List<IInAppItem>> listener)
        {
            OnItemsRefresh = listener;
            return this;
        }

        protected void OnRefresh(List<IInAppItem> items)
        {
            if (OnItemsRefresh != null)
            {
                OnItemsRefresh(items);
            }
        }

        public virtual IStore SetOnInAppPurchaseStartedListener(Action<string> listener)
        {
            OnInAppPurchaseStarted = listener;
            return this;
        }

        protected void OnStarted(string id)
        {
            if (OnInAppPurchaseStarted != null)
            {
                OnInAppPurchaseStarted(id);
            }
        }
    }
}
