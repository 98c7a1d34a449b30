/*
 * Reads a JSON array of drop objects into a List of DungeonsManager.DropInLevel.Drop, choosing the
 * concrete subclass from each object's "dropType" string. ParseDrop parses that string with
 * EnumHelper.ParseEnum and binds the whole object to DropResource, DropMonster, DropItem or
 * DropRune. It then calls Init on the result. ReadJson keeps the non-null drops in input order,
 * and writing passes the value through unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Game.Utils
{

    namespace Json
    {

        namespace Converters
        {

            public class DropConverter : JsonConverter
            {

                public DropConverter()
                {
                }

                public override bool CanConvert(Type objectType)
                {
                    return true;
                }

                public override bool CanWrite
                {
                    get { return true; }
                }

                public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                {
                    // A JSON null leaves objectNodes null, and the result is then an empty list
                    // rather than null.
                    List<DungeonsManager.DropInLevel.Drop> drops = new List<DungeonsManager.DropInLevel.Drop>();
                    List<JObject> objectNodes = serializer.Deserialize<List<JObject>>(reader);
                    if (objectNodes != null)
                    {
                        foreach (JObject node in objectNodes)
                        {
                            // ParseDrop returns null for entries it cannot type, and those entries
                            // are left out without error.
                            DungeonsManager.DropInLevel.Drop drop = ParseDrop(node);
                            if (drop != null)
                            {
                                drops.Add(drop);
                            }
                        }
                    }
                    return drops;
                }

                private DungeonsManager.DropInLevel.Drop ParseDrop(JObject node)
                {
                    string type = node.Get<string>("dropType");
                    // An object for which Get yields no "dropType" string is skipped before enum
                    // parsing.
                    if (type == null) return null;

                    DungeonsManager.DropInLevel.DropType dropType = EnumHelper.ParseEnum<DungeonsManager.DropInLevel.DropType>(type);
                    DungeonsManager.DropInLevel.Drop drop = null;
                    // Only these four enum values build a drop; any other DropType value leaves
                    // drop null, and the entry is dropped.
                    switch (dropType)
                    {
                        case DungeonsManager.DropInLevel.DropType.Resource:
                            drop = ((JToken)node).ToObject<DungeonsManager.DropInLevel.DropResource>();
                            break;
                        case DungeonsManager.DropInLevel.DropType.Monster:
                            drop = ((JToken)node).ToObject<DungeonsManager.DropInLevel.DropMonster>();
                            break;
                        case DungeonsManager.DropInLevel.DropType.Item:
                            drop = ((JToken)node).ToObject<DungeonsManager.DropInLevel.DropItem>();
                            break;
                        case DungeonsManager.DropInLevel.DropType.Rune:
                            drop = ((JToken)node).ToObject<DungeonsManager.DropInLevel.DropRune>();
                            break;
                    }

                    // Init runs after all JSON fields are bound, so it sees the loaded values; it
                    // is never called on a null result.
                    if (drop != null) drop.Init();
                    return drop;
                }

                public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                {
                    // Writing serializes the list as it stands, without adding or checking
                    // "dropType".
                    serializer.Serialize(writer, value);
                }
            }

        }
    }
}
