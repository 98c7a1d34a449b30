/*
 * Keeps one registry of quest definitions for each quest list type, and the task objects inside
 * each quest. Each task listens to game events through an EventManager and reports up to its
 * parent quest. PrepareQuests merges a new set of definitions, keyed by list type name and quest
 * id, into the static holders: quests missing from the new set for that list are unsubscribed and
 * dropped, quests already held are updated in place, and new ones are initialized with the event
 * manager. TasksConverter turns each entry of a quest's "tasks" JSON array into a concrete task
 * subclass, chosen by its "taskType" string. At run time ContinueTask calls PrepareTask, which
 * calls Subscribe and then CheckTaskCompletion; a finished task calls back into its quest, which
 * raises QuestCompleted once every task reports complete.
 */
using System.Collections.Generic;
using Game.Events;
using Game.Main;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.ComponentModel;
using Game.Network.HeroMasters;
using Game.Utils;
using Game.Utils.Json;
using UnityEngine.Events;
using Game.Utils.Json.Converters;
using ItemsRewardConverter = Game.Utils.Json.Converters.ItemsRewardConverter;

/// <summary>
/// Every member shown is static or a nested type, so the quest registry lives in static state
/// shared by the whole process.
/// </summary>
public class QuestsManager
{
    /// <summary>
    /// The names must match the dictionary keys that PrepareQuests parses. Count is not a real
    /// list; it only sizes m_QuestsHolder so that each list type value works as an array index.
    /// </summary>
    public enum QuestListType
    {
        Quests,
        DailyQuests,
        Achievements,
        StoryQuests,
        EventsQuests,
        Count
    }
    /// <summary>
    /// The names must match the "taskType" strings that TasksConverter parses. EnterDungeon and
    /// EnterStory both build a TaskEnterDungeon, and Count has no case in the converter, so it
    /// reaches the default branch.
    /// </summary>
    public enum TaskType
    {        
        KillMonsters,
        SummonMonsters,
        PowerUpMonsters,
        AwakeMonsters,
        EvolveMonsters,
        ResourcesSpend,
        ResourcesEarn,
        CompleteDungeon,
        CompleteStory,
        CompleteAllOtherQuests,
        LevelUp,
        Social,
        EventPoints,
        EnterStory,
        EnterDungeon,
        UpgradeRune,
        LevelUpHero,
        EquipRunes,
        EquipRunes246,
        GetRune,
        CompleteStory1Hero,
        CompleteStory1Hero3lvl1,
        CompleteStoryWithBooster,
        CompleteTutorial,
        EnterArena,
        WinInArena,
        Count
    }

    /// <summary>
    /// One holder per QuestListType index, created on the first PrepareQuests call. GetQuest,
    /// GetAllQuests and TryToGiveNewQuests index this array directly, so they need PrepareQuests to
    /// have run at least once.
    /// </summary>
    private static QuestsHolder[] m_QuestsHolder;

