/*
 * Holds child PlayerEvents that mirror, by EventName, the entries of a ComplexEventInfo.
 * CheckCurrentActive rebinds surviving children to their info and drops those whose names
 * disappeared. Check then follows each entry's IsGoingOn: it removes ended children, delegates
 * Check to running ones and creates missing ones. Children report through OnChildChanged, which
 * tells the player's event manager that events changed. Subclasses call CheckCurrentActive first
 * in their own Check and may override OnChildChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Events
{
    /// <summary>
    /// Container events are always saved, because NeedToSaveMeta returns true.
    /// </summary>
    public class ComplexEvent : PlayerEvent
    {
        public ComplexEvent() { }
    
        /// <summary>
        /// The serialized child fields exclude Info and the player reference; CheckCurrentActive
        /// restores them through SetInfo.
        /// </summary>
        [JsonProperty("activeEvents")]
        [JsonConverter(typeof(PlayerEventsConverter))]
        public List<PlayerEvent> ActiveEvents { get; protected set; }

        [JsonProperty("complexEventType")]
        [JsonConverter(typeof(StringEnumConverter))]
        [DefaultValue(ComplexEventType.None)]
        public ComplexEventType ComplexEventType { get; protected set; }

        /// <summary>
        /// Takes the subtype from the info, replacing the value a subclass constructor set.
        /// </summary>
        public override void SetInfo(GameEventInfo info, PlayerInfo playerInfo)
        {
            base.SetInfo(info, playerInfo);
            ComplexEventType = ((ComplexEventInfo) info).ComplexEventType;
        }

        /// <summary>
        /// Guarantees a non-null list even when the JSON had no activeEvents entry.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedComplexEvent(StreamingContext context)
        {
            if (ActiveEvents == null)
            {
                ActiveEvents = new List<PlayerEvent>();
            }
        }

        /// <summary>
        /// Returns true only when at least one child was removed. It walks backwards so RemoveAt
        /// does not shift items not yet visited. Example: with children A, B and C and an info that
        /// lists A and C, C and A are rebound, while B is cleared, unsubscribed and removed, and
        /// the result is true.
        /// </summary>
        protected bool CheckCurrentActive(GameEventInfo info)
        {
            if (ActiveEvents == null)
            {
                ActiveEvents = new List<PlayerEvent>();
            }

            if (!IsActive())
            {
                return false;
            }

            ComplexEventInfo complexInfo = (ComplexEventInfo) info;
            List<GameEventInfo> other = complexInfo.Events;
            bool isChanged = false;
            for (var i = ActiveEvents.Count - 1; i >= 0; i--)
            {
                PlayerEvent activeEvent = ActiveEvents[i];
                bool found = false;
                for (int j = 0; j < other.Count; j++)
                {
                    GameEventInfo eventInfo = other[j];
                    if (string.Equals(eventInfo.EventName, activeEvent.EventName))
                    {
                        found = true;
                        activeEvent.SetInfo(eventInfo, m_PlayerInfo);
                        // Re-adding is harmless because AddChangesListener removes the delegate
                        // first.
                        activeEvent.AddChangesListener(OnChildChanged);
                        break;
                    }
                }

                if (!found)
                {
                    ActiveEvents[i].Clear();
                    ActiveEvents[i].RemoveChangesListener(OnChildChanged);
                    ActiveEvents.RemoveAt(i);
                    isChanged = true;
                }
            }

            return isChanged;
        }

        /// <summary>
        /// Returns true if any child was added, removed or reported a change. Example: a child X
        /// that is running but whose info is no longer going on is unsubscribed and dropped. An
        /// info Y that is going on but has no child gets a new one.
        /// </summary>
        public override bool Check(GameEventInfo info)
        {
            if (ActiveEvents == null)
            {
                ActiveEvents = new List<PlayerEvent>();
            }    
            if (!IsActive())
            {
                return false;
            }    
            ComplexEventInfo complexInfo = (ComplexEventInfo) info;
            List<GameEventInfo> other = complexInfo.Events;
            bool isChanged = CheckCurrentActive(info);
            for (int i = 0; i < other.Count; i++)
            {
                GameEventInfo eventInfo = other[i];
                bool isActive = eventInfo.IsGoingOn();


                int indexActiveEventList = -1;
                for (int j = 0; j < ActiveEvents.Count; j++)
                {
                    PlayerEvent player = ActiveEvents[j];
                    if (string.Equals(eventInfo.EventName, player.EventName))
                    {
                        indexActiveEventList = j;
                        break;
                    }
                }

                if (indexActiveEventList != -1)
                {
                    if (!isActive)
                    {
                        // Unlike the pruning in CheckCurrentActive, Clear is not called on this
                        // child.
                        ActiveEvents[indexActiveEventList].RemoveChangesListener(OnChildChanged);
                        ActiveEvents.RemoveAt(indexActiveEventList);
                        isChanged = true;
                        continue;
                    }
                    isChanged |= ActiveEvents[indexActiveEventList].Check(eventInfo);
                    continue;
                }

                if (!isActive)
                {
                    continue;
                }

                // The listener passed here is attached before the child's first Check; the next
                // line adds it again without creating a duplicate.
                PlayerEvent playerEvent = PlayerEvents.CreateEvent(eventInfo, m_PlayerInfo, OnChildChanged);
                playerEvent.AddChangesListener(OnChildChanged);
                ActiveEvents.Add(playerEvent);
                isChanged = true;
            }

            return isChanged;
        }

        protected virtual void OnChildChanged(PlayerEvent ev)
        {
            if (!IsActive())
            {
                return;
            }    
            // Dereferences m_PlayerInfo, so SetInfo must have run first.
            m_PlayerInfo.GetEventManager().PlayerGameEventsChanged(m_PlayerInfo);
        }

        public override bool NeedToSaveMeta()
        {
            return true;
        }
    }
}
