/*
 * Stores a player's events plus a history of completed event names, and provides the factories
 * that turn a GameEventInfo into the matching PlayerEvent subclass. Each factory binds the new
 * event with SetInfo and runs one Check immediately, so one-time rewards such as login grants can
 * be given during creation. The daily bonus and bundle lookups filter the list by type.
 * GetEventsToSave picks the events whose NeedToSaveMeta is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;

namespace Game.Events
{
    public class PlayerEvents
    {
        public List<PlayerEvent> Events { get; private set; }
        public List<string> EventsHistory { get; private set; }

        /* Json Constructor */
        public PlayerEvents()
        {
            Events = new List<PlayerEvent>();
            EventsHistory = new List<string>();
        }

        /* Main Constructor */
        public PlayerEvents(List<PlayerEvent> events, List<string> eventsHistory)
        {
            // Null lists from loaded data are replaced by empty ones.
            Events = events;
            EventsHistory = eventsHistory;
            if (Events == null)
            {
                Events = new List<PlayerEvent>();
            }

            if (EventsHistory == null)
            {
                EventsHistory = new List<string>();
            }
        }

        public void AddToHistory(string name)
        {
            // A linear scan keeps names unique; adding a name already present does nothing.
            for (int i = 0; i < EventsHistory.Count; i++)
            {
                if (string.Equals(EventsHistory[i], name))
                {
                    return;
                }
            }
            
            EventsHistory.Add(name);
        }

        public bool AlreadyCompleted(string name)
        {
            for (int i = 0; i < EventsHistory.Count; i++)
            {
                if (string.Equals(EventsHistory[i], name))
                {
                    return true;
                }
            }

            return false;
        }

        public DailyBonusEvent GetDailyBonusEvent()
        {
            // Returns null when no daily bonus exists, or when the matching event is not a
            // DailyBonusEvent.
            return Events.FirstOrDefault(ev => ev.GameEventType == GameEventType.Complex && ((ComplexEvent) ev).ComplexEventType == ComplexEventType.DailyBonus) as DailyBonusEvent;
        }

        public List<BundleEvent> GetBundleEvents()
        {
            // Entries that match by type but are not of the BundleEvent class become null items in
            // the result.
            return Events.FindAll(
                ev => ev.GameEventType == GameEventType.Complex &&
                      ((ComplexEvent) ev).ComplexEventType == ComplexEventType.BundleEvent).Select(item => item as BundleEvent).ToList();
        }

        /* Save */

        public List<PlayerEvent> GetEventsToSave()
        {
            return Events.FindAll(ev => ev.NeedToSaveMeta());
        }

        /// <summary>
        /// Timing is set before SetInfo because Local events need a non-null EventTiming there.
        /// This switch has no quest event cases, so those types become plain PlayerEvents, and no
        /// listener is attached before the first Check.
        /// </summary>
        public static PlayerEvent CreateLocalEvent(GameEventInfo info, EventTiming timing, PlayerInfo playerInfo)
        {
            PlayerEvent newEv;
            switch (info.GameEventType)
            {
                case GameEventType.Complex:
                    newEv = CreateComplexEvent(info);
                    break;
                case GameEventType.OnLoginResources:
                    newEv = new OnLoginResourcesEvent();
                    break;
                case GameEventType.OnLoginItems:
                    newEv = new OnLoginItemsEvent();
                    break;
                default:
                    newEv = new PlayerEvent();
                    break;
            }

            newEv.UpdateTiming(timing);
            newEv.SetInfo(info, playerInfo);
            newEv.Check(info);
            return newEv;
        }

        private static PlayerEvent CreateComplexEvent(GameEventInfo info)
        {
            ComplexEventInfo complexInfo = (ComplexEventInfo) info;
            switch (complexInfo.ComplexEventType)
            {
                case ComplexEventType.DailyBonus:
                    return new DailyBonusEvent();

                case ComplexEventType.BundleEvent:
                    return new BundleEvent();
                
                case ComplexEventType.ScoresEvent:
                    return new ScoresEvent();

                default:
                    return new ComplexEvent();
            }
        }
        
        /// <summary>
        /// The optional listener is attached before Check, so changes made during the first Check
        /// reach it.
        /// </summary>
        public static PlayerEvent CreateEvent(GameEventInfo info, PlayerInfo playerInfo , UnityEngine.Events.UnityAction<PlayerEvent> listener = null)
        {
            PlayerEvent newEv;
            switch (info.GameEventType)
            {
                case GameEventType.Complex:
                    newEv = CreateComplex(((ComplexEventInfo) info).ComplexEventType);
                    break;
                case GameEventType.OnLoginResources:
                    newEv = new OnLoginResourcesEvent();
                    break;
                case GameEventType.OnLoginItems:
                    newEv = new OnLoginItemsEvent();
                    break;
                case GameEventType.PointsDependedQuestEvent:
                    newEv = new PointsDependedQuestEvent();
                    break;
                case GameEventType.PointsRewardedQuestEvent:
                    newEv = new PointsRewardedQuestEvent();
                    break;
                default:
                    newEv = new PlayerEvent();
                    break;
            }

            newEv.SetInfo(info, playerInfo);
            if (listener != null)
            {
                newEv.AddChangesListener(listener);    
            }
            
            newEv.Check(info);
            return newEv;
        }

        /// <summary>
        /// Uses the same mapping as CreateComplexEvent, but takes the type value directly instead
        /// of the info.
        /// </summary>
        private static PlayerEvent CreateComplex(ComplexEventType complexType)
        {
            switch (complexType)
            {
                case ComplexEventType.DailyBonus:
                    return new DailyBonusEvent();

                case ComplexEventType.BundleEvent:
                    return new BundleEvent();
                
                case ComplexEventType.ScoresEvent:
                    return new ScoresEvent();

                default:
                    return new ComplexEvent();
            }
        }
    }
}
