using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace Game.Utils.Json.Converters
{
    public class StringToListConverter<T> : JsonConverter
    {
        private readonly char m_EntitySeparator = ',';

        public StringToListConverter(char entitySeparator)
        {
            m_EntitySeparator = entitySeparator;
        }

        public StringToListConverter()
        {
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            IEnumerable<T> list = value as IEnumerable<T>;
            writer.WriteValue(list == null ? string.Empty : string.Join(m_EntitySeparator.ToString(), list));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            List<T> list = new List<T>();
            if (reader.Value == null)
            {
                return list;
            }
            string[] entities = reader.Value.ToString().Split(m_EntitySeparator);
            for (int i = 0; i < entities.Length; i++)
            {
                string entity = entities[i].Trim();
                if (entity.Length == 0)
                {
                    continue;
                }
                if (typeof(T).IsEnum)
                {
                    list.Add((T)Enum.Parse(typeof(T), entity, true));
                }
                else
                {
                    list.Add((T)Convert.ChangeType(entity, typeof(T), CultureInfo.InvariantCulture));
                }
            }
            return list;
        }

        public override bool CanConvert(Type objectType)
        {
            return true;
        }
    }
}
