/*
 * Keeps a bundle of child events plus a counter that rises once per change of calendar day. Each
 * Check drops children no longer listed and advances the counter. For a daily bundle it then
 * rebuilds every child from the stored info whenever anything changed. A non-daily bundle only
 * checks that there are enough entries for the days counted.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.Events
{
    public class BundleEvent : ComplexEvent
    {
        public BundleEvent()
        {
            ComplexEventType = ComplexEventType.BundleEvent;
        }

        /// <summary>
        /// Counts day changes seen, not days elapsed: a stored day of 10 and a current day of 13
        /// raise it by one, not three.
        /// </summary>
        [JsonProperty("day")]
        [DefaultValue(0)]
        private int m_Day;

        /// <summary>
        /// Last day value read from IxvotraTime. It starts at 0, so the first Check with a positive
        /// day counts as a change.
        /// </summary>
        [JsonProperty("currentDay")]
        [DefaultValue(0)]
        private int m_CurrentDay;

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
            int currentDay = IxvotraTime.GetCurrentDay();
            if (m_CurrentDay < currentDay)
            {
                m_CurrentDay = currentDay;
                m_Day++;
                isChanged = true;
            }

            // The rebuild reads events from the Info bound by SetInfo, not from the info argument.
            ComplexEventInfo cmplInfo = (ComplexEventInfo) Info;
            if (cmplInfo.IsDaily)
            {
                if (isChanged)
                {
                    Debug.LogWarning("BundleEvent: day changed");
                    ActiveEvents.Clear();
                    List<GameEventInfo> events = cmplInfo.Events;
                    for (int i = 0; i < events.Count; i++)
                    {
                        // Children are created with no listener, so their changes do not reach
                        // OnChildChanged.
                        PlayerEvent newEvent = PlayerEvents.CreateEvent(events[i], m_PlayerInfo, null);
                        ActiveEvents.Add(newEvent);
                    }
                }
            }
            else
            {
                // Example: with three entries and m_Day 4 this logs the error and returns false.
                if (other.Count < m_Day)
                {
                    Debug.LogError("Not enough events: " + other.Count + "[day: " + m_Day + ", currentDay: " + m_CurrentDay + "]");
                    return false;
                }
            }

            return isChanged;
        }
    }
}
