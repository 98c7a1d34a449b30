/*
 * Reads and writes GradesLevelsInfo as its bare Levels dictionary with no wrapper object; Json.NET
 * writes the int keys as property-name strings and parses them back to ints on read.
 */
using System;
using System.Collections.Generic;
using Game.Models;
using Newtonsoft.Json;

namespace Game.Utils.Json.Converters
{
    public class GradesLevelsConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, (value as GradesLevelsInfo).Levels);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return new GradesLevelsInfo(serializer.Deserialize<Dictionary<int, GradeLevelInfo>>(reader));
        }

        public override bool CanConvert(Type objectType)
        {
            throw new NotSupportedException();
        }
    }
}
