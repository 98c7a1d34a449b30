/*
 * Plain data holder for one store product's id and localized price, filled by UnityStore when the
 * store initializes; Print logs the fields.
 */
using UnityEngine;

namespace Game.Network.HeroMasters.InApp
{
    public class UnityInAppItem : IInAppItem
    {
        public string CurrencyCode { get; set; }
        public string MarketPriceAndCurrency { get; set; }
        public float Price { get; set; }
        public string ProductId { get; set; }

        public void Print()
        {
            Debug.LogFormat("UnityInAppItem: {0} for {1} {2}, {3}", ProductId, Price, CurrencyCode, MarketPriceAndCurrency);
        }
    }
}