    /// <summary>
    /// Merges the incoming definitions into the held ones, one list type at a time. Example: held
    /// ids {1,2,3} and incoming ids {2,3,4}. Quest 1 is unsubscribed and removed, quests 2 and 3
    /// keep their objects and take the new fields through Update, and quest 4 is initialized and
    /// added. List types that do not appear in quests are left unchanged.
    /// </summary>
    public static void PrepareQuests(EventManager ev, Dictionary<string, Dictionary<int, QuestBase>> quests)
    {
        // The holders are created once and reused by later calls, so a second PrepareQuests call
        // merges into what is already there.
        if (m_QuestsHolder == null)
        {
            m_QuestsHolder = new QuestsHolder[(int)QuestListType.Count];
            for (int i = 0; i < m_QuestsHolder.Length; i++)
            {
                m_QuestsHolder[i] = new QuestsHolder();
            }
        }
        
        foreach (var questList in quests)
        {
            // Only list types named in the incoming dictionary are visited.
            QuestListType listType = EnumHelper.ParseEnum<QuestListType>(questList.Key);
            int listId = (int)listType;
            var myQuests = m_QuestsHolder[listId].m_AllQuests;
            List<int> idsToUnsubscribe = new List<int>();
            
            // Ids to drop are collected first and removed in a second loop, because removing
            // entries from a Dictionary while enumerating it throws an InvalidOperationException.
            foreach (var myQuest in myQuests)
            {
                bool has = false;
                foreach (var q in questList.Value)
                {
                    if (q.Key == myQuest.Key)
                    {
                        has = true;
                        break;
                    }
                }
                if (!has)
                {
                    idsToUnsubscribe.Add(myQuest.Key);
                }
            }

            // Unsubscribe runs before Remove so the quest and all its tasks detach their listeners
            // from the event manager before the object is forgotten.
            for (int i = 0; i < idsToUnsubscribe.Count; i++)
            {
                myQuests[idsToUnsubscribe[i]].Unsubscribe();
                myQuests.Remove(idsToUnsubscribe[i]);
            }

            // A held quest keeps its own object, so its task progress and listeners survive and
            // only the definition fields are refreshed. A new quest adopts the incoming object
            // itself.
            foreach (var q in questList.Value)
            {
                if (myQuests.ContainsKey(q.Key))
                {
                    myQuests[q.Key].Update(q.Value);
                }
                else
                {
                    // Init runs before the quest is stored, so the event manager and the tasks'
                    // parent links are set before anything can look the quest up.
                    q.Value.Init(ev);
                    myQuests.Add(q.Key, q.Value);
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the list has no quest with that id.
    /// </summary>
    public static QuestBase GetQuest(QuestListType type, int questId)
    {
        QuestBase quest = null;
        
        if (m_QuestsHolder[(int)type].m_AllQuests.TryGetValue(questId, out quest))
        {
            return quest;
        }

        return null;
    }

    /// <summary>
    /// Returns the live dictionary the registry itself uses, so a caller that adds or removes
    /// entries changes the registry.
    /// </summary>
    public static Dictionary<int, QuestBase> GetAllQuests(QuestListType type)
    {
        return m_QuestsHolder[(int)type].m_AllQuests;
    }

    /// <summary>
    /// Offers every quest of myQ's list type to the player, whatever its state.
    /// PlayerQuests.TryToGiveNewQuest decides whether each one is actually given.
    /// </summary>
    public static void TryToGiveNewQuests(PlayerQuests.AllQuests myQ, PlayerQuests pq)
    {
        QuestsHolder holder = m_QuestsHolder[(int)myQ.m_Type];

        foreach (var quest in holder.m_AllQuests)
        {
            pq.TryToGiveNewQuest(quest.Value, pq.m_PlayerInfo);
        }
    }

    private class QuestsHolder
    {
        public Dictionary<int, QuestBase> m_AllQuests = new Dictionary<int, QuestBase>();
    }
    
    /// <summary>
    /// Base of every task. By default a task is never completed and never claimed. m_Subscribed
    /// records whether listeners are attached. Each subclass override of Subscribe and Unsubscribe
    /// calls the base first and touches its own listeners only when the base returns true, so a
    /// listener is never added twice or removed when it was never added.
    /// </summary>
    [System.Serializable]
    public abstract class TaskBase
    {    
        /// <summary>
        /// TasksConverter reads this value from the raw JSON to choose which subclass to build.
        /// </summary>
        [JsonProperty("taskType")]
        [JsonConverter(typeof (StringEnumConverter))]
        public TaskType m_TaskType;

        /// <summary>
        /// Set by Init and not serialized. TaskWasCompleted and the fallback descriptions
        /// dereference it, so Init must run before either one.
        /// </summary>
        [JsonIgnore]
        public QuestBase m_ParentQuest;

        /// <summary>
        /// QuestBase.Update matches tasks between the old and new definition by this id, not by
        /// their position in the list.
        /// </summary>
        [JsonProperty("id")]
        public int m_TaskId;
        
        protected bool m_Subscribed;
        /// <summary>
        /// Set by PrepareTask and cleared by CompleteTask. TaskProgress.CheckTaskCompletion
        /// dereferences it, and some IsTaskCompleted overrides treat null as "no extra condition".
        /// </summary>
        protected EventManager m_EventManager;

        protected TaskBase()
        {
            
        }

        public virtual bool IsTaskCompleted()
        {
            return false;
        }

        public virtual bool IsTaskClaimed()
        {
            return false;
        }

        public bool IsTaskActive()
        {
            return m_Subscribed;
        }

        /// <summary>
        /// The base ignores progress. TaskProgress stores it before calling this, so the completion
        /// check that follows sees the restored value.
        /// </summary>
        public virtual void ContinueTask(int progress, EventManager ev)
        {
            PrepareTask(ev);
        }

        /// <summary>
        /// Refuses when listeners are already attached or the task is claimed. A true result tells
        /// the override that it should now attach its own listeners.
        /// </summary>
        public virtual bool Subscribe(EventManager ev)
        {
            if (m_Subscribed || IsTaskClaimed())
            {
                return false;
            }

            m_Subscribed = true;
            return true;
        }

        /// <summary>
        /// Returns false when nothing is attached, so overrides never remove listeners twice.
        /// </summary>
        public virtual bool Unsubscribe(EventManager ev)
        {
            if (!m_Subscribed)
            {
                return false;
            }

            m_Subscribed = false;
            return true;
        }

        /// <summary>
        /// No-op in the base. Subclasses copy their definition fields from task, which must be the
        /// same concrete type because the overrides cast it.
        /// </summary>
        public virtual void Update(TaskBase task)
        {
            
        }

        public void Init(QuestBase q)
        {
            m_ParentQuest = q;
        }

        public virtual void ClaimTask()
        {
            
        }

        public virtual void SetProgress(int count)
        {
            
        }

        public virtual int GetProgress()
        {
            return 0;
        }

        public virtual float GetFloatProgress()
        {
            return 0f;
        }

        /// <summary>
        /// The manager is stored before Subscribe and the completion check because both use it. The
        /// result of Subscribe is ignored, so the check also runs for a task that is already
        /// subscribed or claimed.
        /// </summary>
        public virtual void PrepareTask(EventManager ev)
        {
            m_EventManager = ev;
            Subscribe(m_EventManager);
            CheckTaskCompletion();
        }

        protected virtual void CheckTaskCompletion()
        {
            
        }

        /// <summary>
        /// After notifying, the manager is set to null, so a second CompleteTask on the same task
        /// logs an error instead of reporting completion again.
        /// </summary>
        protected void CompleteTask()
        {
            if (m_EventManager != null)
            {
                TaskWasCompleted(m_EventManager);
                m_EventManager = null;
            }
            else
            {
                Debug.LogError("m_EventManager is NULL in task");
            }
        }

        /// <summary>
        /// The parent quest is told first, so its IsQuestCompleted check sees this task as done.
        /// Unsubscribing afterwards stops any further event callbacks for the task.
        /// </summary>
        public virtual void TaskWasCompleted(EventManager ev)
        {
            m_ParentQuest.TaskWasCompleted(this);
            Unsubscribe(ev);
        }

        /// <summary>
        /// Only a task that is completed or claimed is restarted, through ContinueTask with
        /// progress 0, which subscribes it again and checks it. The return value says whether a
        /// restart happened.
        /// </summary>
        public virtual bool ResetTask(EventManager ev)
        {
            if (IsTaskCompleted() || IsTaskClaimed())
            {
                ContinueTask(0, ev);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Restarts from zero whatever the task's state.
        /// </summary>
        public virtual bool ForseResetTask(EventManager ev)
        {
            ContinueTask(0, ev);
            return true;
        }
        /// <summary>
        /// Placeholder text, tagged with the quest id, for subclasses that do not override the
        /// description.
        /// </summary>
        public virtual string GetLocalizedTaskDescription()
        {
            return "THIS TASK IS REALLY BAD! " + m_ParentQuest.m_QuestId;
        }

        public virtual string GetTaskAddition()
        {
            return "THIS TASK IS REALLY BAD! " + m_ParentQuest.m_QuestId;
        }
    }
    
    /// <summary>
    /// Handles the "tasks" property of QuestBase, mapping each JSON entry to a TaskBase subclass.
    /// </summary>
    public class TasksConverter : JsonConverter
    {
        /// <summary>
        /// Each task is turned into a JObject on its own, and the resulting array is then written
        /// with the passed serializer.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var tasks = value as List<TaskBase>;
            
            JArray array = new JArray();
            for(int i = 0; i < tasks.Count; i++)
            {
                array.Add(JObject.FromObject(tasks[i]));
            }

            serializer.Serialize(writer, array);
        }

        /// <summary>
        /// The array is first read as plain JObjects, so each entry's taskType can be inspected
        /// before a concrete type is chosen. Each ToObject call then applies that subclass's
        /// JsonProperty and JsonConverter attributes.
        /// </summary>
        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            var tasksJson = serializer.Deserialize<List<JObject>>(reader);
            List<TaskBase> tasks = new List<TaskBase>();
            
            for (int i = 0; i < tasksJson.Count; i++)
            {
                var task = tasksJson[i];
                // The raw "taskType" string is parsed to TaskType, which selects the case below.
                var taskTypeStr = task.Get<string>("taskType");
                var taskType = EnumHelper.ParseEnum<TaskType>(taskTypeStr);
                switch (taskType)
                {
                    case TaskType.KillMonsters:
                        tasks.Add(task.ToObject<TaskKillMonsters>());
                        break;
                    case TaskType.SummonMonsters:
                        tasks.Add(task.ToObject<TaskSummonMonsters>());
                        break;
                    case TaskType.EvolveMonsters:
                        tasks.Add(task.ToObject<TaskEvolveMonsters>());
                        break;
                    case TaskType.AwakeMonsters:
                        tasks.Add(task.ToObject<TaskAwakeMonsters>());
                        break;
                    case TaskType.PowerUpMonsters:
                        tasks.Add(task.ToObject<TaskPowerUpMonsters>());
                        break;
                    case TaskType.CompleteDungeon:
                        tasks.Add(task.ToObject<TaskCompleteDungeon>());
                        break;
                    case TaskType.CompleteStory:
                        tasks.Add(task.ToObject<TaskCompleteStory>());
                        break;
                    case TaskType.ResourcesEarn:
                        tasks.Add(task.ToObject<TaskResourceEarn>());
                        break;
                    case TaskType.ResourcesSpend:
                        tasks.Add(task.ToObject<TaskResourceSpend>());
                        break;
                    case TaskType.CompleteAllOtherQuests:
                        tasks.Add(task.ToObject<TaskCompleteAll>());
                        break;
                    case TaskType.LevelUp:
                        tasks.Add(task.ToObject<TaskLevelUp>());
                        break;
                    case TaskType.Social:
                        tasks.Add(task.ToObject<TaskSocialNetwork>());
                        break;
                    case TaskType.EventPoints:
                        tasks.Add(task.ToObject<TaskPoints>());
                        break;
                    case TaskType.LevelUpHero:
                        tasks.Add(task.ToObject<TaskLeveUpHero>());
                        break;
                    case TaskType.EquipRunes:
                        tasks.Add(task.ToObject<EquipRunes>());
                        break;
                    case TaskType.EquipRunes246:
                        tasks.Add(task.ToObject<EquipRunes246>());
                        break;
                    case TaskType.GetRune:
                        tasks.Add(task.ToObject<TaskGetRunes>());
                        break;
                    case TaskType.CompleteStory1Hero:
                        tasks.Add(task.ToObject<TaskCompleteStory1Hero>());
                        break;
                    case TaskType.CompleteStory1Hero3lvl1:
                        tasks.Add(task.ToObject<TaskCompleteStory1Hero3lvl1>());
                        break;
                    case TaskType.CompleteStoryWithBooster:
                        tasks.Add(task.ToObject<TaskCompleteStoryWithBooster>());
                        break;
                    case TaskType.CompleteTutorial:
                        tasks.Add(task.ToObject<TaskCompleteTutorial>());
                        break;
                    case TaskType.EnterArena:
                        tasks.Add(task.ToObject<TaskEnterArena>());
                        break;
                    case TaskType.WinInArena:
                        tasks.Add(task.ToObject<TaskWinInArena>());
                        break;
                    // m_Type carries no JsonProperty, so it is never read from JSON. It is set
                    // here from the task type, and it is the only difference between EnterDungeon
                    // and EnterStory tasks.
                    case TaskType.EnterDungeon:
                        var t1 = task.ToObject<TaskEnterDungeon>();
                        t1.m_Type = DungeonsManager.DungeonType.Dungeon;
                        tasks.Add(t1);
                        break;
                    case TaskType.EnterStory:
                        var t2 = task.ToObject<TaskEnterDungeon>();
                        t2.m_Type = DungeonsManager.DungeonType.Story;
                        tasks.Add(t2);
                        break;
                    case TaskType.UpgradeRune:
                        tasks.Add(task.ToObject<TaskUpgradeRune>());
                        break;
                    // Any parsed type without a case above, such as Count, logs an error before
                    // the TaskBase conversion.
                    default:
                        Debug.LogError("NO TASK TYPE " + taskType);
                        tasks.Add(task.ToObject<TaskBase>());
                        break;
                }
                
            }

            return tasks;
        }

        /// <summary>
        /// Matches List&lt;TaskBase&gt; and any type assignable to it.
        /// </summary>
        public override bool CanConvert(System.Type objectType)
        {
            return typeof(List<TaskBase>).IsAssignableFrom(objectType);
        }
    
    }
    

    /// <summary>
    /// Counter task: m_Progress counts toward m_Count, and -1 marks a claimed task. Example:
    /// m_Count 5 and m_Progress 3 give a float progress of 0.6 and the suffix " (3/5)". At 5 or
    /// more the task completes.
    /// </summary>
    [System.Serializable]
    public class TaskProgress : TaskBase
    {
        /// <summary>
        /// Holds the count so far, 0 after a launch or reset, and -1 once claimed; IsTaskClaimed
        /// reads the sign.
        /// </summary>
        public int m_Progress;
        
        [JsonProperty("count")]
        public int m_Count = 1;

        public TaskProgress()
        {

        }

        /// <summary>
        /// Example: restoring progress 5 with m_Count 5 makes the check inside PrepareTask complete
        /// the task at once.
        /// </summary>
        public override void ContinueTask(int progress, EventManager ev)
        {
            m_Progress = progress;
            base.ContinueTask(progress, ev);
        }

        public override int GetProgress()
        {
            return m_Progress;
        }

        /// <summary>
        /// Float division. A claimed task returns a negative value, e.g. -1/4 = -0.25 when m_Count
        /// is 4.
        /// </summary>
        public override float GetFloatProgress()
        {
            return m_Progress/(float) m_Count;
        }

        /// <summary>
        /// Only m_Count is refreshed from the new definition; progress is kept. The cast throws
        /// InvalidCastException if task is not a TaskProgress.
        /// </summary>
        public override void Update(TaskBase task)
        {
            m_Count = ((TaskProgress) task).m_Count;
        }

        /// <summary>
        /// Writes the value as given; this class runs no completion check here, unlike
        /// TaskOneAction.
        /// </summary>
        public override void SetProgress(int count)
        {
            m_Progress = count;
        }

        /// <summary>
        /// -1 makes IsTaskClaimed true, and from then on Subscribe refuses to attach listeners.
        /// </summary>
        public override void ClaimTask()
        {
            base.ClaimTask();
            m_Progress = -1;
        }

        /// <summary>
        /// Every check raises TaskProgressUpdated, even when nothing has completed. It relies on
        /// m_EventManager having been set by PrepareTask.
        /// </summary>
        protected override void CheckTaskCompletion()
        {
            base.CheckTaskCompletion();

            m_EventManager.TaskProgressUpdated(this, m_EventManager.m_PlayerInfo);

            if (IsTaskCompleted())
            {
                CompleteTask();
            }
        }

        /// <summary>
        /// A claimed task (progress -1) counts as completed only when m_Count is negative.
        /// </summary>
        public override bool IsTaskCompleted()
        {
            return m_Count <= GetProgress();
        }

        public override bool IsTaskClaimed()
        {
            return m_Progress < 0;
        }

        /// <summary>
        /// A task that is neither completed nor claimed stays subscribed and only has its count set
        /// back to zero. Example: 2/5 becomes 0/5, and the method returns false.
        /// </summary>
        public override bool ResetTask(EventManager ev)
        {
            if (base.ResetTask(ev))
            {
                return true;
            }
            m_Progress = 0;
            return false;
        }

        public override string GetLocalizedTaskDescription()
        {
            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType), m_Count);
        }

        public override string GetTaskAddition()
        {
            return string.Format(" ({0}/{1})", m_Progress, m_Count);
        }
    }

    /// <summary>
    /// Base for tasks that finish on one event or condition. Any unclaimed state counts as
    /// completed, and subclasses add their own condition. Its completion check skips the
    /// TaskProgressUpdated report that TaskProgress sends.
    /// </summary>
    [System.Serializable]
    public class TaskOneAction : TaskProgress
    {
        public TaskOneAction()
        {

        }

        /// <summary>
        /// Loading any non-negative value re-checks completion at once; a claimed value of -1 does
        /// not.
        /// </summary>
        public override void SetProgress(int count)
        {
            base.SetProgress(count);
            if (!IsTaskClaimed())
            {
                CheckTaskCompletion();
            }
        }

        /// <summary>
        /// Completion ignores the count: any progress of 0 or more counts.
        /// </summary>
        public override bool IsTaskCompleted()
        {
            return !IsTaskClaimed();
        }

        protected override void CheckTaskCompletion()
        {
            if (IsTaskCompleted())
            {
                CompleteTask();
            }
        }
    }
  
    /// <summary>
    /// Completes once the player level reaches m_Level.
    /// </summary>
    [System.Serializable]
    class TaskLevelUp : TaskOneAction
    {
      /// <summary>
      /// Read from the JSON "count" property.
      /// </summary>
      [JsonProperty("count")]
        public int m_Level = 1;

        public TaskLevelUp()
        {

        }

        /// <summary>
        /// The text shows m_Level + 1; e.g. m_Level 5 displays 6.
        /// </summary>
        public override string GetLocalizedTaskDescription()
        {
            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType), m_Level + 1);
        }

        /// <summary>
        /// The event arguments are unused; the handler re-evaluates IsTaskCompleted against the
        /// player's current level.
        /// </summary>
        void PlayerLeveledUp(PlayerInfo pInfo, int deltaLevel, int time)
        {
            CheckTaskCompletion();
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddPlayerLevelUpListener(PlayerLeveledUp);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveLevelUpListener(PlayerLeveledUp);
                return true;
            }
            return false;
        }

