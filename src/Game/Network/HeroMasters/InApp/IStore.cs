/*
 * Contract of an in-app store: set up with the product ids, buy a product, and report purchases,
 * failures, cancels, starts and refreshed product lists through listeners that chain.
 */
using System;
using System.Collections.Generic;

namespace Game.Network.HeroMasters.InApp
{
    public interface IStore
    {
        IStore Instance { get; }

        bool IsInitialized();

        void Init(List<string> inApps);

        void BuyConsumable(string id);

        IStore SetOnInAppPurchaseSuccededListener(Action<string, string> listener);

        IStore SetOnInAppPurchaseFailedListener(Action<string, string> listener);

        IStore SetOnInAppPurchaseCancelledListener(Action<string> listener);

        IStore SetOnInAppPurchaseStartedListener(Action<string> listener);

        IStore SetOnItemsRefreshListener(Action<List<IInAppItem>> listener);
    }
}
