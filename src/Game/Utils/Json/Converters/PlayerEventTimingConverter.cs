/*
 * Reads an event timing object by passing its gameEventPeriodicity, together with the whole node,
 * to GameEventInfo.ParseTiming, which chooses the timing type. A JSON null gives null, and a
 * missing or empty periodicity throws with the node's text. WriteJson hands the value straight
 * back to the serializer, and CanWrite reports true.
 */
using System;
using Game.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Game.Utils.Json.Converters
{
    public class PlayerEventTimingConverter : JsonConverter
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
                return true;
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var node = serializer.Deserialize<JObject>(reader);
            if (node != null)
            {
                var periodicityString = node.Get<string>("gameEventPeriodicity");
                if (string.IsNullOrEmpty(periodicityString))
                {
                    throw new ArgumentException($"No event periodicity attribute: {node.ToString()}");
                }

                var periodicity = periodicityString.ParseEnum<GameEventPeriodicity>();
                return GameEventInfo.ParseTiming(periodicity, node);
            }

            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }

        #endregion
    }
}
