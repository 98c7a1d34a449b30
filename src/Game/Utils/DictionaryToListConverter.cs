/*
 * Maps between a List<T> of IId items and a JSON object whose property names are the items' IDs.
 * Writing turns each item into a JObject stored under GetId(), optionally wrapped in an inner
 * object under m_Key. Reading does the reverse: it deserializes each value, or its m_Key member,
 * to T and restores the ID from the property name with SetId. Both directions must use the same
 * key for the data to round-trip.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Game.Utils
{

    namespace Json
    {

        namespace Converters
        {


            public class DictionaryToListConverter<T> : JsonConverter where T : IId
            {

                /// <summary>
                /// When set, each entry is wrapped as an object with this single member; null means
                /// items sit directly under their ID.
                /// </summary>
                private string m_Key;

                public DictionaryToListConverter(string key)
                {
                    m_Key = key;
                }

                public DictionaryToListConverter()
                {
                    m_Key = null;
                }

                public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                {
                    List<T> list = value as List<T>;
                    Dictionary<string, JObject> dictionary = new Dictionary<string, JObject>();
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            // JObject.FromObject without a serializer argument uses default
                            // settings, so converters and settings on the serializer passed in do
                            // not apply to the items.
                            JObject item = JObject.FromObject(list[i]);
                            if (m_Key != null)
                            {
                                // For example, with m_Key "data", an item with ID "a7" is written
                                // as {"a7": {"data": {...}}}. Two items with the same ID overwrite
                                // each other, so only the last one is kept.
                                dictionary[list[i].GetId()] = new JObject { { m_Key, item } };
                            }
                            else
                            {
                                dictionary[list[i].GetId()] = item;
                            }
                        }
                    }
                    serializer.Serialize(writer, dictionary);
                }

                public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                {
                    Dictionary<string, JObject> dictionary = serializer.Deserialize<Dictionary<string, JObject>>(reader);
                    List<T> list = new List<T>();
                    foreach (KeyValuePair<string, JObject> kvp in dictionary)
                    {
                        T value;
                        if (m_Key != null)
                        {
                            // Reads the item from the m_Key member, mirroring the wrapping done in
                            // WriteJson.
                            value = ((JToken)kvp.Value.Get<JObject>(m_Key)).ToObject<T>();
                        }
                        else
                        {
                            value = ((JToken)kvp.Value.Get<JObject>()).ToObject<T>();
                        }
                        // SetId runs after deserialization, so the dictionary key determines the
                        // item's ID.
                        value.SetId(kvp.Key);
                        list.Add(value);
                    }
                    return list;
                }

                /// <summary>
                /// Accepts any type; choosing where this converter applies is left to the code that
                /// registers it.
                /// </summary>
                public override bool CanConvert(Type objectType)
                {
                    return true;
                }
            }

        }
    }
}
