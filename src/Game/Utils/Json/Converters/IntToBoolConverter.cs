/*
 * Writes a bool as 1 or 0. On read, a value is true only if its text is exactly "1": 1 and "1"
 * give true, while 0, 2, "true" and a JSON true (text "True") give false.
 */
using System;
using Newtonsoft.Json;

namespace Game.Utils.Json.Converters
{
    public class IntToBoolConverter : JsonConverter
    {
        #region public methods

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((bool) value ? 1 : 0);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return (reader.Value.ToString() == "1");
        }

        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(bool));
        }

        #endregion
    }
}
