/*
 * Maps GradeMobTypeKoeffsInfo to and from a JSON object keyed by Characteristic names. Inside the
 * object, keys are the enum's int values: WriteJson turns each int back into the enum's string
 * form, and ReadJson parses names back to ints. A name that ParseEnum cannot resolve therefore
 * fails the read, and two entries that resolve to the same key keep the last value, because the
 * indexer overwrites.
 */
using System;
using System.Collections.Generic;
using Game.Models;
using Game.Utils.Strings;
using Newtonsoft.Json;

namespace Game.Utils.Json.Converters
{
    public class GradeMobeTypeKoeffsConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var gradesMobTypeKoeffsInfos = (value as GradeMobTypeKoeffsInfo).Koeffs;
            var mobTypes = new Dictionary<string, int>(gradesMobTypeKoeffsInfos.Count);
            foreach (var entry in gradesMobTypeKoeffsInfos)
            {
                mobTypes[((MonstersManager.Characteristic)entry.Key).GetStringFromEnum()] = entry.Value;
            }

            serializer.Serialize(writer, mobTypes);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var mobTypes = serializer.Deserialize<Dictionary<string, int>>(reader);
            var gradesMobTypeKoeffsInfos = new Dictionary<int, int>(mobTypes.Count);
            foreach (var entry in mobTypes)
            {
                gradesMobTypeKoeffsInfos[(int)entry.Key.ParseEnum<MonstersManager.Characteristic>()] = entry.Value;
            }

            return new GradeMobTypeKoeffsInfo(gradesMobTypeKoeffsInfos);
        }

        public override bool CanConvert(Type objectType)
        {
            // Json.NET does not call CanConvert for a converter attached with a JsonConverter
            // attribute, so this converter works only when attached that way; in a serializer's
            // converter list, this check throws.
            throw new NotSupportedException();
        }
    }
}