        /// <summary>
        /// When m_EventManager is null, before PrepareTask or after CompleteTask, the level test is
        /// skipped and only the claimed state decides.
        /// </summary>
        public override bool IsTaskCompleted()
        {
            return base.IsTaskCompleted() && (m_EventManager == null || m_EventManager.m_PlayerInfo.m_PlayerLevel >= m_Level);
        }
    }

    /// <summary>
    /// Completes once the player has the configured social network connected.
    /// </summary>
    [System.Serializable]
    class TaskSocialNetwork : TaskOneAction
    {
        /// <summary>
        /// Populate fills in email when the JSON omits "social".
        /// </summary>
        [JsonProperty("social", DefaultValueHandling = DefaultValueHandling.Populate)]
        [JsonConverter(typeof(StringEnumConverter))]
        [DefaultValue(BasicParams.SocialNetwork.email)]
        public BasicParams.SocialNetwork m_Network;
        
        public TaskSocialNetwork()
        {

        }

        /// <summary>
        /// For none, a fixed name is shown instead of the enum name.
        /// </summary>
        public override string GetLocalizedTaskDescription()
        {
            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType), m_Network == BasicParams.SocialNetwork.none ? "TeldeTor" : m_Network.ToString());
        }

        /// <summary>
        /// Two overloads match the two event signatures registered below; both just re-check
        /// completion.
        /// </summary>
        public void OnSocialNetworkConnected(PlayerInfo playerInfo, BindNetworkServiceResponse response)
        {
            CheckTaskCompletion();
        }

        public void OnSocialNetworkConnected(PlayerInfo playerInfo)
        {
            CheckTaskCompletion();
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddSocialNetworkConnectedListener(OnSocialNetworkConnected);
                ev.AddTeldeTorConnectedListener(OnSocialNetworkConnected);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveSocialNetworkConnectedListener(OnSocialNetworkConnected);
                ev.RemoveTeldeTorConnectedListener(OnSocialNetworkConnected);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Outside PrepareTask, when m_EventManager is null, the connection test is skipped.
        /// </summary>
        public override bool IsTaskCompleted()
        {
            return base.IsTaskCompleted() && (m_EventManager == null || m_EventManager.m_PlayerInfo.IsSocialNetworkConnected(m_Network));
        }
    }
  
    /// <summary>
    /// Completes once the player no longer needs the tutorial.
    /// </summary>
    class TaskCompleteTutorial : TaskOneAction
    {
        public TaskCompleteTutorial()
        {

        }

        public override string GetLocalizedTaskDescription()
        {
            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType));
        }

        public void OnTutorialCompleted(PlayerInfo playerInfo)
        {
            CheckTaskCompletion();
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddPlayerCompletedTutorialListener(OnTutorialCompleted);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemovePlayerCompletedTutorialListener(OnTutorialCompleted);
                return true;
            }
            return false;
        }

        public override bool IsTaskCompleted()
        {
            // Done when DoINeedTutorial returns false, or when there is no event manager.
            return base.IsTaskCompleted() && (m_EventManager == null || !m_EventManager.m_PlayerInfo.DoINeedTutorial());
        }
    }
  
    /// <summary>
    /// Counts kills of monsters that BattleManager does not report as the player's own, filtered by
    /// element and by idle mode.
    /// </summary>
    class TaskKillMonsters : TaskProgress
    {
        
        /// <summary>
        /// None accepts any element.
        /// </summary>
        [JsonProperty("elementType", DefaultValueHandling = DefaultValueHandling.Populate)]
        [JsonConverter(typeof(StringEnumConverter))]
        [DefaultValue(ElementType.None)]
        public ElementType m_ElementType = ElementType.None;
        
        /// <summary>
        /// Private field read through its JsonProperty. A kill counts only when the game's idle
        /// mode equals this flag, so kills in both modes never count toward the same task.
        /// </summary>
        [JsonProperty("idle")]
        bool m_Idle = false;

        public TaskKillMonsters()
        {

        }

        /// <summary>
        /// All three filters must pass; each kill adds 1 and re-checks.
        /// </summary>
        void MonsterWasKilled(MonsterOnTheField monsterOnTheField)
        {
            if (!BattleManager.IsMonsterMine(monsterOnTheField))
            {
                if (m_ElementType == ElementType.None || monsterOnTheField.m_MyMonster.GetElementType() == m_ElementType)
                {
                    if (monsterOnTheField.GetGameManager().IsIdleMode() == m_Idle)
                    {
                        m_Progress++;
                        CheckTaskCompletion();
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the count through the base, then the element and idle filters.
        /// </summary>
        public override void Update(TaskBase task)
        {
            base.Update(task);
            m_ElementType = ((TaskKillMonsters)task).m_ElementType;
            m_Idle = ((TaskKillMonsters)task).m_Idle;
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddMonsterWasKilledListener(MonsterWasKilled);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveMonsterWasKilledListener(MonsterWasKilled);
                return true;
            }
            return false;
        }

        public override string GetLocalizedTaskDescription()
        {
            // The idle flag picks the localization key variant "1" or "0".
            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType, m_Idle ? "1" : "0"), m_Count);
        }
    }
    
    /// <summary>
    /// Mirrors a points total sent for this task's own quest.
    /// </summary>
    class TaskPoints : TaskProgress
    {
        public TaskPoints()
        {

        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddQuestEventPointsChangeListener(OnQuestEventScoreChangeListener);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Events for other quest ids are ignored. Progress is set to the reported total rather
        /// than increased; e.g. 40 points toward m_Count 100 gives 40/100.
        /// </summary>
        void OnQuestEventScoreChangeListener(PointsDependedQuestEvent ev, int points)
        {
            if (ev.QuestId != m_ParentQuest.m_QuestId)
            {
                return;
            }


            Debug.LogWarningFormat("OnQuestEventScoreChangeListener: {0}", points);
            m_Progress = points;
            CheckTaskCompletion();
        }

        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveQuestEventPointsChangeListener(OnQuestEventScoreChangeListener);
                return true;
            }
            return false;
        }

        public override string GetLocalizedTaskDescription()
        {
            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType), m_Count);
        }
    }

    
    /// <summary>
    /// Counts summoned monsters that match the grade and name filters.
    /// </summary>
    class TaskSummonMonsters : TaskProgress
    {
        /// <summary>
        /// 0 accepts any grade, otherwise the grade must be equal.
        /// </summary>
        [JsonProperty("grade")]
        public int m_Grade = 0;
        
        /// <summary>
        /// Null or empty accepts any name, otherwise it must equal GetName exactly, ordinal and
        /// case-sensitive.
        /// </summary>
        [JsonProperty("name")]
        public string m_MonsterName;
        
        public TaskSummonMonsters()
        {

        }

        /// <summary>
        /// Every matching monster in a batch adds 1, but the check runs once per batch. Example: 3
        /// summoned, 2 matching the grade, gives +2 and one check.
        /// </summary>
        void MonsterWasSummoned(List<MyMonster> myMonsters, BasicParams.SummonClass.Summon summon)
        {
            bool hasAdded = false;
            for (int i = 0; i < myMonsters.Count; i++)
            {
                if (m_Grade == 0 || myMonsters[i].m_Grade == m_Grade)
                {
                    if (string.IsNullOrEmpty(m_MonsterName) || string.Equals(m_MonsterName, myMonsters[i].GetName()))
                    {
                        m_Progress++;
                        hasAdded = true;
                    }
                }
            }

            if (hasAdded)
            {
                CheckTaskCompletion();
            }
        }

        /// <summary>
        /// A name that resolves to a monster takes precedence, then a non-zero grade, then the
        /// plain text. A name that does not resolve falls through to the grade text.
        /// </summary>
        public override string GetLocalizedTaskDescription()
        {
            if (!string.IsNullOrEmpty(m_MonsterName))
            {
                Monster m = MonstersManager.GetMonsterByName(m_MonsterName);
                if (m != null)
                {
                    return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType, "_name"),
                        m_Count, LocalizeHelper.GetLocalizedMonsterName(m));
                }
            }
            if (m_Grade != 0)
            {               
                return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType, "_grade"), m_Count, m_Grade);
            }
            return base.GetLocalizedTaskDescription();
        }

        public override void Update(TaskBase task)
        {
            base.Update(task);
            m_Grade = ((TaskSummonMonsters) task).m_Grade;
            m_MonsterName = ((TaskSummonMonsters) task).m_MonsterName;
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddNewScrollMonsterWasSummonedListener(MonsterWasSummoned);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveNewScrollMonsterWasSummonedListener(MonsterWasSummoned);
                return true;
            }
            return false;
        }
    }
  
    /// <summary>
    /// Every power-up event adds 1, whichever monster it concerns.
    /// </summary>
    class TaskPowerUpMonsters : TaskProgress
    {
        public TaskPowerUpMonsters()
        {

        }
        void MonsterWasPoweredUp(MyMonster myMonster)
        {
            m_Progress++;
            CheckTaskCompletion();
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddMonsterPowerUpListener(MonsterWasPoweredUp);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveMonsterPowerUpListener(MonsterWasPoweredUp);
                return true;
            }
            return false;
        }
    }
   
    /// <summary>
    /// Counts awakenings of monsters of the given grade, or of any grade when m_Grade is 0.
    /// </summary>
    class TaskAwakeMonsters : TaskProgress
    {
        [JsonProperty("grade")]
        public int m_Grade = 0;

        public TaskAwakeMonsters()
        {

        }

        void MonsterWasAwakened(MyMonster myMonster)
        {
            if (m_Grade == 0 || myMonster.m_Grade == m_Grade)
            {
                m_Progress++;
                CheckTaskCompletion();
            }
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddMonsterAwakeListener(MonsterWasAwakened);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveMonsterAwakeListener(MonsterWasAwakened);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The "Grade" key variant is used only when a grade is set.
        /// </summary>
        public override string GetLocalizedTaskDescription()
        {
            if (m_Grade == 0)
            {
                return base.GetLocalizedTaskDescription();
            }

            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType, "Grade"), m_Count, m_Grade);
        }
    }
    
    /// <summary>
    /// Counts level-change events, not distinct monsters: a monster of a matching grade at or above
    /// m_Level adds 1 each time its level changes.
    /// </summary>
    class TaskLeveUpHero : TaskProgress
    {
        [JsonProperty("grade")]
        public int m_Grade = 0;
        
        [JsonProperty("level")]
        public int m_Level = 0;

        public TaskLeveUpHero()
        {

        }

        void MyMonsterLevelChanged(MyMonster monster, int deltaLevel)
        {
            if (m_Grade == 0 || monster.m_Grade == m_Grade)
            {
                if (monster.m_Level >= m_Level)
                {
                    m_Progress ++;
                    CheckTaskCompletion();
                }
            }
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddMyMonsterLevelChangedListener(MyMonsterLevelChanged);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveMyMonsterLevelChangedListener(MyMonsterLevelChanged);
                return true;
            }
            return false;
        }

        public override string GetLocalizedTaskDescription()
        {
            // The text takes grade and level only, not m_Count.
            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType), m_Grade, m_Level);
        }
    }
    
    /// <summary>
    /// Progress is the largest number of matching runes seen on a single monster, so it can only
    /// rise.
    /// </summary>
    class EquipRunes : TaskProgress
    {
        [JsonProperty("runeType", DefaultValueHandling = DefaultValueHandling.Populate)]
        [JsonConverter(typeof(StringEnumConverter))]
        [DefaultValue(RuneType.None)]
        public RuneType m_RuneType = RuneType.None;

        [JsonProperty("grade")]
        public int m_Grade = 0;
        
        [JsonProperty("level")]
        public int m_Level = 0;
        
        public EquipRunes()
        {

        }

        /// <summary>
        /// Recounts all runes on the affected monster. A rune counts when its grade and level reach
        /// the minimums and its type matches, or when m_RuneType is None.
        /// </summary>
        protected virtual void OnRunePutOn(PlayerInfo info, MyMonster monster, Rune myRune)
        {
            int myCount = 0;
            // Slots 1 to 6 inclusive are checked.
            for (int i = 1; i <= 6; i++)
            {
                Rune rune = monster.GetRune(i);
                if (rune != null)
                {
                    if (rune.Grade >= m_Grade && rune.Level >= m_Level)
                    {
                        if (m_RuneType == RuneType.None || m_RuneType == rune.RuneType)
                        {
                            ++myCount;
                        }
                    }
                }
            }
            
            // Example: progress 2 and a monster now holding 4 matching runes sets progress to 4. A
            // monster with 1 changes nothing.
            if (myCount > m_Progress)
            {
                m_Progress = myCount;
                CheckTaskCompletion();
            }
        }

        /// <summary>
        /// Upgrading a rune that sits on a monster triggers the same recount; a loose rune, with
        /// monster null, is ignored.
        /// </summary>
        void OnRuneWasUpgraded(PlayerInfo playerInfo, MyMonster monster, Rune rune)
        {
            if (monster != null)
            {
                OnRunePutOn(playerInfo, monster, rune);
            }
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddRunePutOnListener(OnRunePutOn);
                ev.AddRuneWasUpgradedListener(OnRuneWasUpgraded);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveRunePutOnListener(OnRunePutOn);
                ev.RemoveRuneWasUpgradedListener(OnRuneWasUpgraded);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Level 0 picks keys "3" (any type), the plain key (grade 0), or "2". Otherwise it picks
        /// "_pp3", "_pp" or "_pp2" with the same type and grade rules.
        /// </summary>
        public override string GetLocalizedTaskDescription()
        {
            if (m_Level == 0)
            {
                if (m_RuneType == RuneType.None)
                {
                    return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType, "3"), m_Count, m_Grade);
                }

                if (m_Grade == 0)
                {
                    return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType), m_Count,
                        LocalizeHelper.GetRuneNameLocalization(m_RuneType));
                }

                return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType, "2"), m_Count,
                    LocalizeHelper.GetRuneNameLocalization(m_RuneType), m_Grade);
            }
            if (m_RuneType == RuneType.None)
            {
                return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType, "_pp3"), m_Count, m_Grade, m_Level);
            }
            if (m_Grade == 0)
            {
                return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType, "_pp"), m_Count,
                    LocalizeHelper.GetRuneNameLocalization(m_RuneType), m_Level);
            }
            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType, "_pp2"), m_Count,
                LocalizeHelper.GetRuneNameLocalization(m_RuneType), m_Level, m_Grade);
        }
    }
   
    /// <summary>
    /// Same counting rules, but only slots 2, 4 and 6.
    /// </summary>
    class EquipRunes246 : EquipRunes
    {
        public EquipRunes246()
        {

        }

        protected override void OnRunePutOn(PlayerInfo info, MyMonster monster, Rune myRune)
        {
            int myCount = 0;
            for (int i = 1; i <= 3; i++)
            {
                // i from 1 to 3 times 2 gives slots 2, 4 and 6.
                int index = i * 2;
                Rune rune = monster.GetRune(index);
                if (rune != null)
                {
                    if (rune.Grade >= m_Grade && rune.Level >= m_Level)
                    {
                        if (m_RuneType == RuneType.None || m_RuneType == rune.RuneType)
                        {
                            ++myCount;
                        }
                    }
                }
            }
            
            if (myCount > m_Progress)
            {
                m_Progress = myCount;
                CheckTaskCompletion();
            }
        }

        /// <summary>
        /// The text takes only m_Level.
        /// </summary>
        public override string GetLocalizedTaskDescription()
        {
            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType), m_Level);
        }
    }

    /// <summary>
    /// Counts runes added to the inventory whose grade is at least m_Grade and whose type matches,
    /// or any type when m_RuneType is None.
    /// </summary>
    class TaskGetRunes : TaskProgress
    {
        [JsonProperty("runeType", DefaultValueHandling = DefaultValueHandling.Populate)]
        [JsonConverter(typeof(StringEnumConverter))]
        [DefaultValue(RuneType.None)]
        public RuneType m_RuneType = RuneType.None;

        [JsonProperty("grade")]
        public int m_Grade = 0;

        public TaskGetRunes()
        {

        }

        void OnRuneWasAdded(PlayerInfo playerInfo, Rune rune)
        {
            if (rune.Grade >= m_Grade)
            {
                if (m_RuneType == RuneType.None || m_RuneType == rune.RuneType)
                {
                    m_Progress++;
                    CheckTaskCompletion();
                }
            }
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddRuneWasAddedListener(OnRuneWasAdded);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveRuneWasAddedListener(OnRuneWasAdded);
                return true;
            }
            return false;
        }


        public override string GetLocalizedTaskDescription()
        {
            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType), m_Count, m_Grade, LocalizeHelper.GetRuneNameLocalization(m_RuneType));
        }
    }

    /// <summary>
    /// Counts evolutions of monsters of exactly m_Grade, or of any grade when it is 0.
    /// </summary>
    class TaskEvolveMonsters : TaskProgress
    {
        [JsonProperty("grade")]
        public int m_Grade = 0;

        public TaskEvolveMonsters()
        {

        }

        void MonsterWasEvolved(MyMonster myMonster)
        {
            if (m_Grade == 0 || myMonster.m_Grade == m_Grade)
            {
                m_Progress++;
                CheckTaskCompletion();
            }
        }

        public override void Update(TaskBase task)
        {
            base.Update(task);
            m_Grade = ((TaskEvolveMonsters) task).m_Grade;
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddMonsterEvolvedListener(MonsterWasEvolved);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveMonsterEvolvedListener(MonsterWasEvolved);
                return true;
            }
            return false;
        }

        public override string GetLocalizedTaskDescription()
        {
            if (m_Grade == 0)
            {
                return base.GetLocalizedTaskDescription();
            }

            // The grade variant passes only the grade, not m_Count.
            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType, "Grade"), m_Grade);
        }
    }
    
    
    /// <summary>
    /// Completes when every other quest of the same list type is completed or claimed.
    /// </summary>
    class TaskCompleteAll : TaskProgress
    {
        public TaskCompleteAll()
        {

        }

        void QuestCompleted(QuestBase quest, PlayerInfo info)
        {
            // Fires for other quests of the parent's list type only. It is registered for both
            // completion and reset events, so a reset also re-checks.
            if (quest.m_QuestType == m_ParentQuest.m_QuestType && quest != m_ParentQuest)
            {
                CheckTaskCompletion();
            }
        }

        protected override void CheckTaskCompletion()
        {
            // Both values are recomputed on every check unless the task is claimed, so a claimed
            // -1 is not overwritten. Example: 6 quests in the list give m_Count 5; 5 completed or
            // claimed give progress 5, so the task completes.
            if (m_Progress >= 0)
            {
                var quests = m_EventManager.m_PlayerInfo.m_PlayerQuests;
                m_Count = quests.GetTotalAmountOfQuests(m_ParentQuest.m_QuestType) - 1;
                m_Progress = quests.GetTotalAmountOfCompletedOrClaimedQuests(m_ParentQuest.m_QuestType);
            }
            base.CheckTaskCompletion();
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddQuestCompletedListener(QuestCompleted);
                ev.AddQuestResettedListener(QuestCompleted);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveQuestCompletedListener(QuestCompleted);
                ev.RemoveQuestResettedListener(QuestCompleted);
                return true;
            }
            return false;
        }
    }
    
    /// <summary>
    /// Every arena entry adds 1.
    /// </summary>
    class TaskEnterArena : TaskProgress
    {
        public TaskEnterArena()
        {

        }

        void OnArenaEnter(PlayerInfo info)
        {
            m_Progress++;
            CheckTaskCompletion();
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddArenaEnterListener(OnArenaEnter);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveArenaEnterListener(OnArenaEnter);
                return true;
            }
            return false;
        }
    }

    class TaskWinInArena : TaskProgress
    {
        public TaskWinInArena()
        {

        }

        /// <summary>
        /// Counts only when teamWon is 0.
        /// </summary>
        void OnArenaOver(int teamWon, PlayerInfo info, bool gaveUp, int duration, int currXSpeed)
        {
            if (teamWon == 0)
            {
                m_Progress++;
                CheckTaskCompletion();
            }
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddArenaOverListener(OnArenaOver);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveArenaOverListener(OnArenaOver);
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Counts entries into dungeons whose type equals m_Type, which TasksConverter sets.
    /// </summary>
    class TaskEnterDungeon : TaskProgress
    {
        public DungeonsManager.DungeonType m_Type;
        public TaskEnterDungeon()
        {

        }

        void OnDungeonEnter(DungeonsManager.DungeonLevel level, PlayerInfo info)
        {
            if (level.m_DungeonDifficulty.m_Dungeon.m_DungeonType == m_Type)
            {
                m_Progress++;
                CheckTaskCompletion();
            }
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddDungeonEnterListener(OnDungeonEnter);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveDungeonEnterListener(OnDungeonEnter);
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Counts boss-fight wins in the dungeon named m_Name at or beyond the required level and
    /// difficulty.
    /// </summary>
    class TaskCompleteDungeon : TaskProgress
    {
        [JsonProperty("dungeonName")]
        public string m_Name;
        [JsonProperty("difficulty")]
        [JsonConverter(typeof(StringEnumConverter))]
        public DungeonsManager.Difficulty m_Difficulty = DungeonsManager.Difficulty.easy;
        
        /// <summary>
        /// 0 accepts any level of the dungeon.
        /// </summary>
        [JsonProperty("level")]
        public int m_Level = 0;

        public TaskCompleteDungeon()
        {

        }

        /// <summary>
        /// Only wins by the player's own team in BossFight mode, in the dungeon named m_Name, are
        /// considered; level must be non-null.
        /// </summary>
        protected virtual void OnMatchOver(int victoryTeam,
            int myteam,
            GameManager.GameMode mode,
            DungeonsManager.DungeonLevel level,
            PlayerInfo info,
            DungeonsManager.DungeonLevel.LevelDrop drop,
            int gesturesDrawn,
            int duration,
            bool gaveUp,
            int currXSpeed)
        {
            if (victoryTeam == myteam &&
                mode == GameManager.GameMode.BossFight &&
                level != null &&
                string.Equals(level.m_DungeonDifficulty.m_Dungeon.m_DungeonName, m_Name))
            {
                // A lower difficulty is rejected unless the requirement is easy; when it is easy
                // this early return never applies.
                if (level.m_DungeonDifficulty.m_Difficulty < m_Difficulty && m_Difficulty != DungeonsManager.Difficulty.easy)
                {
                    return;
                }
                
                // Example: requirement level 3 on hard. Hard level 2 is not counted, hard level 3
                // is, and level 1 on a difficulty above hard is also counted.
                if (level.m_LevelOrder >= m_Level || m_Level == 0 || level.m_DungeonDifficulty.m_Difficulty > m_Difficulty)
                {
                    m_Progress++;
                    CheckTaskCompletion();
                }
            }
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddMatchOverListener(OnMatchOver);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveMatchOverListener(OnMatchOver);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Refreshes count, name, level and difficulty from the new definition.
        /// </summary>
        public override void Update(TaskBase task)
        {
            base.Update(task);
            m_Name = ((TaskCompleteDungeon) task).m_Name;
            m_Level = ((TaskCompleteDungeon)task).m_Level;
            m_Difficulty = ((TaskCompleteDungeon) task).m_Difficulty;
        }

        public override string GetLocalizedTaskDescription()
        {
            // The localized dungeon name is formatted into the "KeeperOf" text before being used
            // as an argument.
            string dungeonName = string.Format(LocalizeHelper.LocalizeString("KeeperOf"), LocalizeHelper.LocalizeString(m_Name));
            if (m_Level == 0)
            {
                return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType), dungeonName);
            }
            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType, "_level"), dungeonName, m_Level);
        }
    }
    
    
    /// <summary>
    /// Same counting as dungeons; only the description differs.
    /// </summary>
    class TaskCompleteStory : TaskCompleteDungeon
    {
        public TaskCompleteStory()
        {

        }

        public override string GetLocalizedTaskDescription()
        {
            // Shows the story's order with its name on easy, or with the difficulty name
            // otherwise. The dungeon looked up by name is dereferenced directly.
            if (m_Difficulty == DungeonsManager.Difficulty.easy)
            {
                return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType),
                    DungeonsManager.GetDungeonByName(DungeonsManager.DungeonType.Story, m_Name).m_DungeonOrder,
                    LocalizeHelper.LocalizeString(m_Name));
            }

            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType),
                DungeonsManager.GetDungeonByName(DungeonsManager.DungeonType.Story, m_Name).m_DungeonOrder,
                LocalizeHelper.LocalizeString(m_Difficulty.ToString()));
        }
    }
    
    /// <summary>
    /// A win counts only while the player has an active Multiplier event that multiplies
    /// Experience.
    /// </summary>
    class TaskCompleteStoryWithBooster : TaskCompleteStory
    {
        public TaskCompleteStoryWithBooster()
        {

        }

        protected override void OnMatchOver(int victoryTeam, int myteam, GameManager.GameMode mode, DungeonsManager.DungeonLevel level, PlayerInfo info, DungeonsManager.DungeonLevel.LevelDrop drop, int gesturesDrawn, int duration, bool gaveUp, int currXSpeed)
        {
            var hasX2Boost = info.GetPlayerActiveEvents(GameEventType.Multiplier);

            for (int i = 0; i < hasX2Boost.Count; i++)
            {
                if (hasX2Boost[i].Info.GameEventType == GameEventType.Multiplier)
                {
                    var info2 = (MultiplierEventInfo) hasX2Boost[i].Info;
                    if (info2.HasMultiplier(PlayerInfo.ResourceType.Experience))
                    {
                        base.OnMatchOver(victoryTeam, myteam, mode, level, info, drop, gesturesDrawn, duration, gaveUp, currXSpeed);
                        // break forwards the match at most once, even if several such events are
                        // active.
                        break;
                    }
                }
                
            }
        }
    }
    
    /// <summary>
    /// A win counts only when GetAtiveMonstersCount returns exactly 1.
    /// </summary>
    class TaskCompleteStory1Hero : TaskCompleteStory
    {
        public TaskCompleteStory1Hero()
        {

        }

        protected override void OnMatchOver(int victoryTeam, int myteam, GameManager.GameMode mode, DungeonsManager.DungeonLevel level, PlayerInfo info, DungeonsManager.DungeonLevel.LevelDrop drop, int gesturesDrawn, int duration, bool gaveUp, int currXSpeed)
        {
            var count = info.GetAtiveMonstersCount();
            
            if (count == 1)
            {
                base.OnMatchOver(victoryTeam, myteam, mode, level, info, drop, gesturesDrawn, duration, gaveUp, currXSpeed);
            }
        }

        public override string GetLocalizedTaskDescription()
        {
            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType),
                DungeonsManager.GetDungeonByName(DungeonsManager.DungeonType.Story, m_Name).m_DungeonOrder,
                LocalizeHelper.LocalizeString(m_Name));
        }
    }
    
    /// <summary>
    /// A win counts only when at least 3 activated monsters had m_PreviousLevel equal to 1; null
    /// slots are skipped.
    /// </summary>
    class TaskCompleteStory1Hero3lvl1 : TaskCompleteStory
    {
        public TaskCompleteStory1Hero3lvl1()
        {

        }

        protected override void OnMatchOver(int victoryTeam, int myteam, GameManager.GameMode mode, DungeonsManager.DungeonLevel level, PlayerInfo info, DungeonsManager.DungeonLevel.LevelDrop drop, int gesturesDrawn, int duration, bool gaveUp, int currXSpeed)
        {
            var monsters = info.m_ActivatedMonsters;
            int count = 0;
            for (int i = 0; i < monsters.Length; i++)
            {
                if (monsters[i] != null && monsters[i].m_PreviousLevel == 1)
                {
                    count++;
                }
            }

            if (count >= 3)
            {
                base.OnMatchOver(victoryTeam, myteam, mode, level, info, drop, gesturesDrawn, duration, gaveUp, currXSpeed);
            }
        }
    }

    /// <summary>
    /// Every rune upgrade adds 1, whatever the rune or monster.
    /// </summary>
    class TaskUpgradeRune : TaskProgress
    {
        public TaskUpgradeRune()
        {

        }

        void OnRuneWasUpgraded(PlayerInfo playerInfo, MyMonster monster, Rune rune)
        {
            m_Progress++;
            CheckTaskCompletion();
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddRuneWasUpgradedListener(OnRuneWasUpgraded);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveRuneWasUpgradedListener(OnRuneWasUpgraded);
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Sums amounts spent of one resource type.
    /// </summary>
    class TaskResourceSpend : TaskProgress
    {
        [JsonProperty("resourceType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PlayerInfo.ResourceType m_ResourceType;

        public TaskResourceSpend()
        {

        }

        /// <summary>
        /// Only negative deltas count; subtracting adds their size. Example: a delta of -50 adds
        /// 50.
        /// </summary>
        void ResourcesWereChanged(PlayerInfo.ResourceType type, PlayerInfo pInfo, int deltaValue)
        {
            if (m_ResourceType == type && deltaValue < 0)
            {
                m_Progress -= deltaValue;
                CheckTaskCompletion();
            }
        }

        public override void Update(TaskBase task)
        {
            base.Update(task);
            m_ResourceType = ((TaskResourceSpend) task).m_ResourceType;
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddResourcesChangedListener(ResourcesWereChanged);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveResourcesChangedListener(ResourcesWereChanged);
                return true;
            }
            return false;
        }

        public override string GetLocalizedTaskDescription()
        {
            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType), m_Count, LocalizeHelper.LocalizeResources(m_ResourceType));
        }
    }
    /// <summary>
    /// Sums amounts earned of one resource type.
    /// </summary>
    class TaskResourceEarn : TaskProgress
    {
        [JsonProperty("resourceType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PlayerInfo.ResourceType m_ResourceType;

        public TaskResourceEarn()
        {

        }

        /// <summary>
        /// Only positive deltas count. Example: +30 after 70 gives 100.
        /// </summary>
        void ResourcesWereChanged(PlayerInfo.ResourceType type, PlayerInfo pInfo, int deltaValue)
        {
            if (m_ResourceType == type && deltaValue > 0)
            {
                m_Progress += deltaValue;
                CheckTaskCompletion();
            }
        }

        public override void Update(TaskBase task)
        {
            base.Update(task);
            m_ResourceType = ((TaskResourceEarn) task).m_ResourceType;
        }

        public override bool Subscribe(EventManager ev)
        {
            if (base.Subscribe(ev))
            {
                ev.AddResourcesChangedListener(ResourcesWereChanged);
                return true;
            }
            return false;
        }
        public override bool Unsubscribe(EventManager ev)
        {
            if (base.Unsubscribe(ev))
            {
                ev.RemoveResourcesChangedListener(ResourcesWereChanged);
                return true;
            }
            return false;
        }


        public override string GetLocalizedTaskDescription()
        {
            return string.Format(LocalizeHelper.GetLocalizedTask(m_TaskType), m_Count, LocalizeHelper.LocalizeResources(m_ResourceType));
        }
    }


    /// <summary>
    /// Holds a quest's definition read from JSON and its run-time wiring to the event manager and
    /// its tasks.
    /// </summary>
    [System.Serializable]
    public class QuestBase
    {
        [JsonProperty("reward")]
        public BasicParams.Price m_Reward;
        
        [JsonProperty("items")]
        [JsonConverter(typeof(ItemsRewardConverter))]
        public List<BasicParams.Item> m_Items;
        
        [JsonProperty("id")]
        public int m_QuestId;
        
        /// <summary>
        /// 0 means the quest has no prerequisite quest.
        /// </summary>
        [JsonProperty("parentQuestId", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public int m_ParentQuestId;
        
        /// <summary>
        /// 0 means no player level is required.
        /// </summary>
        [JsonProperty("playerLevel", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public int m_PlayerLevel = 0;
        
        [JsonProperty("questListType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public QuestListType m_QuestType;

        /// <summary>
        /// Set by Init. The reset methods read player info from this field, not from their ev
        /// argument, so Init must come first.
        /// </summary>
        [JsonIgnore]
        EventManager m_EventManager;
        
        [JsonProperty("x")]
        public float m_PosX;
        
        [JsonProperty("y")]
        public float m_PosY;
        
        [JsonProperty("iconName")]
        public string m_IconName;

        /// <summary>
        /// Built through TasksConverter, so each element is the concrete task subclass.
        /// </summary>
        [JsonProperty("tasks")]
        [JsonConverter(typeof(TasksConverter))]
        public List<TaskBase> m_Tasks = new List<TaskBase>();

        public QuestBase()
        {

        }

        /// <summary>
        /// Example: prerequisite 12 neither completed nor claimed gives false; a level 10
        /// requirement with a level 8 player gives false. Otherwise true.
        /// </summary>
        public bool CanGiveToPlayer(PlayerQuests playerQuests)
        {
            if (m_ParentQuestId != 0 &&
                !playerQuests.HasQuestCompleted(m_QuestType, m_ParentQuestId) &&
                !playerQuests.HasQuestClaimed(m_QuestType, m_ParentQuestId))
            {
                return false;
            }

            if (m_PlayerLevel != 0 &&
                playerQuests.m_PlayerInfo.m_PlayerLevel < m_PlayerLevel)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Acts only when the quest is claimed, as judged by its first task. Each task decides its
        /// own reset, then QuestResetted is raised, which TaskCompleteAll listens for.
        /// </summary>
        public void TryToResetQuest(EventManager ev)
        {
            if (IsQuestClaimed())
            {
                for (int i = 0; i < m_Tasks.Count; i++)
                {
                    m_Tasks[i].ResetTask(ev);
                }
                ev.QuestResetted(this, m_EventManager.m_PlayerInfo);
            }
        }

        /// <summary>
        /// Restarts every task from zero, whatever its state, then raises QuestResetted.
        /// </summary>
        public void ForseResetQuest(EventManager ev)
        {
            for (int i = 0; i < m_Tasks.Count; i++)
            {
                m_Tasks[i].ForseResetTask(ev);
            }
            ev.QuestResetted(this, m_EventManager.m_PlayerInfo);
        }

        /// <summary>
        /// Starts every task at zero using the manager stored by Init.
        /// </summary>
        public void LaunchQuest()
        {
            for (int i = 0; i < m_Tasks.Count; i++)
            {
                m_Tasks[i].ContinueTask(0, m_EventManager);
            }
        }

        /// <summary>
        /// Progress values pair with tasks by index. With mismatched lengths it logs a warning and
        /// restores only the overlapping part; e.g. 3 values and 2 tasks restore the first 2.
        /// </summary>
        public void ContinueQuest(int[] progress)
        {
            if (progress.Length != m_Tasks.Count)
            {
                Debug.LogWarning("Wrong save? " + progress.Length + " <> " +
                                 m_Tasks.Count + " qid =" + m_QuestId);
            }
            for (int i = 0; i < progress.Length && i < m_Tasks.Count; i++)
            {
                m_Tasks[i].ContinueTask(progress[i], m_EventManager);
            }
        }

        /// <summary>
        /// True only when every task is completed; a quest with no tasks counts as completed.
        /// </summary>
        public bool IsQuestCompleted()
        {
            for (int i = 0; i < m_Tasks.Count; i++)
            {
                if (!m_Tasks[i].IsTaskCompleted())
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Claimed state, active state and float progress are all read from the first task only;
        /// with no tasks they report false, false and 0.
        /// </summary>
        public bool IsQuestClaimed()
        {
            if (m_Tasks.Count > 0)
            {
                return m_Tasks[0].IsTaskClaimed();
            }
            return false;
        }

        public bool IsQuestActive()
        {
            if (m_Tasks.Count > 0)
            {
                return m_Tasks[0].IsTaskActive();
            }
            return false;
        }

        public float GetProgress()
        {
            if (m_Tasks.Count > 0)
            {
                return m_Tasks[0].GetFloatProgress();
            }
            return 0;
        }

        /// <summary>
        /// Each task marks itself claimed; for counter tasks this sets progress to -1.
        /// </summary>
        public void ClaimQuest()
        {
            for (int i = 0; i < m_Tasks.Count; i++)
            {
                m_Tasks[i].ClaimTask();
            }
        }

        /// <summary>
        /// Listeners are added only for the unlock conditions that are set, and Unsubscribe uses
        /// the same tests. Tasks only receive their parent link here; they subscribe later through
        /// ContinueTask, LaunchQuest or Update.
        /// </summary>
        public void Init(EventManager ev)
        {
            m_EventManager = ev;
            if (m_ParentQuestId != 0)
            {
                m_EventManager.AddQuestCompletedListener(QuestCompleted);
            }
            if (m_PlayerLevel != 0)
            {
                m_EventManager.AddPlayerLevelUpListener(PlayerLevelUp);
            }

            for (int i = 0; i < m_Tasks.Count; i++)
            {
                m_Tasks[i].Init(this);
            }
        }

        /// <summary>
        /// Listener changes compare old and new values before the fields are overwritten, so a
        /// condition going from 0 to set adds its listener and one going from set to 0 removes it.
        /// </summary>
        public void Update(QuestBase q)
        {
            if (m_PlayerLevel == 0 && q.m_PlayerLevel != 0)
            {
                m_EventManager.AddPlayerLevelUpListener(PlayerLevelUp);
            }
            if (m_ParentQuestId == 0 && q.m_ParentQuestId != 0)
            {
                m_EventManager.AddQuestCompletedListener(QuestCompleted);
            }
            
            if (m_PlayerLevel != 0 && q.m_PlayerLevel == 0)
            {
                m_EventManager.RemoveLevelUpListener(PlayerLevelUp);
            }
            if (m_ParentQuestId != 0 && q.m_ParentQuestId == 0)
            {
                m_EventManager.RemoveQuestCompletedListener(QuestCompleted);
            }

            // Only level, reward and parent id are copied here; tasks are merged below.
            m_PlayerLevel = q.m_PlayerLevel;
            m_Reward = q.m_Reward;
            m_ParentQuestId = q.m_ParentQuestId;

            // Walks backwards so RemoveAt does not shift tasks that are still to be checked. Tasks
            // whose id is missing from q are dropped.
            for (int c = m_Tasks.Count - 1; c >= 0; c--)
            {
                bool has = false;
                for (int h = q.m_Tasks.Count - 1; h >= 0; h--)
                {
                    if (q.m_Tasks[h].m_TaskId == m_Tasks[c].m_TaskId)
                    {
                        has = true;
                        break;
                    }
                }

                if (!has)
                {
                    m_Tasks.RemoveAt(c);
                }
            }
            
            // Tasks with a known id keep their object and progress and copy definition fields. New
            // ones are linked and prepared at once, which subscribes them and checks completion.
            for (int i = 0; i < q.m_Tasks.Count; i++)
            {
                bool hasTask = false;
                for (int h = m_Tasks.Count - 1; h >= 0; h--)
                {
                    if (q.m_Tasks[i].m_TaskId == m_Tasks[h].m_TaskId)
                    {
                        hasTask = true;
                        m_Tasks[h].Update(q.m_Tasks[i]);
                        break;
                    }
                }
                
                if (!hasTask)
                {
                    q.m_Tasks[i].Init(this);
                    q.m_Tasks[i].PrepareTask(m_EventManager);
                    m_Tasks.Add(q.m_Tasks[i]);
                }
            }
        }

        /// <summary>
        /// Entries beyond the task count are ignored.
        /// </summary>
        public void SetProgress(int[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                if (i < m_Tasks.Count)
                {
                    m_Tasks[i].SetProgress(data[i]);
                }
            }
        }

        /// <summary>
        /// Mirrors Init's conditions, then detaches every task.
        /// </summary>
        public void Unsubscribe()
        {
            if (m_ParentQuestId != 0)
            {
                m_EventManager.RemoveQuestCompletedListener(QuestCompleted);
            }
            if (m_PlayerLevel != 0)
            {
                m_EventManager.RemoveLevelUpListener(PlayerLevelUp);
            }

            for (int i = 0; i < m_Tasks.Count; i++)
            {
                m_Tasks[i].Unsubscribe(m_EventManager);
            }
        }

        /// <summary>
        /// Unlocks only when the new level equals m_PlayerLevel exactly.
        /// </summary>
        void PlayerLevelUp(PlayerInfo playerInfo, int deltaLevel, int time)
        {
            if (playerInfo.m_PlayerLevel == m_PlayerLevel)
            {
                m_EventManager.QuestUnlock(this, m_EventManager.m_PlayerInfo);
            }
        }

        /// <summary>
        /// Matches the parent by quest id alone, regardless of the list type of the completed
        /// quest.
        /// </summary>
        void QuestCompleted(QuestBase quest, PlayerInfo info)
        {
            if (quest.m_QuestId == m_ParentQuestId)
            {
                m_EventManager.QuestUnlock(this, m_EventManager.m_PlayerInfo);
            }
        }

        /// <summary>
        /// Every task completion re-checks all tasks, and QuestCompleted is raised when they are
        /// all complete.
        /// </summary>
        public void TaskWasCompleted(TaskBase task)
        {
            if (IsQuestCompleted())
            {
                m_EventManager.QuestCompleted(this, m_EventManager.m_PlayerInfo);
            }
        }
    }
    
}
