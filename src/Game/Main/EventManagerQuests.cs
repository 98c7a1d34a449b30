/*
 * Holds quest, task and points notifications as UnityAction delegate fields, and extends the rune
 * event hub so one instance carries both sets. Each event follows one pattern: an Add method
 * combines a callback into the field, a Remove method takes it out, and a raise method invokes
 * every current callback synchronously in subscription order. Raising with no subscribers does
 * nothing, since every field starts null and is invoked through a null-conditional call.
 */
using Game.Events;
using static QuestsManager;
using UnityEngine.Events;

namespace Game.Main
{
    // ReSharper disable once InconsistentNaming
    public class EventManagerQuests : EventManagerRunes
    {
        /// <summary>
        /// Starts null, and returns to null once the last listener is removed, which the raise
        /// method tolerates.
        /// </summary>
        private UnityAction<QuestBase, PlayerInfo> m_QuestActivated = null;

        public void QuestActivated(QuestBase quest, PlayerInfo info)
        {
            // Callbacks run in the order they were added; an exception thrown by one stops the
            // ones after it and propagates to the caller.
            m_QuestActivated?.Invoke(quest, info);
        }

        public void AddQuestActivatedListener(UnityAction<QuestBase, PlayerInfo> cb)
        {
            // Adding the same callback twice makes it run twice per raise.
            m_QuestActivated += cb;
        }

        public void RemoveQuestActivatedListener(UnityAction<QuestBase, PlayerInfo> cb)
        {
            // Removes one occurrence of cb, the most recently added; removing a callback that was
            // never added leaves the field unchanged.
            m_QuestActivated -= cb;
        }

        private UnityAction<QuestBase, PlayerInfo> m_QuestCompleted = null;

        public void QuestCompleted(QuestBase quest, PlayerInfo info)
        {
            m_QuestCompleted?.Invoke(quest, info);
        }

        public void AddQuestCompletedListener(UnityAction<QuestBase, PlayerInfo> cb)
        {
            m_QuestCompleted += cb;
        }

        public void RemoveQuestCompletedListener(UnityAction<QuestBase, PlayerInfo> cb)
        {
            m_QuestCompleted -= cb;
        }

        /// <summary>
        /// Its raise, add and remove methods sit below the unlock event.
        /// </summary>
        private UnityAction<QuestBase, PlayerInfo> m_QuestClaimed = null;

        private UnityAction<QuestBase, PlayerInfo> m_QuestResetted = null;

        public void QuestResetted(QuestBase quest, PlayerInfo info)
        {
            m_QuestResetted?.Invoke(quest, info);
        }

        public void AddQuestResettedListener(UnityAction<QuestBase, PlayerInfo> cb)
        {
            m_QuestResetted += cb;
        }

        public void RemoveQuestResettedListener(UnityAction<QuestBase, PlayerInfo> cb)
        {
            m_QuestResetted -= cb;
        }

        private UnityAction<QuestBase, PlayerInfo> m_QuestWasUnlocked = null;
        
        public void QuestUnlock(QuestBase quest, PlayerInfo info)
        {
            m_QuestWasUnlocked?.Invoke(quest, info);
        }

        public void AddQuestUnlockListener(UnityAction<QuestBase, PlayerInfo> cb)
        {
            m_QuestWasUnlocked += cb;
        }

        public void RemoveQuestUnlockListener(UnityAction<QuestBase, PlayerInfo> cb)
        {
            m_QuestWasUnlocked -= cb;
        }

        public void QuestClaimed(QuestBase quest, PlayerInfo info)
        {
            m_QuestClaimed?.Invoke(quest, info);
        }

        public void AddQuestClaimedListener(UnityAction<QuestBase, PlayerInfo> cb)
        {
            m_QuestClaimed += cb;
        }

        public void RemoveQuestClaimedListener(UnityAction<QuestBase, PlayerInfo> cb)
        {
            m_QuestClaimed -= cb;
        }

        private UnityAction<TaskBase, PlayerInfo> m_TaskProgress = null;

        /// <summary>
        /// Passes a task rather than a quest, so task listeners subscribe separately from quest
        /// listeners.
        /// </summary>
        public void TaskProgressUpdated(TaskBase task, PlayerInfo info)
        {
            m_TaskProgress?.Invoke(task, info);
        }

        public void AddTaskProgressListener(UnityAction<TaskBase, PlayerInfo> cb)
        {
            m_TaskProgress += cb;
        }

        public void RemoveTaskProgressListener(UnityAction<TaskBase, PlayerInfo> cb)
        {
            m_TaskProgress -= cb;
        }

        private UnityAction<ScoresEvent, int> m_EventDailyPointsChanged = null;

        /// <summary>
        /// The int is passed through as given; whether it is a total or a delta is decided by the
        /// caller.
        /// </summary>
        public void EventDailyPointsChanged(ScoresEvent ev, int points)
        {
            m_EventDailyPointsChanged?.Invoke(ev, points);
        }

        public void AddEventDailyPointsChangeListener(UnityAction<ScoresEvent, int> cb)
        {
            m_EventDailyPointsChanged += cb;
        }

        public void RemoveEventDailyPointsChangeListener(UnityAction<ScoresEvent, int> cb)
        {
            m_EventDailyPointsChanged -= cb;
        }

        private UnityAction<PointsDependedQuestEvent, int> m_QuestEventPointsChanged = null;

        public void QuestEventPointsChanged(PointsDependedQuestEvent ev, int points)
        {
            m_QuestEventPointsChanged?.Invoke(ev, points);
        }

        public void AddQuestEventPointsChangeListener(UnityAction<PointsDependedQuestEvent, int> cb)
        {
            m_QuestEventPointsChanged += cb;
        }

        public void RemoveQuestEventPointsChangeListener(UnityAction<PointsDependedQuestEvent, int> cb)
        {
            m_QuestEventPointsChanged -= cb;
        }
    }
}
