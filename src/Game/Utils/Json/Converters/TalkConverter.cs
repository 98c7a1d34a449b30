using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace Game.Utils.Json.Converters
{
    public class TalkConverter : JsonConverter
    {
        private readonly char m_TalksSeparator;
        private readonly char m_PartsSeparator;

        public TalkConverter(char talksSeparator, char partsSeparator)
        {
            m_TalksSeparator = talksSeparator;
            m_PartsSeparator = partsSeparator;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            List<DungeonsManager.Talk> talks = value as List<DungeonsManager.Talk>;
            StringBuilder result = new StringBuilder();
            for (int i = 0; talks != null && i < talks.Count; i++)
            {
                if (i > 0)
                {
                    result.Append(m_TalksSeparator);
                }
                result.Append(talks[i].Talker).Append(m_PartsSeparator).Append(talks[i].Message).Append(m_PartsSeparator).Append(talks[i].AnimId);
            }
            writer.WriteValue(result.ToString());
        }

        // "Talker:message[:animId],Talker:message[:animId],..."
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            List<DungeonsManager.Talk> talks = new List<DungeonsManager.Talk>();
            if (reader.Value == null)
            {
                return talks;
            }
            string[] entities = reader.Value.ToString().Split(m_TalksSeparator);
            for (int i = 0; i < entities.Length; i++)
            {
                if (entities[i].Trim().Length == 0)
                {
                    continue;
                }
                string[] parts = entities[i].Split(m_PartsSeparator);
                int animId = parts.Length > 2 ? int.Parse(parts[2].Trim()) : 0;
                talks.Add(new DungeonsManager.Talk(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : string.Empty, animId));
            }
            return talks;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(List<DungeonsManager.Talk>);
        }
    }
}
