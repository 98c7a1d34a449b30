/*
 * Reads a tree of event configuration into a flat List<GameEventInfo>; writing is not supported.
 * ReadJson passes each top-level value to ParseNode. ParseNode copies inherited params from folder
 * nodes down to their children, recurses into folders, and hands each non-folder node, with its
 * merged params, to ParseEvent. ParseEvent switches on gameEventType to build a typed info object
 * from params or from nested childs subtrees. Complex events go through ParseComplexEvent, which
 * rewrites each child's periodicity and dates from the parent's timing and then parses the child
 * again through ParseEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Events;
using Game.Models;
using Game.Utils.Strings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Game.Utils.Json.Converters
{
    public class GameEventsConverter : JsonConverter
    {
        #region public methods

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The root must be an object. Its property names are ignored, and each property value
            // is treated as a node; the cast fails for any value that is not an object.
            var root = JObject.Load(reader);
            var result = new List<GameEventInfo>();
            foreach (var r in root)
            {
                ParseNode((JObject) r.Value, result, null);
            }

            return result;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Depth-first walk. Each level merges its parent's already-merged params into its own
        /// before recursing, so a leaf carries the keys of every ancestor.
        /// </summary>
        private void ParseNode(JObject node, List<GameEventInfo> result, JObject parentPms)
        {
            var pms = node.Get<JObject>("params");
            // isFolder is read before the merge, so a parent's isFolder: true copied into a child
            // does not make that child a folder; only the child's own params decide.
            var isFolder = pms.Has("isFolder") && pms.Get<bool>("isFolder");
            if (parentPms != null)
            {
                // Add all parents` parameters to currently parsing object
                foreach (var r in parentPms)
                {
                    // Keys the node already has win over inherited ones. In a chain, the nearest
                    // ancestor that sets a key wins. Example: a folder with {gameEventPeriodicity:
                    // Daily, isFolder: true} and a leaf with {gameEventType: X} give the leaf
                    // {gameEventType: X, gameEventPeriodicity: Daily, isFolder: true}.
                    if (!pms.Has(r.Key))
                    {
                        // This mutates the node's own params object in place, so the merged keys
                        // remain on the loaded tree.
                        pms.Add(r.Key, r.Value);
                    }
                }
            }

            if (isFolder)
            {
                var childs = node.Get<JObject>("childs");
                foreach (var e in childs)
                {
                    ParseNode((JObject) e.Value, result, pms);
                }
            }
            else
            {
                result.Add(ParseEvent(node, pms));
            }
        }

        /// <summary>
        /// The event class comes from gameEventType in the merged params. A missing or empty type
        /// throws with the node's JSON in the message, and a type with no case here throws
        /// ArgumentOutOfRangeException. Non-complex cases pass null as the last constructor
        /// argument.
        /// </summary>
        private static GameEventInfo ParseEvent(JObject node, JObject pms)
        {
            var typeString = pms.Get<string>("gameEventType");
            if (string.IsNullOrEmpty(typeString))
            {
                throw new ArgumentException($"No event type attribute: {node.ToString()}");
            }

            var type = typeString.ParseEnum<GameEventType>();
            switch (type)
            {
                case GameEventType.Complex:
                    return ParseComplexEvent(node, pms);
                case GameEventType.OnLoginResources:
                    // Resources sit under childs.resources.childs, and each child's params object
                    // is bound directly to OneResource.
                    var economyEvent = node.Get("childs").Get("resources").Get<JObject>("childs");
                    var rewaeds = new List<BasicParams.Price.OneResource>();
                    foreach (var r in economyEvent)
                    {
                        rewaeds.Add(r.Value.Get<JObject>("params").ToObject<BasicParams.Price.OneResource>());
                    }

                    return new OnLoginResourcesEventInfo(pms, new BasicParams.Price(rewaeds), null);
                case GameEventType.OnLoginItems:
                    var itemsEvent = node.Get("childs").Get("items").Get<JObject>("childs");
                    var items = new List<BasicParams.Item>();
                    foreach (var r in itemsEvent)
                    {
                        // ParseItem chooses the item subclass from dropType; whatever it returns,
                        // including null, is added as is.
                        items.Add(ItemsRewardConverter.ParseItem(r.Value.Get<JObject>("params")));
                    }

                    return new OnLoginItemsEventInfo(pms, items, null);
                case GameEventType.FreeDungeonEnter:
                    var dungeonsStr = pms.Get<string>("dungeons");
                    // This is a comma-separated list. A missing or empty string gives an empty
                    // list, and "a,b" gives ["a", "b"]; entries are not trimmed, so "a, b" keeps
                    // the leading space.
                    var dungeons = string.IsNullOrEmpty(dungeonsStr) ? new List<string>() : dungeonsStr.Split(',').ToList();
                    return new FreeDungeonEnterEventInfo(pms, dungeons, null);
                case GameEventType.SpecialOffer:
                    var productsStr = pms.Get<string>("products");
                    var products = string.IsNullOrEmpty(productsStr) ? new List<string>() : productsStr.Split(',').ToList();
                    return new SpecialOfferEventInfo(pms, products, null);
                case GameEventType.PointsDependedQuestEvent:
                    var pointsDependedQuestId = pms.Get<int>("questId");
                    return new PointsDependedQuestEventInfo(pms, pointsDependedQuestId, null);
                case GameEventType.PointsRewardedQuestEvent:
                    var pointsRewardedQuestId = pms.Get<int>("questId");
                    return new PointsRewardedQuestEventInfo(pms, pointsRewardedQuestId, null);
                case GameEventType.OpenedDungeon:
                    var dungeonsOpenedStr = pms.Get<string>("dungeons");
                    var dungeonsOpened = string.IsNullOrEmpty(dungeonsOpenedStr) ? new List<string>() : dungeonsOpenedStr.Split(',').ToList();
                    return new OpenedDungeonEventInfo(pms, dungeonsOpened, null);
                case GameEventType.Multiplier:
                    var rewards = node.Get("childs").Get("resources").Get<JObject>("childs");
                    // Keys are the ResourceType values cast to int. Two children with the same
                    // resourceType make Dictionary.Add throw.
                    var multipliedResources = new Dictionary<int, float>(rewards.Count);
                    foreach (var r in rewards)
                    {
                        var multiplierPms = r.Value.Get<JObject>("params");
                        var typeString2 = multiplierPms.Get<string>("resourceType");
                        var type2 = typeString2.ParseEnum<PlayerInfo.ResourceType>();
                        var multiplier = multiplierPms.Get<float>("resMultiplier");
                        multipliedResources.Add((int) type2, multiplier);
                    }

                    return new MultiplierEventInfo(pms, multipliedResources, null);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The daily flag selects one of two child layouts. When it is true, children are appended
        /// in iteration order, and each becomes a Daily event spanning the parent's whole date
        /// range at its own time-of-day window. Otherwise each child is a one-time event on a
        /// single day, placed by its numeric key: child "n" runs on dateStart plus n-1 days.
        /// </summary>
        public static ComplexEventInfo ParseComplexEvent(JObject node, JObject pms)
        {
            var chainedOneTimeEvents = pms.Has("daily") && pms.Get<bool>("daily");
            var complexType = pms.Has("complexEventType") ? pms.Get<string>("complexEventType").ParseEnum<ComplexEventType>() : ComplexEventType.None;

            // Parse child events
            var events = node.Get("childs").Get("events").Get<JObject>("childs");
            var childEvents = new List<GameEventInfo>(events.Count);
            // In the one-time layout, the list is pre-filled with nulls so children can be stored
            // by index. The keys must then be exactly 1..Count in any order: a non-numeric key
            // fails int.Parse, and 0 or a number above Count fails the indexer.
            if (!chainedOneTimeEvents)
            {
                for (var i = 0; i < events.Count; i++)
                {
                    childEvents.Add(null);
                }
            }

            foreach (var e in events)
            {
                var childNode = (JObject) e.Value;
                var childName = e.Key;
                var childPms = childNode.Get<JObject>("params");

                // And get all pms
                var complexPeriodicityStr = pms.Get<string>("gameEventPeriodicity");
                var complexPeriodicity = complexPeriodicityStr.ParseEnum<GameEventPeriodicity>();
                // The parent's timing comes from its own periodicity and params and is cast to
                // OneTimeEventTiming, so the cast fails if ParseTiming returns another timing
                // type.
                var complexTiming = (OneTimeEventTiming) GameEventInfo.ParseTiming(complexPeriodicity, pms);
                var dateStart = complexTiming.From;
                var dateEnd = complexTiming.To;
                var timePeriod = childPms.Get<string>("eventTimePeriod");
                // eventTimePeriod has the form "start-end". When it is absent, the child covers
                // the whole day, 00:00-23:59; a value without '-' leaves only one part, and
                // reading index [1] throws.
                var timePeriodSplit = (!string.IsNullOrEmpty(timePeriod) ? timePeriod : "00:00-23:59").Split('-');

                // then rewrite this partial event
                if (chainedOneTimeEvents)
                {
                    // The date format ends with a space, so the time follows it. Example:
                    // dateStart D1, dateEnd D2 and period 10:00-12:00 give dateFrom "D1 10:00" and
                    // dateTo "D2 12:00", with dates written as dd.MM.yyyy.
                    childPms["gameEventPeriodicity"] = GameEventPeriodicity.Daily.ToStringCached();
                    childPms["dateFrom"] = dateStart.ToString("dd.MM.yyyy ") + timePeriodSplit[0];
                    childPms["dateTo"] = dateEnd.ToString("dd.MM.yyyy ") + timePeriodSplit[1];

                    // The child is parsed with only its own params plus the three rewritten keys;
                    // the complex parent's params are not merged in.
                    childEvents.Add(ParseEvent(childNode, childPms));
                }
                else
                {
                    // Example: child key "3" gives index 2, so dateFrom and dateTo both fall on
                    // dateStart + 2 days, with the child's start and end times. dateEnd is not
                    // used in this layout.
                    var eventOrder = int.Parse(childName) - 1;
                    childPms["gameEventPeriodicity"] = GameEventPeriodicity.OneTime.ToStringCached();
                    childPms["dateFrom"] = dateStart.AddDays(eventOrder).ToString("dd.MM.yyyy ") + timePeriodSplit[0];
                    childPms["dateTo"] = dateStart.AddDays(eventOrder).ToString("dd.MM.yyyy ") + timePeriodSplit[1];
                    childEvents[eventOrder] = ParseEvent(childNode, childPms);
                }
            }

            if (complexType == ComplexEventType.ScoresEvent)
            {
                // When maxPoints or dailyPointsMax is absent, it becomes -1.
                var maxPoints = pms.Has("maxPoints") ? pms.Get<int>("maxPoints") : -1;
                var dailyPoints = pms.Has("dailyPointsMax") ? pms.Get<int>("dailyPointsMax") : -1;

                // Parse rewards
                var rewardNodes = node.Get("childs").Get("rewards").Get<JObject>("childs");
                var rewards = new List<ScoresEventInfo.Reward>();
                foreach (var r in rewardNodes)
                {
                    var order = r.Value.Get<JObject>("params");
                    var neededPoints = order.Get<int>("neededPoints");

                    // Parse price
                    var resourceList = new List<BasicParams.Price.OneResource>();
                    var resourceNode = r.Value.Get("childs").Get("rewards");
                    // The rewards and items subtrees of each tier are optional: when Get returns
                    // null for one, that list stays empty.
                    if (resourceNode != null)
                    {
                        var resources = resourceNode.Get<JObject>("childs");
                        foreach (var rN in resources)
                        {
                            resourceList.Add(rN.Value.Get<JObject>("params").ToObject<BasicParams.Price.OneResource>());
                        }
                    }

                    // Parse items
                    var itemsList = new List<BasicParams.Item>();
                    var itemsNode = r.Value.Get("childs").Get("items");
                    if (itemsNode != null)
                    {
                        var items = itemsNode.Get<JObject>("childs");
                        foreach (var itemN in items)
                        {
                            var item = ItemsRewardConverter.ParseItem(itemN.Value.Get<JObject>("params"));
                            if (item != null)
                            {
                                itemsList.Add(item);
                            }
                            else
                            {
                                // Here a null item is logged and skipped, unlike the OnLoginItems
                                // case in ParseEvent.
                                Debug.LogError("ParseItem: null");
                            }
                        }
                    }

                    rewards.Add(new ScoresEventInfo.Reward(neededPoints, new BasicParams.Price(resourceList), itemsList));
                }

                // Sort rewards by needed points
                rewards.Sort((x, y) => x.NeededPoints.CompareTo(y.NeededPoints));
                return new ScoresEventInfo(dailyPoints, maxPoints, rewards, chainedOneTimeEvents, pms, childEvents);
            }

            return new ComplexEventInfo(chainedOneTimeEvents, pms, complexType, childEvents);
        }

        /// <summary>
        /// This accepts every type, so whatever member the converter is bound to is read as a
        /// List&lt;GameEventInfo&gt;.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        #endregion
    }
}
