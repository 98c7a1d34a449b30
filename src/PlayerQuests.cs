/*
 * Tracks a player's active quests in five lists, each mapping a quest id to its quest object, with
 * list i holding the quests of type (QuestListType)i. The constructor registers TryToGiveNewQuest
 * with the player's event manager, so an unlocked quest is added, launched and announced as it
 * arrives. GetSaveData turns every list into quest id to task progress; SetData reverses this
 * through QuestsManager and then asks it to top up the lists. Count, lookup and claim helpers all
 * find a list by casting its type to the array index.
 */
using System.Collections.Generic;
using Game.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class PlayerQuests
{
    //Fields
    public PlayerInfo           m_PlayerInfo;
    /// <summary>
    /// Slot i is built with type (QuestListType)i, so indexing by the cast enum value reaches that
    /// type's list.
    /// </summary>
    private AllQuests[]         m_AllQuests = new AllQuests[5];

    public class AllQuests
    {
        public QuestsManager.QuestListType             m_Type;
        public Dictionary<int, QuestsManager.QuestBase> m_ActiveQuests = new Dictionary<int, QuestsManager.QuestBase>();
    }
    
    public PlayerQuests(PlayerInfo playerInfo)
    {
        m_PlayerInfo = playerInfo;
        
        var eventManager = playerInfo.GetEventManager();
        // From here on, unlock events can call TryToGiveNewQuest on this object.
        eventManager.AddQuestUnlockListener(TryToGiveNewQuest);
        
        for (int i = 0; i < m_AllQuests.Length; i++)
        {
            m_AllQuests[i] = new AllQuests() {m_Type = (QuestsManager.QuestListType)i};
        }
    }

    public AllQuests GetQuestsByType(QuestsManager.QuestListType type)
    {
        return m_AllQuests[(int)type];
    }
    
    /// <summary>
    /// Output shape is type name to quest id string to progress array, one entry per task in task
    /// order. For example, quest 12 with tasks at progress 3 and 0 saves as "12": [3, 0].
    /// </summary>
    public Dictionary<string, Dictionary<string, JArray>> GetSaveData()
    {
        Dictionary<string, Dictionary<string, JArray>> data = new Dictionary<string, Dictionary<string, JArray>>();
        for (int i = 0; i < m_AllQuests.Length; i++)
        {
            string typeKey = ((QuestsManager.QuestListType)i).ToStringCached();
            Dictionary<string, JArray> jObjects = new Dictionary<string, JArray>();

            foreach (var activeQuest in m_AllQuests[i].m_ActiveQuests)
            {
                JArray jObject = new JArray();
                
                for (var i1 = 0; i1 < activeQuest.Value.m_Tasks.Count; i1++)
                {
                    jObject.Add(activeQuest.Value.m_Tasks[i1].GetProgress());
                }

                jObjects.Add(activeQuest.Value.m_QuestId.ToString(), jObject);
            }
            
            data.Add(typeKey, jObjects);
        }
        
        return data;
    }

    public void SetData(Dictionary<string, Dictionary<string, JArray>> quests)
    {
        if(quests != null)
            foreach (var keyValuePair in quests)
            {
                // The saved key string is turned back into the list type, which then picks the
                // array slot.
                var key = keyValuePair.Key.ParseEnum<QuestsManager.QuestListType>();

                var type = m_AllQuests[(int)key].m_ActiveQuests;
                // This copies the entries already in the list, and the loop below adds each loaded
                // quest to it as well. The progress loop at the end then runs over that combined
                // set.
                var toRemove = new Dictionary<int, QuestsManager.QuestBase>(type);
            
                var keys = keyValuePair.Value;
                foreach (var questKeys in keys)
                {
                    var id = int.Parse(questKeys.Key);
                    
                    var quest = QuestsManager.GetQuest(key, id);
                    if (quest != null)
                    {
                        // Dictionary.Add needs the id to be absent from the list beforehand. Ids
                        // that QuestsManager cannot resolve are skipped.
                        type.Add(id, quest);
                        toRemove.Add(id, quest);
                    }
                }

                foreach (var quest in toRemove)
                {
                    // Saved progress is applied only after all quests of the type have been added.
                    // The saved array is read back as int[] and handed to ContinueQuest.
                    quest.Value.ContinueQuest(keys[quest.Key.ToString()].ToObject<int[]>());
                }
            }
        
        for (int i = 0; i < m_AllQuests.Length; i++)
        {
            // EventsQuests is the only list not filled here, whether or not any save data was
            // passed.
            if ((QuestsManager.QuestListType)i != QuestsManager.QuestListType.EventsQuests)
            {
                QuestsManager.TryToGiveNewQuests(m_AllQuests[i], this);
            }
        }
    }

    public int GetTotalAmountOfQuests(QuestsManager.QuestListType type)
    {
        return m_AllQuests[(int) type].m_ActiveQuests.Count;
    }
    
    /// <summary>
    /// A quest that is both completed and claimed is counted once.
    /// </summary>
    public int GetTotalAmountOfCompletedOrClaimedQuests(QuestsManager.QuestListType type)
    {
        int total = 0;
        var quests = m_AllQuests[(int) type].m_ActiveQuests;
        foreach (var quest in quests)
        {
            if (quest.Value.IsQuestCompleted() || quest.Value.IsQuestClaimed())
            {
                total++;
            }
        }

        return total;
    }
    
    public int GetTotalAmountOfCompletedQuests(QuestsManager.QuestListType type)
    {
        int total = 0;
        var quests = m_AllQuests[(int) type].m_ActiveQuests;
        foreach (var quest in quests)
        {
            if (quest.Value.IsQuestCompleted())
            {
                total++;
            }
        }

        return total;
    }
    
    public int GetTotalAmountOfClaimedQuests(QuestsManager.QuestListType type)
    {
        int total = 0;
        var quests = m_AllQuests[(int) type].m_ActiveQuests;
        foreach (var quest in quests)
        {
            if (quest.Value.IsQuestClaimed())
            {
                total++;
            }
        }

        return total;
    }
    
    public void UpdateDailyQuests()
    {
        // Slot 1 is the list this method treats as daily. Each of its quests may reset, and then
        // QuestsManager fills the list again.
        var dailyquests = m_AllQuests[1];

        var allDailyQuests = dailyquests.m_ActiveQuests;
        foreach (var keyValuePair in allDailyQuests)
        {
            keyValuePair.Value.TryToResetQuest(m_PlayerInfo.GetEventManager());
        }

        QuestsManager.TryToGiveNewQuests(dailyquests, this);
    }

    public bool HasQuest(QuestsManager.QuestListType type, int questId)
    {
        return m_AllQuests[(int) type].m_ActiveQuests.ContainsKey(questId);
    }
    
    public bool HasQuestCompleted(QuestsManager.QuestListType type, int questId)
    {
        if (m_AllQuests[(int) type].m_ActiveQuests.TryGetValue(questId, out var quest))
        {
            return quest.IsQuestCompleted();
        }

        return false;
    }
    
    public bool HasQuestClaimed(QuestsManager.QuestListType type, int questId)
    {
        if (m_AllQuests[(int) type].m_ActiveQuests.TryGetValue(questId, out var quest))
        {
            return quest.IsQuestClaimed();
        }

        return false;
    }

    public void TryToGiveNewQuest(QuestsManager.QuestBase quest, PlayerInfo info)
    {
        var allActiveQuests = m_AllQuests[(int) quest.m_QuestType].m_ActiveQuests;
        // A quest is given only if its id is not already active in its own type's list and the
        // quest accepts this player.
        if (allActiveQuests.ContainsKey(quest.m_QuestId) == false && quest.CanGiveToPlayer(this))
        {
            allActiveQuests.Add(quest.m_QuestId, quest);
            // The order is add, then launch, then raise the activation event, so listeners already
            // see the quest in the list.
            quest.LaunchQuest();
            m_PlayerInfo.GetEventManager().QuestActivated(quest, info);
        }
    }

    public void ClaimQuest(QuestsManager.QuestBase quest)
    {
        ClaimQuest(quest.m_QuestType, quest.m_QuestId);
    }

    /// <summary>
    /// The search stops at the first list whose dictionary held the id, so at most one entry is
    /// removed.
    /// </summary>
    public void RemoveQuest(int id)
    {
        Debug.LogWarning("RemoveQuest: " + id);
        for (var j = 0; j < m_AllQuests.Length; j++)
        {
            var dailyQuests = m_AllQuests[j].m_ActiveQuests;
            if (dailyQuests.Remove(id))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Returns the first match in array order, or null when no list has the id.
    /// </summary>
    private QuestsManager.QuestBase GetQuest(int id)
    {
        for (int i = 0; i < m_AllQuests.Length; i++)
        {
            var dailyQuests = m_AllQuests[i].m_ActiveQuests;            
            if (dailyQuests.TryGetValue(id, out var quest))
            {
                return quest;
            }
        }

        return null;
    }
    
    private void ClaimQuest(QuestsManager.QuestListType type, int questId)
    {
        if (m_AllQuests[(int) type].m_ActiveQuests.TryGetValue(questId, out var quest))
        {
            // A quest that is active but not completed is left alone, with no log message. Rewards
            // and items are granted only after the quest itself has been marked as claimed.
            if (quest.IsQuestCompleted())
            {
                quest.ClaimQuest();
                m_PlayerInfo.GiveResources(quest.m_Reward);
                m_PlayerInfo.GiveItems(quest.m_Items);
                m_PlayerInfo.GetEventManager().QuestClaimed(quest, m_PlayerInfo);
            }
        }
        else
        {
            Debug.LogError("No such quest to claim");
        }
    }
}
