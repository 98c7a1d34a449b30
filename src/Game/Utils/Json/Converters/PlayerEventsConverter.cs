/*
 * Reads a JSON array of player events into a List<PlayerEvent>, choosing each element's class from
 * gameEventType and, for complex events, from complexEventType. Unlike GameEventsConverter, which
 * walks a params/childs tree, each element here is a flat object bound directly with ToObject. A
 * JSON null gives an empty list, and elements that ParseEvent returns as null are skipped.
 * WriteJson passes the value back to the serializer unchanged.
 */
using System;
using System.Collections.Generic;
using Game.Events;
using Game.Utils.Json;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Game.Utils.Json.Converters
{
    public class PlayerEventsConverter : JsonConverter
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
            var result = new List<PlayerEvent>();
            var nodes = serializer.Deserialize<List<JObject>>(reader);
            if (nodes != null)
            {
                foreach (var n in nodes)
                {
                    var instEvent = ParseEvent(n);
                    if (instEvent != null)
                    {
                        result.Add(instEvent);
                    }
                }
            }

            return result;
        }

        private PlayerEvent ParseEvent(JObject node)
        {
            string typeString = node.Get<string>("gameEventType");
            // Only a missing or null gameEventType skips the element; an empty string still goes
            // to ParseEnum.
            if (typeString == null)
            {
                return null;
            }

            var type = typeString.ParseEnum<GameEventType>();
            switch (type)
            {
                case GameEventType.Complex:
                    // When complexEventType is absent, the type is None, and ParseComplex binds
                    // the base ComplexEvent.
                    var complexTypeStr = node.Has("complexEventType") ? node.Get<string>("complexEventType").ParseEnum<ComplexEventType>() : ComplexEventType.None;
                    return ParseComplex(node, complexTypeStr);
                case GameEventType.OnLoginResources:
                    return node.ToObject<OnLoginResourcesEvent>();
                case GameEventType.OnLoginItems:
                    return node.ToObject<OnLoginItemsEvent>();
                case GameEventType.PointsRewardedQuestEvent:
                    return node.ToObject<PointsRewardedQuestEvent>();
                case GameEventType.PointsDependedQuestEvent:
                    return node.ToObject<PointsDependedQuestEvent>();
                default:
                    // Types without a case here, such as FreeDungeonEnter or Multiplier, bind only
                    // the members of the base PlayerEvent.
                    return node.ToObject<PlayerEvent>();
            }
        }

        private PlayerEvent ParseComplex(JObject node, ComplexEventType complex)
        {
            switch (complex)
            {
                case ComplexEventType.DailyBonus:
                    return node.ToObject<DailyBonusEvent>();
                case ComplexEventType.BundleEvent:
                    return node.ToObject<BundleEvent>();
                case ComplexEventType.ScoresEvent:
                    return node.ToObject<ScoresEvent>();
                default:
                    return node.ToObject<ComplexEvent>();
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }

        #endregion
    }
}
