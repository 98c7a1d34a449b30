/*
 * Maps GradesKoeffsInfo.MobTypes, an int-keyed dictionary of GradeMobTypeKoeffsInfo, to and from a
 * JSON object keyed by MobType names. Write casts each key to MobType and uses its string form;
 * read parses names back to ints, and the indexer keeps the last value on a collision. Values pass
 * through the serializer unchanged, so any conversion the serializer applies to
 * GradeMobTypeKoeffsInfo applies to them too.
 */
using System;
using System.Collections.Generic;
using Game.Models;
using Game.Utils.Strings;
using Newtonsoft.Json;

namespace Game.Utils.Json.Converters
{
    public class GradesKoeffsConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var gradesMobTypeKoeffsInfos = (value as GradesKoeffsInfo).MobTypes;
            var mobTypes = new Dictionary<string, GradeMobTypeKoeffsInfo>(gradesMobTypeKoeffsInfos.Count);
            foreach (var entry in gradesMobTypeKoeffsInfos)
            {
                mobTypes[((MonstersManager.MobType)entry.Key).GetStringFromEnum()] = (entry.Value);
            }

            serializer.Serialize(writer, mobTypes);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var mobTypes = serializer.Deserialize<Dictionary<string, GradeMobTypeKoeffsInfo>>(reader);
            var gradesMobTypeKoeffsInfos = new Dictionary<int, GradeMobTypeKoeffsInfo>(mobTypes.Count);
            foreach (var entry in mobTypes)
            {
                gradesMobTypeKoeffsInfos[(int)entry.Key.ParseEnum<MonstersManager.MobType>()] = entry.Value;
            }

            return new GradesKoeffsInfo(gradesMobTypeKoeffsInfos);
        }

        public override bool CanConvert(Type objectType)
        {
            throw new NotSupportedException();
        }
    }
}
