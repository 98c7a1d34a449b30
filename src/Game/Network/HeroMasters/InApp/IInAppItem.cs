/*
 * Store product contract: an identifier, a numeric price, a currency code and a combined market
 * price text, all settable, plus Print.
 */
using Game.Main;
using Game.Models;
using CI.QuickSave;
using Newtonsoft.Json.Linq;

namespace Game.Network.HeroMasters.InApp {
    public interface IInAppItem
    {
        string CurrencyCode { get; set; }
        string MarketPriceAndCurrency { get; set; }
        float Price { get; set; }
        string ProductId { get; set; }

        void Print();
    }
}
