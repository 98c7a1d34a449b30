/*
 * Runs a daily bonus that keeps a single child active, chosen by how many day changes have been
 * seen. Each new day raises m_Day, which selects the m_Day-th entry of the info's Events, and a
 * child with a different name is replaced. Each child change is counted in Claimed and reported to
 * the event manager as a claimed daily reward.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Game.Events
{
    public class DailyBonusEvent : ComplexEvent
    {
        public DailyBonusEvent()
        {
            ComplexEventType = ComplexEventType.DailyBonus;
        }

        /// <summary>
        /// Counts child change notifications received while events are active.
        /// </summary>
        [JsonProperty("claimed")]
        [DefaultValue(0)]
        public int Claimed { get; private set; }

        /// <summary>
        /// One-based position in the info's events; rises by one per change of calendar day.
        /// </summary>
        [JsonProperty("day")]
        [DefaultValue(0)] 
        private int m_Day;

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

            // Example: with 7 entries and m_Day 8 this logs and returns false without touching the
            // children.
            if (other.Count < m_Day)
            {
                UnityEngine.Debug.LogError("Not enough events: " + other.Count + " => Claimed[" + Claimed + "]; [day: " + m_Day + ", currentDay: " + m_CurrentDay + "]");
                return false;
            }

            // m_Day 3 selects the third entry, at index 2.
            GameEventInfo eventInfo = other[m_Day - 1];

            int indexActiveEventList = -1;
            for (int i = 0; i < ActiveEvents.Count; i++)
            {
                PlayerEvent player = ActiveEvents[i];
                if (string.Equals(eventInfo.EventName, player.EventName))
                {
                    indexActiveEventList = i;
                    break;
                }
            }

            if (indexActiveEventList != -1)
            {
                isChanged |= ActiveEvents[indexActiveEventList].Check(eventInfo);
            }
            else
            {
                // The new day's entry replaces the previous child entirely.
                ActiveEvents.Clear();
                PlayerEvent playerEvent = PlayerEvents.CreateEvent(eventInfo, m_PlayerInfo, OnChildChanged);
                playerEvent.AddChangesListener(OnChildChanged);
                ActiveEvents.Add(playerEvent);
                isChanged = true;
            }

            return isChanged;
        }

        protected override void OnChildChanged(PlayerEvent ev)
        {
            // The base call notifies the event manager first. The counter increment and claim
            // report follow only while events are active.
            base.OnChildChanged(ev);
            if (!IsActive())
            {
                return;
            }    
            Claimed++;
            m_PlayerInfo.GetEventManager().PlayerDailyEventRewardClaimed(m_PlayerInfo, ev);
        }
    }
}
