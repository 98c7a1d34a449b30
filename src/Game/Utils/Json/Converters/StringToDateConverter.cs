using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Game.Utils.Json.Converters
{
    public class StringToDateConverter : JsonConverter
    {
        private readonly string m_Format;

        public StringToDateConverter(string format)
        {
            m_Format = format;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((DateTime)value).ToString(m_Format, CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value is DateTime)
            {
                return reader.Value;
            }
            return DateTime.ParseExact(reader.Value.ToString(), m_Format, CultureInfo.InvariantCulture);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime);
        }
    }
}
