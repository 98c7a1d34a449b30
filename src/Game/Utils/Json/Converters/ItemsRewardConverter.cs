/*
 * Reads a JSON array of item objects into a List<BasicParams.Item>, choosing each element's
 * concrete subtype from its dropType; writing is turned off through CanWrite. A JSON null gives an
 * empty list, and elements that ParseItem returns as null are dropped. ParseItem is also called
 * directly by GameEventsConverter.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Game.Utils.Json.Converters
{
    public class ItemsRewardConverter : JsonConverter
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
                return false;
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            List<BasicParams.Item> items = new List<BasicParams.Item>();
            JArray array = serializer.Deserialize<JArray>(reader);
            if (array != null)
            {
                for (int i = 0; i < array.Count; i++)
                {
                    // Each element is cast to JObject, so a non-object element throws
                    // InvalidCastException.
                    BasicParams.Item item = ParseItem((JObject) array[i]);
                    if (item != null)
                    {
                        items.Add(item);
                    }
                }
            }

            return items;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The whole node, including dropType, is bound to the chosen class: Monster gives
        /// DungeonMonster, Event gives ItemEvent, Rune gives ItemRunes, and any other value gives
        /// the base Item.
        /// </summary>
        public static BasicParams.Item ParseItem(JObject node)
        {
            string dropTypeStr = node.Get<string>("dropType");
            DungeonsManager.DropInLevel.DropType dropType = dropTypeStr.ParseEnum<DungeonsManager.DropInLevel.DropType>();
            switch (dropType)
            {
                case DungeonsManager.DropInLevel.DropType.Monster:
                    return node.ToObject<DungeonsManager.DungeonMonster>();
                case DungeonsManager.DropInLevel.DropType.Event:
                    return node.ToObject<BasicParams.ItemEvent>();
                case DungeonsManager.DropInLevel.DropType.Rune:
                    return node.ToObject<BasicParams.ItemRunes>();
                default:
                    return node.ToObject<BasicParams.Item>();
            }
        }
        #endregion
    }
}
