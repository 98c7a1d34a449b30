/*
 * Ties an event quest to the daily points of a scores event. SetInfo or Reset subscribes once to
 * daily point changes, and each change is forwarded with this event to the event manager's
 * QuestEventPointsChanged. Reset restarts the quest with the info's QuestId, or tries to hand it
 * out if it is not active. Clear unsubscribes and removes the quest.
 */
using Game.Utils.Json.Converters;
using Newtonsoft.Json;

namespace Game.Events
{
    public class PointsDependedQuestEvent : PlayerEvent
    {
        public PointsDependedQuestEvent() {}
        
        public override bool NeedToSaveMeta()
        {
            return true;
        }

        /// <summary>
        /// Runtime only, so a loaded instance subscribes again on its first SetInfo or Reset; the
        /// flag prevents double subscription on repeated calls.
        /// </summary>
        [JsonIgnore]
        private bool _subscribed = false;

        public override void SetInfo(GameEventInfo info, PlayerInfo playerInfo)
        {
            base.SetInfo(info, playerInfo);
            if (!_subscribed)
            {
                playerInfo.GetEventManager().AddEventDailyPointsChangeListener(OnEventDailyPointsChanged);
            }
            _subscribed = true;
        }

        /// <summary>
        /// Ignored while events are inactive.
        /// </summary>
        private void OnEventDailyPointsChanged(ScoresEvent ev, int points)
        {
            if (!IsActive())
            {
                return;
            }    
            UnityEngine.Debug.LogWarningFormat("OnEventDailyPointsChanged: {0}", points);
            m_PlayerInfo.GetEventManager().QuestEventPointsChanged(this, points);
        }
        
        /// <summary>
        /// Requires Info to be a PointsDependedQuestEventInfo; otherwise the cast throws.
        /// </summary>
        [JsonIgnore]
        public int QuestId => ((PointsDependedQuestEventInfo) Info).QuestId;

        /// <summary>
        /// Does nothing without a player or an event manager. Otherwise ForseResetQuest is called
        /// on the active quest with QuestId, or the quest is offered through TryToGiveNewQuest.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            if (m_PlayerInfo != null && m_PlayerInfo.GetEventManager() != null)
            {
                if (!_subscribed)
                {
                    m_PlayerInfo.GetEventManager().AddEventDailyPointsChangeListener(OnEventDailyPointsChanged);
                    _subscribed = true;
                }
                var quests = m_PlayerInfo.m_PlayerQuests.GetQuestsByType(QuestsManager.QuestListType.EventsQuests).m_ActiveQuests;
                if (quests.ContainsKey(QuestId))
                {
                    quests[QuestId].ForseResetQuest(m_PlayerInfo.GetEventManager());
                }
                else
                {
                    UnityEngine.Debug.LogWarning("quests: no quest " + QuestId);
                    m_PlayerInfo.m_PlayerQuests.TryToGiveNewQuest(QuestsManager.GetQuest(QuestsManager.QuestListType.EventsQuests, QuestId), m_PlayerInfo);
                    // Checks the same dictionary again to see whether the quest was added, and
                    // logs an error if not.
                    if (!quests.ContainsKey(QuestId))
                    {
                        UnityEngine.Debug.LogError("quests: still no quest " + QuestId);
                    }
                }
            }
        }

        public override void Clear()
        {
            base.Clear();
            // Only an instance that subscribed undoes the subscription and removes its quest;
            // afterwards it can subscribe again.
            if (_subscribed && m_PlayerInfo != null && m_PlayerInfo.GetEventManager() != null)
            {
                m_PlayerInfo.GetEventManager().RemoveEventDailyPointsChangeListener(OnEventDailyPointsChanged);
                m_PlayerInfo.m_PlayerQuests.RemoveQuest(QuestId);
                _subscribed = false;
            }
        }
    }
}
