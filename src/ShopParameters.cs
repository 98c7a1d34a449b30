/*
 * Models the shop's bundles and runs both in-game-currency purchases and in-app store purchases.
 * Bundles hold Product objects that grant, take and display their contents, plus ProductLimits for
 * monthly, weekly or daily caps. InitShop must run first: it stores the bundle lists, derives
 * default per-unit prices for the bonus display, and wires the store callbacks once. An in-app
 * purchase moves from TryToBuy to the store, back through OnMarketPurchase and OnInAppPurchased,
 * into a PlayerPrefs queue, and then to server validation, which removes the queued entry. Entries
 * still queued are validated again when the market refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Events;
using Game.Main;
using Game.Models;
using Game.Network.Http;
using Game.Network.HeroMasters.InApp;
using Game.Utils;
using Game.Utils.Json;
using Newtonsoft.Json.Linq;
using FENNOVO;
using UnityEngine;
using DorsaLor.Utilities;

/// <summary>
/// Static shop state and the in-app purchase flow, with the bundle and product types nested inside.
/// </summary>
public class ShopParameters
{
    /// <summary>
    /// Purchase caps read from JSON. A value of zero or less means no cap. When several caps are
    /// set, month takes precedence over week, and week over day, in every method below.
    /// </summary>
    public class ProductLimits
    {
        private int m_MaxPerMonth;

        private int m_MaxPerWeek;

        private int m_MaxPerDay;

        /// <summary>
        /// Reads the three caps by their JSON keys; the class keeps no other state.
        /// </summary>
        public ProductLimits(JObject jObject)
        {
            m_MaxPerMonth = jObject.Get<int>("max_per_month");
            m_MaxPerWeek = jObject.Get<int>("max_per_week");
            m_MaxPerDay = jObject.Get<int>("max_per_day");
        }

        /// <summary>
        /// True when at least one cap is positive; GetLocalization returns null unless this holds.
        /// </summary>
        public bool AreAnyLimits()
        {
            return m_MaxPerMonth > 0 || m_MaxPerWeek > 0 || m_MaxPerDay > 0;
        }

        /// <summary>
        /// Only the period of the highest-precedence cap is compared. It returns false when no cap
        /// is set.
        /// </summary>
        public bool WasTimeRangeChanged(long lastPurchaseTime)
        {
            DateTime dateFromUnixTime = IxvotraTime.GetDateFromUnixTime(lastPurchaseTime);
            if (m_MaxPerMonth > 0)
            {
                return dateFromUnixTime.Month != IxvotraTime.GetMonthNum();
            }

            if (m_MaxPerWeek > 0)
            {
                // The week number is the day of year divided by 7 with integer division; day 15
                // gives 2 and day 6 gives 0.
                return dateFromUnixTime.DayOfYear / 7 != IxvotraTime.GetWeekNum();
            }

            if (m_MaxPerDay > 0)
            {
                return dateFromUnixTime.DayOfYear != IxvotraTime.GetDayNum();
            }

            return false;
        }

        /// <summary>
        /// current is compared only against the highest-precedence cap, with a strict "less than"
        /// test: with a cap of 3, counts 0 to 2 may buy more and 3 may not. It returns false when
        /// no cap is set.
        /// </summary>
        public bool CanBuyMore(int current)
        {
            if (m_MaxPerMonth > 0)
            {
                return current < m_MaxPerMonth;
            }

            if (m_MaxPerWeek > 0)
            {
                return current < m_MaxPerWeek;
            }

            if (m_MaxPerDay > 0)
            {
                return current < m_MaxPerDay;
            }

            return false;
        }

        /// <summary>
        /// Returns the active cap, or 0 with none; PutInfoToButton shows it as the denominator of
        /// "bought/limit".
        /// </summary>
        public int GetValue()
        {
            if (m_MaxPerMonth > 0)
            {
                return m_MaxPerMonth;
            }

            if (m_MaxPerWeek > 0)
            {
                return m_MaxPerWeek;
            }

            if (m_MaxPerDay > 0)
            {
                return m_MaxPerDay;
            }

            return 0;
        }

        /// <summary>
        /// Produces text such as "5 " followed by the localized "PerWeek" label.
        /// </summary>
        public string GetLocalization()
        {
            if (m_MaxPerMonth > 0)
            {
                return $"{m_MaxPerMonth} {LocalizeHelper.LocalizeString("PerMonth")}";
            }

            if (m_MaxPerWeek > 0)
            {
                return $"{m_MaxPerWeek} {LocalizeHelper.LocalizeString("PerWeek")}";
            }

            if (m_MaxPerDay > 0)
            {
                return $"{m_MaxPerDay} {LocalizeHelper.LocalizeString("PerDay")}";
            }

            return null;
        }
    }

    /// <summary>
    /// Base for a bundle's contents. Every virtual here does nothing or reports success, so
    /// subclasses override only the hooks they need.
    /// </summary>
    public class Product
    {
        /// <summary>
        /// Defaults to true; nothing in this class reads it.
        /// </summary>
        public bool m_ShowInInfo = true;

        public virtual void GiveProductToPlayer(PlayerInfo playerInfo)
        {
        }

        public virtual void TakeProductFromPlayer(PlayerInfo playerInfo)
        {
        }

        public virtual void PutProductToButton(GUIPurchaseButton button, float price)
        {
        }

        /// <summary>
        /// Returns whether the element was filled in; the base fills nothing and returns false.
        /// </summary>
        public virtual bool ApplyInfoForItem(GUIPurchaseElement element)
        {
            return false;
        }

        /// <summary>
        /// Checked by BundleInGameResources before any price is taken; the base never blocks a
        /// purchase.
        /// </summary>
        public virtual IxvotraErrors CanPlayerGetProduct(PlayerInfo playerInfo)
        {
            return IxvotraErrors.NoError;
        }
    }

    /// <summary>
    /// Grants one hero with the grade, level and quality stored in the dungeon monster entry.
    /// </summary>
    public class MonsterProduct : Product
    {
        public DungeonsManager.DungeonMonster m_Monster;

        public string m_CustomDesc;

        public MonsterProduct(DungeonsManager.DungeonMonster monster, string customDesc)
        {
            m_Monster = monster;
            m_CustomDesc = customDesc;
        }

        public override void GiveProductToPlayer(PlayerInfo playerInfo)
        {
            base.GiveProductToPlayer(playerInfo);
            // The out value from SummonHero is discarded.
            playerInfo.SummonHero(m_Monster.m_Name, m_Monster.m_Grade, m_Monster.m_Level, m_Monster.m_Quality, out _);
        }

        public override void TakeProductFromPlayer(PlayerInfo playerInfo)
        {
            base.TakeProductFromPlayer(playerInfo);
            // Reversing this product takes 100 gems with a final argument of 1 rather than
            // removing the hero.
            playerInfo.TakeResources(PlayerInfo.ResourceType.Gems, 100, 1);
        }

        public override bool ApplyInfoForItem(GUIPurchaseElement element)
        {
            base.ApplyInfoForItem(element);
            Monster monsterByName = MonstersManager.GetMonsterByName(m_Monster.m_Name);
            // Looks up the monster definition by name to get its asset name for the icon sprite.
            element.m_ElemIcon.sprite = ScriptableObjectSingleton<MonstersIconDataBase>.Instance.GetMonsterSprite(monsterByName.m_Params.Params.AssetName);
            // A custom description key, when present, replaces the generated "grade★ name Level n"
            // text.
            if (!string.IsNullOrEmpty(m_CustomDesc))
            {
                element.m_ElemDesc.text = LocalizeHelper.LocalizeString(m_CustomDesc);
            }
            else
            {
                element.m_ElemDesc.text = $"{m_Monster.m_Grade}★ {LocalizeHelper.GetLocalizedMonsterName(monsterByName)} {LocalizeHelper.LocalizeString("Level")} {m_Monster.m_Level}";
            }

            return true;
        }
    }

    /// <summary>
    /// Grants a bundle that starts a named local event for the player.
    /// </summary>
    public class EventProduct : Product
    {
        public BasicParams.ItemEvent m_Item;

        public EventProduct(BasicParams.ItemEvent item)
        {
            m_Item = item;
        }

        public override void GiveProductToPlayer(PlayerInfo playerInfo)
        {
            base.GiveProductToPlayer(playerInfo);
            // Only the event name is passed on; the other fields of m_Item are not read here.
            playerInfo.StartLocalEvent(m_Item.m_EventName);
        }

        public override void TakeProductFromPlayer(PlayerInfo playerInfo)
        {
            base.TakeProductFromPlayer(playerInfo);
            playerInfo.TakeResources(PlayerInfo.ResourceType.Gems, 100, 1);
        }

        /// <summary>
        /// The button shows the event's duration in days from the events manager instead of an
        /// amount.
        /// </summary>
        public override void PutProductToButton(GUIPurchaseButton button, float price)
        {
            base.PutProductToButton(button, price);
            GameEventInfo eventByName = GameManager.GetGameManager().GetGameEventsManager()
                .GetEventByName(m_Item.m_EventName);
            button.SetMaxAmount(t: false);
            button.SetCustomText(
                $"{eventByName.Timing.Days} {LocalizeHelper.LocalizeString("Days")}");
        }
    }

    /// <summary>
    /// Grants a fixed amount of one resource type.
    /// </summary>
    public class ResourceProduct : Product
    {
        public BasicParams.Price.OneResource m_Resource;

        public ResourceProduct(BasicParams.Price.OneResource resource)
        {
            m_Resource = resource;
        }

        public override void GiveProductToPlayer(PlayerInfo playerInfo)
        {
            base.GiveProductToPlayer(playerInfo);
            playerInfo.GiveResources(m_Resource);
        }

        public override void TakeProductFromPlayer(PlayerInfo playerInfo)
        {
            base.TakeProductFromPlayer(playerInfo);
            // Uses the product's own type and amount, with a final argument of 1.
            playerInfo.TakeResources(m_Resource.m_Type, m_Resource.m_Amount, 1);
        }

        /// <summary>
        /// For magic and gems the button splits the amount into a base part and a bonus part. Other
        /// resource types show only the raw amount as text.
        /// </summary>
        public override void PutProductToButton(GUIPurchaseButton button, float price)
        {
            base.PutProductToButton(button, price);
            button.SetMaxAmount(t: false);
            switch (m_Resource.m_Type)
            {
                    case PlayerInfo.ResourceType.Magic: 
                    case PlayerInfo.ResourceType.Gems:
                    {
                        // A price of 0.01 or less is treated as no price, so the whole amount
                        // shows with no bonus.
                        if (price > 0.01)
                        {
                            // These defaults are the highest per-unit prices found by InitShop.
                            float defaultPrice = ((m_Resource.m_Type == PlayerInfo.ResourceType.Magic)
                                ? DefaultPriceForMagic
                                : DefaultPriceForGems);
                            price = price.Round();
                            
                            // The bonus is the amount minus what the price would buy at the
                            // default rate. Example: 1200 gems at price 10 with a default of 0.01
                            // per gem is worth 1000, so the bonus is 200 and the button shows 1000
                            // + 200.
                            int bonus = (m_Resource.m_Amount - price / defaultPrice).Round();
                            button.SetAmountNumbers(m_Resource.m_Amount - bonus, bonus);
                        }
                        else
                        {
                            button.SetAmountNumbers(m_Resource.m_Amount, 0);
                        }

                        break;
                    }
                default:
                    button.SetCustomText(m_Resource.m_Amount.ToString());
                    break;
            }
        }

        /// <summary>
        /// Shows the resource icon and text such as "Gold x1,000", using the comma-grouped amount.
        /// </summary>
        public override bool ApplyInfoForItem(GUIPurchaseElement element)
        {
            base.ApplyInfoForItem(element);
            PlayerInfo.ResourceType type = m_Resource.m_Type;
            element.m_ElemIcon.sprite = ScriptableObjectSingleton<ResourceIconDataBase>.Instance
                .GetResourceIcon(type);
            element.m_ElemDesc.text = LocalizeHelper.LocalizeResources(type) + " x" + m_Resource.m_Amount.GetStringWithCommas();
            return true;
        }
    }

    /// <summary>
    /// Fills one resource type to full rather than adding an amount, and has no take-back override.
    /// </summary>
    public class ResourceProductFull : Product
    {
        public PlayerInfo.ResourceType m_Type;

        public ResourceProductFull(PlayerInfo.ResourceType type)
        {
            m_Type = type;
        }

        public override void GiveProductToPlayer(PlayerInfo playerInfo)
        {
            base.GiveProductToPlayer(playerInfo);
            playerInfo.SetFullResources(m_Type);
        }

        /// <summary>
        /// Puts the button in its max-amount mode instead of showing a number.
        /// </summary>
        public override void PutProductToButton(GUIPurchaseButton button, float price)
        {
            base.PutProductToButton(button, price);
            button.SetMaxAmount(t: true);
        }
    }

    /// <summary>
    /// One shop slot holding a list of products, a grid position, an optional linked event and
    /// purchase caps.
    /// </summary>
    public class Bundle
    {
        public string m_ProductBundleId;

        public List<Product> m_Products;

        public int m_Row;

        public int m_Column;

        public string m_BundleName;

        public bool m_IsInApp;

        private string m_EventName;

        public string m_Description;

        public bool m_ShowPurchaseCongradulations;

        public ProductLimits m_ProductLimits;

        /// <summary>
        /// slot packs the grid position as row times ten plus column.
        /// </summary>
        public Bundle(string id, List<Product> products, int slot, string desc, string name, bool inapp,
            string eventName, ProductLimits limits)
        {
            m_ProductBundleId = id;
            m_Products = products;
            // Example: slot 23 gives column 3 and row 2, so a row holds at most ten columns.
            m_Column = slot % 10;
            m_Row = slot / 10;
            m_BundleName = name;
            m_IsInApp = inapp;
            m_EventName = eventName;
            m_Description = desc;
            m_ProductLimits = limits;
        }

        /// <summary>
        /// Asks the player's global statistics whether the caps still allow this bundle.
        /// </summary>
        public IxvotraErrors CheckLimitsToBuy(PlayerInfo playerInfo)
        {
            return playerInfo.GetGlobalStatistics().CanBuyMoreBundles(this)
                ? IxvotraErrors.NoError
                : IxvotraErrors.CantAffordBundlePurchase;
        }

        /// <summary>
        /// Grants every product in list order, then raises ProductWasBought2. The event gets the
        /// player from GameManager, not the playerInfo argument. Subclasses run their checks or
        /// payment before calling this.
        /// </summary>
        public virtual IxvotraErrors TryToBuy(PlayerInfo playerInfo)
        {
            foreach (Product product in m_Products)
            {
                product.GiveProductToPlayer(playerInfo);
            }

            m_EventManager.ProductWasBought2(this, GameManager.GetGameManager().GetPlayerInfo());
            return IxvotraErrors.NoError;
        }

        public bool HasEvent()
        {
            return !string.IsNullOrEmpty(m_EventName);
        }

        public string GetEventName()
        {
            return m_EventName;
        }

        protected virtual float GetDefaultPrice()
        {
            return 0f;
        }

        public virtual string GetPriceString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Sets only the localized name; PutInfoToButton calls it first and may overwrite the text
        /// afterwards.
        /// </summary>
        public virtual void PutTextToButton(GUIPurchaseButton button)
        {
            button.m_PurchaseName.text = LocalizeHelper.LocalizeString(m_BundleName);
        }

        /// <summary>
        /// The image is looked up by bundle name in the gestures icon database.
        /// </summary>
        public virtual void PutInfoToButton(GUIPurchaseButton button)
        {
            PutTextToButton(button);
            button.m_PurchaseImage.sprite = ScriptableObjectSingleton<GesturesIconDataBase>.Instance
                .GetGestureSprite(m_BundleName);
            // Capped bundles show the cap text under the name and a "bought/limit" counter such as
            // "2/5", and return early. Product amounts are not drawn for them.
            if (m_ProductLimits.AreAnyLimits())
            {
                button.m_PurchaseName.text = string.Format("{0}\n{1}",
                    LocalizeHelper.LocalizeString(m_BundleName), m_ProductLimits.GetLocalization());
                button.SetCustomText(
                    $"{GameManager.GetGameManager().GetPlayerInfo().GetGlobalStatistics().GetPurchasesCountLimited(this)}/{m_ProductLimits.GetValue()}");
                return;
            }

            button.m_PurchaseName.text = LocalizeHelper.LocalizeString(m_BundleName);
            // Only a single-product bundle with no event lets its product draw amounts; the
            // subclass default price drives the bonus split.
            if (m_Products.Count == 1 && !HasEvent())
            {
                m_Products[0].PutProductToButton(button, GetDefaultPrice());
            }
            else
            {
                button.TurnOffAmounts();
            }
        }

        public virtual void UpdatePrice(GUIPurchaseButton button)
        {
        }
    }

    /// <summary>
    /// A bundle paid with in-game resources described by m_Price.
    /// </summary>
    public class BundleInGameResources : Bundle
    {
        public BasicParams.Price m_Price;

        public BundleInGameResources(string id, List<Product> products, BasicParams.Price price, int slot,
            string desc, string name, string eventName, ProductLimits limits)
            : base(id, products, slot, desc, name, inapp: false, eventName, limits)
        {
            m_Price = price;
        }

        /// <summary>
        /// Every product check runs before any resources are taken, and the first failing product's
        /// error is returned. If the resources cannot be taken, that error is returned and no
        /// product is granted.
        /// </summary>
        public override IxvotraErrors TryToBuy(PlayerInfo playerInfo)
        {

            foreach (Product product in m_Products)
            {
                var error = product.CanPlayerGetProduct(playerInfo);
                if (error != IxvotraErrors.NoError)
                    return error;
            }

            var takingErrors = playerInfo.TryToTakeResources(m_Price);
            if (takingErrors != IxvotraErrors.NoError)
                return takingErrors;
            
            return base.TryToBuy(playerInfo);
        }

        /// <summary>
        /// The price icon and number are filled only when the price has exactly one resource; with
        /// several, the price area is switched on but left unfilled.
        /// </summary>
        public override void PutInfoToButton(GUIPurchaseButton button)
        {
            base.PutInfoToButton(button);
            button.m_PriceAndIcon.SetActive(value: true);
            button.m_LongTextPrice.gameObject.SetActive(value: false);
            int count = m_Price.m_Resourses.Count;
            if (count == 1)
            {
                button.m_PriceIcon.sprite = ScriptableObjectSingleton<ResourceIconDataBase>.Instance
                    .GetResourceIcon(m_Price.m_Resourses[0].m_Type);
                button.m_PriceText.text = m_Price.m_Resourses[0].m_Amount.ToString();
            }
        }

        /// <summary>
        /// Only a first price resource of gems counts as a default price; any other currency gives
        /// 0, which disables the bonus split. It reads index 0, so the price list must not be
        /// empty.
        /// </summary>
        protected override float GetDefaultPrice()
        {
            return (m_Price.m_Resourses[0].m_Type == PlayerInfo.ResourceType.Gems)
                ? m_Price.m_Resourses[0].m_Amount
                : 0f;
        }

        /// <summary>
        /// Shows only the first price resource, such as "50 " followed by the localized resource
        /// name.
        /// </summary>
        public override string GetPriceString()
        {
            return
                $"{m_Price.m_Resourses[0].m_Amount} {LocalizeHelper.LocalizeResources(m_Price.m_Resourses[0].m_Type)}";
        }
    }

    /// <summary>
    /// A bundle bought through the platform store. m_USDPrice comes from the shop data, and the
    /// currency code and localized price come from the market refresh.
    /// </summary>
    public class BundleInApps : Bundle
    {
        public float m_USDPrice;

        public string m_CurrencyCode;

        public string m_PriceAndCurrency;

        public BundleInApps(string id, List<Product> products, float price, int slot, string desc, string name,
            string eventname, ProductLimits limits)
            : base(id, products, slot, desc, name, inapp: true, eventname, limits)
        {
            m_USDPrice = price;
        }

        /// <summary>
        /// Only starts the store purchase and returns NoError straight away. Products are granted
        /// later through the store callbacks and validation, and the screen locker stays up until a
        /// store callback stops it.
        /// </summary>
        public override IxvotraErrors TryToBuy(PlayerInfo playerInfo)
        {
            GUIInvisibleLocker.m_Instance.InitLoading(20f);
            BuyInAppItem(m_ProductBundleId);
            return IxvotraErrors.NoError;
        }

        public override void PutInfoToButton(GUIPurchaseButton button)
        {
            base.PutInfoToButton(button);
            button.m_PriceAndIcon.SetActive(value: false);
            button.m_LongTextPrice.gameObject.SetActive(value: true);
            button.m_LongTextPrice.text = GetPriceString();
        }

        public override void UpdatePrice(GUIPurchaseButton button)
        {
            button.m_LongTextPrice.text = GetPriceString();
        }

        protected override float GetDefaultPrice()
        {
            return m_USDPrice;
        }

        /// <summary>
        /// Uses the market's localized price once a refresh has filled it; before that it shows "$"
        /// plus the configured price, for example "$4.99".
        /// </summary>
        public override string GetPriceString()
        {
            return string.IsNullOrEmpty(m_PriceAndCurrency)
                ? $"${GetDefaultPrice()}"
                : m_PriceAndCurrency;
        }
    }

    /// <summary>
    /// InitShop replaces this with OnInAppPurchased using plain assignment, so earlier subscribers
    /// are dropped at that point.
    /// </summary>
    public static Action<string, string> OnInAppPurchaseSucceded = delegate { };

    public static Action<string, string> OnInAppPurchaseFailed = delegate { };

    public static Action<string> OnInAppPurchaseCancelled = delegate { };

    public static Action OnMarketRefreshed = delegate { };

    /// <summary>
    /// Set once by InitShop; a non-null store also marks the callback wiring as done.
    /// </summary>
    private static IStore m_Store;

    private static EventManager m_EventManager;

    /// <summary>
    /// Keeps RefreshInAppProducts from being added to OnMarketRefreshed more than once.
    /// </summary>
    private static bool m_SubscribedForUpdate;

    /// <summary>
    /// Bundle lists from the shop meta. Lookups and the store id list read indexes 0 to 3, so at
    /// least four lists are needed.
    /// </summary>
    public static List<Bundle>[] m_Purchases;

    /// <summary>
    /// Highest price per unit found in InitShop, used as the baseline for bonus amounts on the
    /// button.
    /// </summary>
    private static float DefaultPriceForGems;

    private static float DefaultPriceForMagic;

    private const string InAppArr = "all_inapps";

    private const string InAppId = "id_";

    private const string InAppReceipt = "rec_";

    private const string InAppGuid = "guid_";

    /// <summary>
    /// The store receives the bundle id with the platform suffix added.
    /// </summary>
    public static void BuyInAppItem(string itemId)
    {
        m_Store.BuyConsumable(GetRealInAppId(itemId));
    }

    /// <summary>
    /// Cuts the id at the first match, dropping the substring and everything after it.
    /// </summary>
    private static string RemoveSubstring(string id, string substring)
    {
        if (id.Contains(substring))
        {
            id = id.Substring(0, id.IndexOf(substring, StringComparison.Ordinal));
        }

        return id;
    }

    /// <summary>
    /// ".apt.android" is removed before ".android". Example: "gems1.apt.android" becomes "gems1"
    /// here, whereas the reverse order would leave "gems1.apt".
    /// </summary>
    private static string RemoveAllInAppPlatformSubstrings(string id)
    {
        id = RemoveSubstring(id, ".apt.android");
        id = RemoveSubstring(id, ".android");
        id = RemoveSubstring(id, ".steam");
        id = RemoveSubstring(id, ".mac");
        id = RemoveSubstring(id, ".ios");
        id = RemoveSubstring(id, ".fb");
        return id;
    }

    /// <summary>
    /// Appends ".android" to every id; GetPurchase strips it again before matching bundle ids.
    /// </summary>
    public static string GetRealInAppId(string id)
    {
        id += ".android";
        return id;
    }

    /// <summary>
    /// Registers all in-app ids with the store only while it is not initialized. List 0 starts the
    /// id list and lists 1 to 3 are appended.
    /// </summary>
    public static void RefreshStoreProducts()
    {
        if (m_Store != null)
        {
            Debug.Log($"RefreshStoreProducts: Store.Initialized = {m_Store.IsInitialized()}");
            if (!m_Store.IsInitialized())
            {
                var list = m_Purchases[0]
                    .FindAll(iapp => { return iapp.m_IsInApp; })
                    .Select(iapp => { return GetRealInAppId(iapp.m_ProductBundleId); })
                    .ToList();
                for (int index = 1; index < 4; index++)
                {
                    var range = m_Purchases[index]
                        .FindAll(iapp => { return iapp.m_IsInApp; })
                        .Select(iapp => { return GetRealInAppId(iapp.m_ProductBundleId); })
                        .ToList();
                    if (range.Count != 0)
                    {
                        list.AddRange(range);
                    }
                }

                m_Store.Init(list);
            }
        }
    }

    /// <summary>
    /// The default prices are recomputed from list 0 on every call, but the store is set up only on
    /// the first call. Only single-product, non-event resource bundles count toward the defaults.
    /// </summary>
    public static void InitShop(EventManager eventManager, ShopMeta meta)
    {
        m_Purchases = meta.m_Purchases;
        // Reset before the scan so the maximum is taken over the current list only.
        DefaultPriceForGems = DefaultPriceForMagic = 0f;
        var list = m_Purchases[0];
        for (int i = 0; i < list.Count; i++)
        {
            var bundle = list[i];
            if (bundle.m_Products.Count != 1 || bundle.HasEvent())
                continue;
            var product = bundle.m_Products[0] as ResourceProduct;
            if (product == null)
                continue;

            switch (product.m_Resource.m_Type)
            {
                case PlayerInfo.ResourceType.Magic:
                {
                    var bundleInGameResources = bundle as BundleInGameResources;
                    if (bundleInGameResources != null)
                    {
                        // Magic price per unit is the first price resource amount over the magic
                        // amount. Example: 100 gems for 5000 magic gives 0.02.
                        var magicPrice = bundleInGameResources.m_Price.m_Resourses[0].m_Amount /
                                         (float)product.m_Resource.m_Amount;
                        if (magicPrice > DefaultPriceForMagic)
                        {
                            DefaultPriceForMagic = magicPrice;
                        }
                    }
                }
                    break;
                
                case PlayerInfo.ResourceType.Gems:
                {
                    var bundleInAppStore = bundle as BundleInApps;
                    if (bundleInAppStore != null)
                    {
                        // Gem price per unit is the rounded store price over the gem amount.
                        // Example: 10 for 1000 gems gives 0.01.
                        var gemsPrice = bundleInAppStore.m_USDPrice.Round() / (float)product.m_Resource.m_Amount;
                        
                        if (gemsPrice >DefaultPriceForGems)
                            DefaultPriceForGems = gemsPrice;
                    }
                }
                    break;
            }
        }

        // Once the store exists, later calls only refresh the catalogue and default prices.
        if (m_Store != null)
        {
            return;
        }

        m_EventManager = eventManager;

        m_Store = StoreBase.Instance;
        OnInAppPurchaseSucceded = OnInAppPurchased;
        // The subscription is guarded separately because OnMarketRefreshed is a static delegate
        // that keeps its handlers.
        if (!m_SubscribedForUpdate)
        {
            OnMarketRefreshed += RefreshInAppProducts;
            m_SubscribedForUpdate = true;
        }

        // The listener setters are chained; OnMarketPurchase runs when the store reports a
        // completed purchase.
        m_Store.SetOnInAppPurchaseSuccededListener(OnMarketPurchase)
            .SetOnInAppPurchaseCancelledListener(OnMarketPurchaseCancelled)
            .SetOnInAppPurchaseStartedListener(OnMarketPurchaseStarted)
            .SetOnInAppPurchaseFailedListener(OnMarketPurchaseFailed)
            .SetOnItemsRefreshListener(OnMarketItemsRefreshFinished);
        RefreshStoreProducts();
    }

    /// <summary>
    /// Replays validation for every purchase still stored in PlayerPrefs. It runs after each market
    /// refresh, so purchases whose validation never finished are sent again.
    /// </summary>
    public static void RefreshInAppProducts()
    {
        Debug.LogWarning("RefreshInAppProducts");
        // all_inapps holds the number of queued purchases; entries live under id_N, rec_N and
        // guid_N for N from 0 up to that count.
        int @int = PlayerPrefs.GetInt(InAppArr, 0);
        if (@int == 0)
        {
            return;
        }

        for (int i = 0; i < @int; i++)
        {
            string @string = PlayerPrefs.GetString(InAppId + i);
            string string2 = PlayerPrefs.GetString(InAppReceipt + i);
            string string3 = PlayerPrefs.GetString(InAppGuid + i);
            Validate(@string, string2, string3);
        }
    }

    /// <summary>
    /// The id is matched to a bundle before sending. An unknown id is logged and skipped, and its
    /// queued entry stays in PlayerPrefs.
    /// </summary>
    private static void Validate(string id, string receipt, string guid)
    {
        Debug.LogError(">> Purchase " + id + "/" + guid);
        Store currentStore = Store.none;
        currentStore = Store.google;
        var purchase = GetPurchase(id);
        if (purchase == null)
        {
            Debug.LogErrorFormat("Purchase: product {0} is null", id);
            return;
        }

        if (currentStore == Store.none)
        {
            Debug.LogError("Purchase: Store.none");
        }
        else
        {
            // The request carries the store, receipt, product id, purchase guid, a unique id and
            // the saved login. Its callback passes the matched bundle to OnValidated.
            ValidationRequest request = new ValidationRequest(currentStore, receipt, id,
                guid, Utility.GetUniqId(), PlayerPrefsHelper.GetLogin());
            GameManager.GetGameManager().StartCoroutine(request.Send(delegate(HttpRequest r)
            {
                OnValidated(r, purchase);
            }));
        }
    }

    /// <summary>
    /// On a network or request failure the queued entry is kept, so the next market refresh tries
    /// again.
    /// </summary>
    private static void OnValidated(HttpRequest request, BundleInApps p)
    {
        Debug.LogWarning($"OnValidated: ok = {request.IsOk}");
        if (!request.IsOk)
        {
            Debug.LogError("OnValidated: general problem");
        }
        else
        {
            HttpResponse response = request.Response;
            ValidationResponse validationResponse =
                ValidationResponse.Parse(response.AsJson());
            // Both outcomes remove the queue entry whose guid the server returned. Only the event
            // raised differs: validated, or failed with the server's error.
            if (validationResponse.Status == HttpJsonResponse.ResponseStatus.ok)
            {
                RemovePurchase(validationResponse.GetValue().Guid);
                m_EventManager.PurhaseValidated(p, GameManager.GetGameManager().GetPlayerInfo());
            }
            else
            {
                Debug.LogError("InAppPurchaseConfirmed: !success => " + validationResponse.Error);
                RemovePurchase(validationResponse.GetValue().Guid);
                m_EventManager.PurhaseFailedValidation(p, GameManager.GetGameManager().GetPlayerInfo(), validationResponse.Error);
            }

            request.Dispose();
        }
    }

    /// <summary>
    /// Appends at index all_inapps and then increments the count. Example: with 2 saved, the new
    /// entry goes to index 2 and the count becomes 3.
    /// </summary>
    private static void SavePurchase(string id, string receipt, string guid)
    {
        int @int = PlayerPrefs.GetInt(InAppArr, 0);
        PlayerPrefs.SetString("id_" + @int, id);
        PlayerPrefs.SetString("rec_" + @int, receipt);
        PlayerPrefs.SetString("guid_" + @int, guid);
        @int++;
        PlayerPrefs.SetInt(InAppArr, @int);
        Debug.Log($"SavePurchase: now we have {@int} inapps saved");
    }

    /// <summary>
    /// Finds the first entry with a matching guid, shifts every later entry down one index, lowers
    /// the count and deletes the keys at the old last index. A guid that is not found changes
    /// nothing.
    /// </summary>
    private static void RemovePurchase(string guid)
    {
        var @int = PlayerPrefs.GetInt(InAppArr, 0);
        for (int i = 0; i < @int; i++)
        {
            var guidKey = InAppGuid + i;
            if (PlayerPrefs.HasKey(guidKey))
            {
                string @string = PlayerPrefs.GetString(guidKey);
                if (string.Equals(@string, guid))
                {
                    // Example: with 3 entries and a match at index 0, entries 1 and 2 move to 0
                    // and 1, the count becomes 2, and the index-2 keys are deleted.
                    for (int j = i; j < @int - 1; j++)
                    {
                        PlayerPrefs.SetString("guid_" + j,
                            PlayerPrefs.GetString("guid_" + (j + 1)));
                        PlayerPrefs.SetString("id_" + j, PlayerPrefs.GetString("id_" + (j + 1)));
                        PlayerPrefs.SetString("rec_" + j,
                            PlayerPrefs.GetString("rec_" + (j + 1)));
                    }

                    @int--;
                    PlayerPrefs.SetInt(InAppArr, @int);
                    PlayerPrefs.DeleteKey("guid_" + @int);
                    PlayerPrefs.DeleteKey("id_" + @int);
                    PlayerPrefs.DeleteKey("rec_" + @int);
                    Debug.Log($"The key was approved : {@int}");
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Each store purchase gets a fresh guid that ties the saved entry to the validation response.
    /// </summary>
    private static void OnInAppPurchased(string id, string receipt)
    {
        string guid = Guid.NewGuid().ToString();
        // The entry is saved before the bundle lookup, so it is queued even when no bundle matches
        // the id.
        SavePurchase(id, receipt, guid);
        var purchase = GetPurchase(id);
        if (purchase == null)
        {
            Debug.LogErrorFormat("OnInAppPurchased: product {0} is null", id);
            return;
        }

        // ProductWasBought is raised before validation completes; the validated or failed event
        // follows later.
        m_EventManager.ProductWasBought(purchase, GameManager.GetGameManager().GetPlayerInfo());
        Validate(id, receipt, guid);
    }

    /// <summary>
    /// Searches lists 0 to 3 after stripping platform suffixes from the id. A matching bundle is
    /// cast to BundleInApps, so the cast throws if the id belongs to a bundle of another type.
    /// </summary>
    public static BundleInApps GetPurchase(string id)
    {
        for (int i = 0; i < 4; i++)
        {
            var list = m_Purchases[i];
            foreach (var item in list)
            {
                if (string.Equals(item.m_ProductBundleId, RemoveAllInAppPlatformSubstrings(id)))
                {
                    return (BundleInApps)item;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Copies the market's currency code and localized price onto each matching bundle, ignoring
    /// unknown ids. OnMarketRefreshed is raised afterwards.
    /// </summary>
    private static void OnMarketItemsRefreshFinished(List<IInAppItem> inAppItems)
    {
        inAppItems.ForEach(delegate(IInAppItem item)
        {
            var purchase = GetPurchase(item.ProductId);
            if (purchase == null)
            {
                return;
            }

            purchase.m_CurrencyCode = item.CurrencyCode;
            // Commas become periods, so "4,99 €" is stored as "4.99 €".
            purchase.m_PriceAndCurrency = item.MarketPriceAndCurrency.Replace(',', '.');
        });
        if (OnMarketRefreshed != null)
        {
            OnMarketRefreshed();
        }
    }

    private static void OnMarketPurchaseStarted(string itemId)
    {
        Debug.LogError(">>OnMarketPurchaseStarted = " + itemId);
    }

    /// <summary>
    /// Removes the screen lock that TryToBuy set before passing the id on.
    /// </summary>
    private static void OnMarketPurchaseCancelled(string itemId)
    {
        Debug.LogError(">>OnMarketPurchaseCancelled = " + itemId);
        GUIInvisibleLocker.m_Instance.StopLoading();
        if (OnInAppPurchaseCancelled != null)
        {
            OnInAppPurchaseCancelled(itemId);
        }
    }

    /// <summary>
    /// Removes the screen lock and forwards the store's failure reason.
    /// </summary>
    private static void OnMarketPurchaseFailed(string itemId, string reason)
    {
        Debug.LogError(">>OnInAppFailed = " + itemId + " => " + reason);
        GUIInvisibleLocker.m_Instance.StopLoading();
        if (OnInAppPurchaseFailed != null)
        {
            OnInAppPurchaseFailed(itemId, reason);
        }
    }

    /// <summary>
    /// Removes the screen lock and hands the id and receipt on; after InitShop this reaches
    /// OnInAppPurchased.
    /// </summary>
    private static void OnMarketPurchase(string itemId, string receipt)
    {
        Debug.LogError("OnMarketPurchase>>item = " + itemId);
        GUIInvisibleLocker.m_Instance.StopLoading();
        if (OnInAppPurchaseSucceded != null)
        {
            OnInAppPurchaseSucceded(itemId, receipt);
        }
    }
}
