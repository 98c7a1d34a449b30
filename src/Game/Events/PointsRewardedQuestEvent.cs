/*
 * Marks itself claimed when the quest with its QuestId completes, notifying subscribers once per
 * claim. A parent ScoresEvent reacts to that by adding the quest's event points. SetInfo
 * subscribes once to quest completions, Reset clears Claimed and restarts or hands out the quest,
 * and Clear unsubscribes and removes the quest. Claimed is saved, so a reloaded event does not
 * fire again for a completion it already counted.
 */
using Game.Utils.Json.Converters;
using Newtonsoft.Json;

namespace Game.Events
{
    public class PointsRewardedQuestEvent : PlayerEvent
    {
        public PointsRewardedQuestEvent() {}

        [JsonProperty("claimed")]
        public bool Claimed { get; private set; }

        public override bool NeedToSaveMeta()
        {
            return true;
        }

        /// <summary>
        /// Runtime only; keeps SetInfo and Reset from adding the completion handler twice.
        /// </summary>
        [JsonIgnore]
        private bool _subscribed = false;
        
        public override void SetInfo(GameEventInfo info, PlayerInfo playerInfo)
        {
            base.SetInfo(info, playerInfo);
            if (!_subscribed)
            {
                playerInfo.GetEventManager().AddQuestCompletedListener(OnQuestCompleted);
            }
            _subscribed = true;
        }
        
        /// <summary>
        /// Completions of other quests, and any completion while events are inactive, are ignored;
        /// an event already claimed stays silent.
        /// </summary>
        private void OnQuestCompleted(QuestsManager.QuestBase quest, PlayerInfo playerInfo)
        {
            if (quest.m_QuestId != QuestId)
            {
                return;
            }    
            if (!IsActive())
            {
                return;
            }    
            if (!Claimed)
            {
                Claimed = true;
                m_Subs?.Invoke(this);
            }
        }
        
        [JsonIgnore]
        public int QuestId => ((PointsRewardedQuestEventInfo) Info).QuestId;

        [JsonIgnore]
        public QuestsManager.QuestBase Quest
        {
            get
            {
                var quests = m_PlayerInfo.m_PlayerQuests.GetQuestsByType(QuestsManager.QuestListType.EventsQuests).m_ActiveQuests;
                if (quests.ContainsKey(QuestId))
                {
                    return quests[QuestId];
                }
                return null;
            }
        }

        /// <summary>
        /// Clearing Claimed lets the next completion fire again. The quest handling then matches
        /// PointsDependedQuestEvent.Reset: subscribe if needed, call ForseResetQuest on the active
        /// quest or try to give it, and log if it is still missing.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            
            Claimed = false;
            
            if (m_PlayerInfo != null && m_PlayerInfo.GetEventManager() != null)
            {
                if (!_subscribed)
                {
                    m_PlayerInfo.GetEventManager().AddQuestCompletedListener(OnQuestCompleted);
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
            // Unsubscribes and removes the quest only if this instance subscribed.
            if (_subscribed && m_PlayerInfo != null && m_PlayerInfo.GetEventManager() != null)
            {
                m_PlayerInfo.GetEventManager().RemoveQuestCompletedListener(OnQuestCompleted);
                m_PlayerInfo.m_PlayerQuests.RemoveQuest(QuestId);
                _subscribed = false;
            }
        }
    }
}
