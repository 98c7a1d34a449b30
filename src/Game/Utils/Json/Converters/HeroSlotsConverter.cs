/*
 * Converts HeroSlots to and from a params/childs tree. On read, the root params bind to
 * HeroSlotsParams. Each numbered child of the root is one slot size and holds originalPrice and
 * alternativePrice subtrees, whose childs are resources bound to OneResource; each pair becomes a
 * DoublePrice in key order. Write produces the same shape with keys starting at 0 and an empty
 * params object at each wrapper level, so written output reads back through the 0-based branch.
 */
using System;
using System.Collections.Generic;
using static BasicParams;
using Game.Utils.Json;
using Game.Utils.Json.Converters;
using Game.Utils.Strings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static BasicParams.Price;
using static BasicParams.Price.OneResource;

namespace Game.Utils.Json.Converters
{
    public class HeroSlotsConverter : JsonConverter
    {
        #region public methods

        public override bool CanConvert(Type objectType)
        {
            throw new NotSupportedException();
        }

        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject root = serializer.Deserialize<JObject>(reader);
            HeroSlots.HeroSlotsParams heroSlotsParams = root.Get<JObject>("params").ToObject<HeroSlots.HeroSlotsParams>();
            Dictionary<string, JObject> childs = root.Get("childs").ToObject<Dictionary<string, JObject>>();
            List<BasicParams.DoublePrice> slots = new List<BasicParams.DoublePrice>();
            // Slot keys must be consecutive from the first key. Example: keys "1", "2", "3" give
            // firstKey 1 and a loop over 1..3; a gap such as "1", "3" makes the dictionary lookup
            // for "2" throw KeyNotFoundException.
            int firstKey = childs.ContainsKey("0") ? 0 : 1;
            for (int i = firstKey; i < firstKey + childs.Count; i++)
            {
                JObject pricingNode = childs[i.ToString()].Get<JObject>("childs");
                Dictionary<string, JObject> origPriceDict = pricingNode.Get<JObject>("originalPrice").Get("childs").ToObject<Dictionary<string, JObject>>();
                Dictionary<string, JObject> altPriceDict = pricingNode.Get<JObject>("alternativePrice").Get("childs").ToObject<Dictionary<string, JObject>>();
                slots.Add(new BasicParams.DoublePrice(ParsePrice(origPriceDict), ParsePrice(altPriceDict)));
            }

            return new HeroSlots(heroSlotsParams, slots);
        }

        /// <summary>
        /// Resources come out in the dictionary's enumeration order, with each child's params bound
        /// to OneResource.
        /// </summary>
        private Price ParsePrice(Dictionary<string, JObject> items)
        {
            List<OneResource> prices = new List<OneResource>();
            foreach (var e in items)
            {
                OneResource curr = e.Value.Get("params").ToObject<OneResource>();
                prices.Add(curr);
            }

            return new Price(prices);
        }
        
        /// <summary>
        /// Builds one price subtree in the same shape ReadJson expects: resources keyed "0", "1"
        /// and so on by list index, each wrapped in params, plus an empty params object.
        /// </summary>
        public JObject PackPrice(Price price)
        {
            JObject prices = new JObject();
            for (int i = 0; i < price.m_Resourses.Count; i++)
            {
                prices[string.Empty + i] = new JObject()
                {
                    {
                        "params", JObject.FromObject(price.m_Resourses[i])
                    }
                };
            }

            return new JObject()
            {
                {
                    "childs", prices
                },
                {
                    "params", new JObject()
                }
            };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The value must be a HeroSlots; as-cast on any other type yields null, and the next
            // line then throws.
            var slots = (value as HeroSlots);
            JObject root = new JObject();
            root.Add("params", JObject.FromObject(slots.m_Params));
            JObject slotsJson = new JObject();
            for (var i = 0; i < slots.m_PricingPerSize.Count; i++)
            {
                var curr = slots.m_PricingPerSize[i];
                var priceNode = new JObject()
                {
                    { "originalPrice", PackPrice(curr.m_OriginalPrice) },
                    { "alternativePrice", PackPrice(curr.m_AlternativePrice) }
                };
                slotsJson[string.Empty + i] = new JObject()
                {
                    {
                        "childs", priceNode
                    },
                    {
                        "params", new JObject()
                    }
                };
            }
            root.Add("childs", slotsJson);
            serializer.Serialize(writer, root);
        }
        #endregion
    }
}
