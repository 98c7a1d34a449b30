/*
 * Tracks event points earned through child quest events and pays tiered rewards from them. When a
 * PointsRewardedQuestEvent child is claimed, OnChildChanged adds the EventPoint amounts of that
 * quest's reward to TodayPoints and TotalPoints under optional daily and overall caps, then
 * announces the new daily total. Check zeroes TodayPoints on a new day; for daily infos it also
 * resets existing children and creates missing running ones. ClaimReward pays a reward once
 * TotalPoints reaches its threshold and records the claim in Progress.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using static BasicParams;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;

namespace Game.Events
{
    public class ScoresEvent : ComplexEvent
    {
        public ScoresEvent()
        {
            ComplexEventType = ComplexEventType.ScoresEvent;
        }

        /// <summary>
        /// One flag per reward of the info, set to true once that reward is claimed; saved with the
        /// event.
        /// </summary>
        [JsonProperty("progress")]
        public bool[] Progress { get; private set; }

        /// <summary>
        /// Points for the current day; Check zeroes them when the day changes.
        /// </summary>
        [JsonProperty("todayPoints")]
        [DefaultValue(0)]
        public int TodayPoints { get; private set; }
        
        /// <summary>
        /// Accumulates only the points that fitted under the daily cap.
        /// </summary>
        [JsonProperty("totalPoints")]
        [DefaultValue(0)]
        public int TotalPoints { get; private set; }

        [JsonProperty("currentDay")]
        [DefaultValue(0)]
        private int m_CurrentDay;

        /// <summary>
        /// Progress is sized from the rewards only when it was not loaded, so saved claims are
        /// kept.
        /// </summary>
        public override void SetInfo(GameEventInfo info, PlayerInfo playerInfo)
        {
            base.SetInfo(info, playerInfo);
            var scoresInfo = (ScoresEventInfo) info;
            var rewards = scoresInfo.Rewards;
            if (Progress == null)
            {
                Progress = new bool[rewards.Count];
            }
        }

        /// <summary>
        /// The checks run in order: index range, already claimed, then enough TotalPoints; only
        /// after all three are resources and items given and the flag set. Example: with rewards
        /// needing 100 and 300 points and TotalPoints at 150, index 0 pays and index 1 returns
        /// NotEnoughPoints.
        /// </summary>
        public IxvotraErrors ClaimReward(int index)
        {
            if (index < 0 || index >= Progress.Length)
            {
                return IxvotraErrors.InvalidArgument;
            }

            if (Progress[index])
            {
                return IxvotraErrors.AlreadyClaimed;
            }
            ScoresEventInfo ev = (ScoresEventInfo) Info;
            ScoresEventInfo.Reward reward = ev.Rewards[index];
            if (TotalPoints < reward.NeededPoints)
            {
                return IxvotraErrors.NotEnoughPoints;
            }
            
            m_PlayerInfo.GiveResources(reward.Resources);
            m_PlayerInfo.GiveItems(reward.Items);
            Progress[index] = true;
            m_PlayerInfo.GetEventManager().ScoreEventRewardWasClaimed(m_PlayerInfo, this, index);
            return IxvotraErrors.NoError;
        }
    
        /// <summary>
        /// Unlike ComplexEvent.Check, this keeps children whose info stopped going on until
        /// CheckCurrentActive finds their name gone. Non-daily infos get only that pruning and the
        /// day reset.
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
            bool isNewDay = false;
            int currentDay = IxvotraTime.GetCurrentDay();
            if (m_CurrentDay < currentDay)
            {
                m_CurrentDay = currentDay;
                isChanged = true;
                isNewDay = true;

                TodayPoints = 0;
            }

            if (complexInfo.IsDaily)
            {
                for (int i = 0; i < other.Count; i++)
                {
                    PlayerEvent activeEvent = null;
                    for (int j = 0; j < ActiveEvents.Count; j++)
                    {
                        PlayerEvent player = ActiveEvents[j];
                        if (string.Equals(other[i].EventName, player.EventName))
                        {
                            activeEvent = player;
                            break;
                        }
                    }

                    if (activeEvent != null)
                    {
                        if (isNewDay)
                        {
                            // On a new day, each existing child's quest is restarted.
                            activeEvent.Reset();
                        }
                    }
                    else
                    {
                        if (other[i].IsGoingOn())
                        {
                            // New children get OnChildChanged as their listener and are reset at
                            // once so that their quest is set up.
                            PlayerEvent newEvent = PlayerEvents.CreateEvent(other[i], m_PlayerInfo, OnChildChanged);
                            newEvent.Reset();
                            ActiveEvents.Add(newEvent);
                            isChanged = true;
                        }
                    }
                }
            }

            return isChanged;
        }

        protected override void OnChildChanged(PlayerEvent ev)
        {
            base.OnChildChanged(ev);
            if (!IsActive())
            {
                return;
            }    
            UnityEngine.Debug.LogWarningFormat("OnChildChanged: TodayPoints[{0}], TotalPoints[{1}], {2}", TodayPoints
                                             , TotalPoints
                                             , ev.Info.EventName);
            ScoresEventInfo info = (ScoresEventInfo) Info;
            if (ev is PointsRewardedQuestEvent pointsEvent)
            {
                var quest = pointsEvent.Quest;
                if (quest == null)
                {
                    UnityEngine.Debug.LogError("No quest: " + pointsEvent.QuestId);
                    return;
                }

                // Once TotalPoints reaches MaxPoints no more points are added, but the daily total
                // is still announced.
                if (!info.HasMaxLimit() || TotalPoints < info.MaxPoints)
                {
                    Price price = quest.m_Reward;
                    if (price != null && price.m_Resourses.Count > 0)
                    {
                        for (int i = 0; i < price.m_Resourses.Count; i++)
                        {
                            if (price.m_Resourses[i].m_Type == PlayerInfo.ResourceType.EventPoint)
                            {
                                int min = price.m_Resourses[i].m_Amount;
                                int prevDaily = TodayPoints;
                                
                                if (!info.HasDailyLimit() || TodayPoints < info.DailyPointsMax)
                                {
                                    // Example: with DailyPointsMax 50, TodayPoints 45 and a reward
                                    // of 10, TodayPoints becomes 50.
                                    TodayPoints = info.HasDailyLimit() ? UnityEngine.Mathf.Min(TodayPoints + min, info.DailyPointsMax) : TodayPoints + min;
                                }
                                // Only the daily gain is added, so in that example TotalPoints
                                // rises by 5, then is capped at MaxPoints if a maximum is set.
                                TotalPoints = info.HasMaxLimit() ? UnityEngine.Mathf.Min(TotalPoints + (TodayPoints - prevDaily), info.MaxPoints) : TotalPoints + (TodayPoints - prevDaily);
                            }
                        }
                    }
                }
                // Announced for every claimed child whose quest was found, even when no points
                // were added.
                m_PlayerInfo.GetEventManager().EventDailyPointsChanged(this, TodayPoints);
            }
        }
    }
}
