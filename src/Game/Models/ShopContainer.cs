/*
 * Reads the shop configuration JSON into a ShopMeta, which holds one list of bundles per
 * PlayerInfo.ShopType. ReadJson loads the whole token and sends the "childs" object of each of
 * four sections to ParseListOfPurchases. That method reads "ingame" bundles, priced in game
 * resources, and "inapps" bundles, priced with a float "priceUSD". In both kinds, each product
 * becomes a resource product when it has "resourceType" and goes to ParseItem when it has
 * "dropType". Products that yield nothing are logged and left out, while their bundle is still
 * added. The converter only reads and cannot write.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using Newtonsoft.Json.Linq;
using Game.Utils.Json;
using Game.Utils;
using static DungeonsManager;
using Game.Utils.Json.Converters;

namespace Game.Models {

	[System.Serializable]
	[JsonConverter(typeof(ShopConverter))]
	public class ShopMeta {
		/// <summary>
		/// One slot per ShopType, sized by ShopType.Count; slots that ReadJson does not assign stay
		/// null.
		/// </summary>
		public List<ShopParameters.Bundle>[] m_Purchases = new List<ShopParameters.Bundle>[(int)PlayerInfo.ShopType.Count];

		public ShopMeta() {
			
		}
	}

	public class ShopConverter : JsonConverter {

		

		/// <summary>
		/// Reading only; serializing a ShopMeta through this converter throws.
		/// </summary>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Expects "ingame" and/or "inapps" objects, each with "childs" whose entries hold "params"
		/// and "childs" ("products", optionally "price"); the purchase key becomes the bundle's
		/// identifier.
		/// </summary>
		private List<ShopParameters.Bundle> ParseListOfPurchases(JObject resObj) {
			var list = new List<ShopParameters.Bundle>();
			if ( resObj.Has("ingame") ) {
				JObject purchaseObjects = resObj.Get("ingame").Get<JObject>("childs");
				foreach ( var purchase in purchaseObjects ) {
					var purchaseParameters = purchase.Value.Get<JObject>("params");
					var purchaseChilds = purchase.Value.Get<JObject>("childs");
					var priceObject = purchaseChilds.Get<JObject>("price");
					var productsObjects = purchaseChilds.Get("products").Get<JObject>("childs");
					var bundleID = purchaseParameters.Get<string>("bundleId");
					var slot = purchaseParameters.Get<int>("slot");
					var description = purchaseParameters.Has("description") ? purchaseParameters.Get<string>("description") : null;
					// A missing flag means false, and Has short-circuits so Get is not reached
					// when the key is absent.
					bool fullProduct = purchaseParameters.Has("fullProduct") && purchaseParameters.Get<bool>("fullProduct");
					var products = new List<ShopParameters.Product>();
					
					foreach ( var product in productsObjects ) {
						var productParameters = product.Value.Get<JObject>("params");
						ShopParameters.Product prod = null;
						// "resourceType" is checked first, so a product with both keys becomes a
						// resource product; fullProduct keeps only the resource enum, otherwise
						// the whole params object is deserialized as a OneResource.
						if ( productParameters.Has("resourceType") ) {
							if ( fullProduct ) {
								prod = new ShopParameters.ResourceProductFull(productParameters.Get<string>("resourceType").ParseEnum<PlayerInfo.ResourceType>());
                            } else {
								prod = new ShopParameters.ResourceProduct(((JToken)productParameters).ToObject<BasicParams.Price.OneResource>());
							}
						} else if ( productParameters.Has("dropType") ) {
							prod = ParseItem(productParameters);
						}
                        // A product that could not be built is logged and skipped, and the bundle
                        // is still added with the remaining products.
                        if (prod != null) {
							products.Add(prod);
							// Shown unless "show" is present and 0, e.g. "show": 0 hides it while
							// "show": 2 or no key shows it.
							prod.m_ShowInInfo = !productParameters.Has("show") || productParameters.Get<int>("show") != 0;
                        } else {
                            UnityEngine.Debug.LogError("product is NULL " + product.Key + " > "+product.Value.ToString());
                        }
						
					}
					// Price stays null when there is no "price" object or it has no "childs"; the
					// ?. lets a missing price pass without throwing.
					BasicParams.Price price = null;
					JObject priseChilds = priceObject?.Get<JObject>("childs");
					if ( priseChilds != null ) {
						var resourcesPrice = new List<BasicParams.Price.OneResource>();
						foreach ( var resPrice in priseChilds )
							resourcesPrice.Add(((JToken)resPrice.Value.Get<JObject>("params")).ToObject<BasicParams.Price.OneResource>());
						price = new BasicParams.Price(resourcesPrice);
					}

					// ProductLimits reads its own settings from the same bundle params object.
					ShopParameters.ProductLimits limits = new ShopParameters.ProductLimits(purchaseParameters);
					list.Add(new ShopParameters.BundleInGameResources(bundleID, products, price, slot, description, purchase.Key, purchaseParameters.Has("eventName") ? purchaseParameters.Get<string>("eventName") : null, limits ));
				}
			}
			// Uses a null check on Get, where the ingame branch uses Has; both skip the section
			// when it is absent.
			var appsToken = resObj.Get("inapps");
			if ( appsToken != null) {
				JObject purchaseObjects = resObj.Get("inapps").Get<JObject>("childs");
				foreach ( var purchase in purchaseObjects ) {
					var purchaseParameters = purchase.Value.Get<JObject>("params");
					var purchaseChilds = purchase.Value.Get<JObject>("childs");
					var productsObjects = purchaseChilds.Get("products").Get<JObject>("childs");
					var bundleID = purchaseParameters.Get<string>("bundleId");
					// In-app bundles take a float USD price instead of a resource Price.
					var price = purchaseParameters.Get<float>("priceUSD");
					var slot = purchaseParameters.Get<int>("slot");
					var description = purchaseParameters.Has("description") ? purchaseParameters.Get<string>("description") : null;
					var limits = new ShopParameters.ProductLimits(purchaseParameters);
					var products = new List<ShopParameters.Product>();
					bool fullProduct = purchaseParameters.Has("fullProduct") && purchaseParameters.Get<bool>("fullProduct");

					foreach ( var product in productsObjects ) {
						var productParameters = product.Value.Get<JObject>("params");
						ShopParameters.Product prod = null;
						if ( productParameters.Has("resourceType") ) {
							if ( fullProduct ) {
								prod = new ShopParameters.ResourceProductFull(productParameters.Get<string>("resourceType").ParseEnum<PlayerInfo.ResourceType>());
							} else {
								prod = new ShopParameters.ResourceProduct(((JToken)productParameters).ToObject<BasicParams.Price.OneResource>());
							}
						} else if ( productParameters.Has("dropType") ) {
							prod = ParseItem(productParameters);
						}
						if ( prod != null ) {
							products.Add(prod);
							prod.m_ShowInInfo = !productParameters.Has("show") || productParameters.Get<int>("show") != 0;
						} else {
							UnityEngine.Debug.LogError("product is NULL " + product.Key + " > " + product.Value.ToString());
						}
					}

					list.Add(new ShopParameters.BundleInApps(bundleID, products, price, slot, description, purchase.Key, purchaseParameters.Has("eventName") ? purchaseParameters.Get<string>("eventName") : null, limits));
				}
			}
			return list;
		}

        /// <summary>
        /// Only Monster and Event drop types become products; any other type, or a null from
        /// ItemsRewardConverter.ParseItem, returns null, which the caller logs and skips.
        /// </summary>
        public static ShopParameters.Product ParseItem(JObject data) {
			string dropType = data.Get<string>("dropType");
			var type = dropType.ParseEnum<DropInLevel.DropType>();
			var obj = Game.Utils.Json.Converters.ItemsRewardConverter.ParseItem(data);
            if (obj == null)
                return null;
			switch (type) {
				case DropInLevel.DropType.Monster:
					// Monster products also read "description" from the same params object.
					return new ShopParameters.MonsterProduct((DungeonMonster) obj, data.Get<string>("description"));
				case DropInLevel.DropType.Event:
					return new ShopParameters.EventProduct((BasicParams.ItemEvent) obj);
			}
			return null;
		}


		/// <summary>
		/// Maps JSON sections to shop slots: "resources", "special", "arena" and "events" (plural)
		/// fill Resources, Special, Arena and Event.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
			ShopMeta shopMeta = new ShopMeta();
			//Loading
			JToken obj = serializer.Deserialize<JToken>(reader);


			shopMeta.m_Purchases[(int)PlayerInfo.ShopType.Resources] = ParseListOfPurchases(obj.Get("resources").Get<JObject>("childs"));
			shopMeta.m_Purchases[(int)PlayerInfo.ShopType.Special] = ParseListOfPurchases(obj.Get("special").Get<JObject>("childs"));
			shopMeta.m_Purchases[(int)PlayerInfo.ShopType.Arena] = ParseListOfPurchases(obj.Get("arena").Get<JObject>("childs"));
			shopMeta.m_Purchases[(int)PlayerInfo.ShopType.Event] = ParseListOfPurchases(obj.Get("events").Get<JObject>("childs"));

			return shopMeta;
		}

		/// <summary>
		/// Throws, so this converter works only when it is attached through the JsonConverter
		/// attribute on ShopMeta and not from a serializer's converter list.
		/// </summary>
		public override bool CanConvert(Type objectType) {
			throw new NotSupportedException();
		}
	}

}
