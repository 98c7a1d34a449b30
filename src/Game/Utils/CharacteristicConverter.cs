/*
 * Converts between a JSON object keyed by MonstersManager.Characteristic names and a
 * Dictionary<int, float> keyed by the enum's integer values. Reading parses each key with
 * EnumHelper.ParseEnum and casts it to int. Writing casts each int back to the enum and gets its
 * name from StringBuffer.GetStringFromEnum, so the two directions mirror each other.
 */
using Game.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Utils
{

    namespace Json
    {

        namespace Converters
        {

            public class CharacteristicConverter : JsonConverter
            {

                public CharacteristicConverter()
                {
                }

                public override bool CanConvert(Type objectType)
                {
                    return true;
                }

                public override bool CanWrite
                {
                    get { return true; }
                }

                public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                {
                    Dictionary<string, float> map = serializer.Deserialize<Dictionary<string, float>>(reader);
                    Dictionary<int, float> newMap = new Dictionary<int, float>(map.Count);
                    // If two JSON keys parse to the same enum value, Add throws ArgumentException
                    // for the duplicate key.
                    foreach (KeyValuePair<string, float> kvp in map)
                        newMap.Add((int)EnumHelper.ParseEnum<MonstersManager.Characteristic>(kvp.Key), kvp.Value);

                    return newMap;
                }

                public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                {
                    // A value that is null or not a Dictionary<int, float> is written as an empty
                    // JSON object rather than failing.
                    var map = value as Dictionary<int, float>;
                    Dictionary<string, float> newMap = new Dictionary<string, float>(map != null ? map.Count : 0);
                    if (map != null)
                        foreach (KeyValuePair<int, float> kvp in map)
                            newMap.Add(Game.Utils.Strings.StringBuffer.GetStringFromEnum((MonstersManager.Characteristic)kvp.Key), kvp.Value);

                    // The rebuilt string-keyed map goes through the serializer, so names appear as
                    // property names and values as numbers.
                    serializer.Serialize(writer, newMap);
                }
            }

        }
    }
}
