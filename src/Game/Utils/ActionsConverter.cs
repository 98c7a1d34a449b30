/*
 * Turns a JSON array of action objects into a List of AttackLogic.ActionBase, picking the concrete
 * action type from each object's "actionClass" string. ReadJson first reads the array as raw
 * tokens and builds each action through ParseAction, calling Init on it. It then appends
 * ActionClone entries for every action whose m_Repeat is above zero and sorts the whole list by
 * m_Delay. Writing hands the value to the serializer unchanged.
 */
using Game.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Utils
{

    namespace Json
    {

        namespace Converters
        {

            public class ActionsConverter : JsonConverter
            {

                public ActionsConverter()
                {
                }

                /// <summary>
                /// Accepts every type, so the converter performs no type check of its own.
                /// </summary>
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
                    // Reading raw tokens first lets each element's "actionClass" be inspected
                    // before it is bound to a concrete type; a JSON null yields null here and the
                    // method returns null rather than an empty list.
                    List<JToken> actionsData = serializer.Deserialize<List<JToken>>(reader);
                    if (actionsData == null) return null;
                    List<AttackLogic.ActionBase> actions = new List<AttackLogic.ActionBase>();
                    foreach (JToken token in actionsData)
                    {
                        try
                        {
                            // Unknown class names come back as null and are skipped silently,
                            // without an Init call.
                            AttackLogic.ActionBase action = ParseAction(token);
                            if (action != null)
                            {
                                action.Init();
                                actions.Add(action);
                            }
                        }
                        catch (Exception e)
                        {
                            // The offending token's JSON is logged before the exception
                            // propagates, so the failing entry can be located in the data.
                            Debug.LogError(token.ToString());
                            throw e;
                        }
                    }
                    // add opearations for repeat actions
                    for (int i = actions.Count - 1; i >= 0; i--)
                    {
                        // The loop starts from the count before any clone is appended and only
                        // moves down, so appended clones are never revisited and a clone is never
                        // itself repeated.
                        if (actions[i].m_Repeat > 0)
                        {
                            AttackLogic.ActionBase target = actions[i];
                            // delayT is the offset of the next copy. For example, with m_Delay
                            // 0.5, m_RepeatPeriod 0.2 and m_Repeat 3, the clones get delays 0.7,
                            // 0.9 and 1.1, and their cancel delays shift by the same amounts.
                            float delayT = target.m_RepeatPeriod;
                            for (int j = 0; j < target.m_Repeat; j++)
                            {
                                // A clone holds a reference to the original action instead of a
                                // copy of it, and Init is not called on clones here.
                                AttackLogic.ActionClone cloned = new AttackLogic.ActionClone();
                                cloned.m_ActionToRepeat = target;
                                cloned.m_Delay = target.m_Delay + delayT;
                                cloned.m_CancelDelay = target.m_CancelDelay + delayT;
                                actions.Add(cloned);
                                delayT += target.m_RepeatPeriod;
                            }
                        }
                    }
                    //sort
                    actions.Sort((AttackLogic.ActionBase x, AttackLogic.ActionBase y) => { return x.m_Delay.CompareTo(y.m_Delay); });
                    // The list has been sorted ascending by m_Delay with List.Sort, which is not
                    // stable, so actions sharing a delay may not keep their order from the JSON.
                    return actions;
                }

                private AttackLogic.ActionBase ParseAction(JToken node)
                {
                    // SelectToken with errorWhenNoMatch set to true throws when "actionClass" is
                    // missing; ReadJson's catch logs that token and rethrows. The switch below
                    // matches names exactly and is case-sensitive.
                    string actionClass = ((JToken)node.SelectToken("actionClass", true)).Value<string>();
                    switch (actionClass)
                    {
                        case "ActionAnimatorTrigger": return node.ToObject<AttackLogic.ActionAnimatorTrigger>();
                        case "ActionLaunchBall": return node.ToObject<AttackLogic.ActionLaunchBall>();
                        case "ActionAnimatorBool": return node.ToObject<AttackLogic.ActionAnimatorBool>();
                        case "ActionEffect": return node.ToObject<AttackLogic.ActionEffect>();
                        case "ActionDamage": return node.ToObject<AttackLogic.ActionDamage>();
                        
                        case "ActionHeal": return node.ToObject<AttackLogic.ActionHeal>();
                        case "ActionApplyBuff": return node.ToObject<AttackLogic.ActionApplyBuff>();
                        case "ActionJumpToTarget": return node.ToObject<AttackLogic.ActionJumpToTarget>();
                        case "ActionChangeEnergyBar": return node.ToObject<AttackLogic.ActionChangeEnergyBar>();
                        case "ActionChangeAttackBar": return node.ToObject<AttackLogic.ActionChangeAttackBar>();
                        case "ActionChangeAttackAndEnergyBar": return node.ToObject<AttackLogic.ActionChangeAttackAndEnergyBar>();
                        case "ActionRevive": return node.ToObject<AttackLogic.ActionRevive>();
                        case "ActionDispell": return node.ToObject<AttackLogic.ActionDispell>();
                        case "ActionMaterialPowerUp": return node.ToObject<AttackLogic.ActionMaterialPowerUp>();
                        case "ActionMaterialEvolve": return node.ToObject<AttackLogic.ActionMaterialEvolve>();
                        case "ActionShakeCamera": return node.ToObject<AttackLogic.ActionShakeCamera>();
                    }
                    // A name that matches no case gives null, which ReadJson leaves out.
                    return null;
                }

                public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                {
                    // Nothing here removes the clones or undoes the sort that ReadJson adds.
                    serializer.Serialize(writer, value);
                }
            }

        }
    }
}
