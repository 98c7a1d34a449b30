/*
 * Base type for per-player events. It persists name, type and timing, while the GameEventInfo and
 * the player reference are bound at runtime by SetInfo. IsActive, NeedToSaveMeta and subclass
 * handlers dereference these, so SetInfo must run first. Subclasses invoke the subscribers added
 * through AddChangesListener when their state changes.
 */
using System.ComponentModel;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine.Events;

namespace Game.Events
{
    public class PlayerEvent
    {
        [JsonProperty("name")]
        private string m_EventName;
        
        [JsonIgnore]
        public GameEventInfo Info { get; private set; }
        
        [JsonProperty("gameEventTiming")]
        [JsonConverter(typeof(PlayerEventTimingConverter))]
        [DefaultValue(null)]
        public EventTiming EventTiming { get; private set; }
        
        [JsonProperty("gameEventType")]
        [JsonConverter(typeof(StringEnumConverter))]
        private GameEventType m_GameEventType;
        
        [JsonIgnore]
        public string EventName
        {
            get => m_EventName;
            set { m_EventName = value; }
        }
        
        [JsonIgnore]
        public GameEventType GameEventType
        {
            get => m_GameEventType;
            set { m_GameEventType = value; }
        }
        

        [JsonIgnore] 
        protected UnityAction<PlayerEvent> m_Subs;
        
        [JsonIgnore]
        protected PlayerInfo m_PlayerInfo;

        /// <summary>
        /// An event counts as active only while the player's events are active.
        /// </summary>
        public bool IsActive()
        {
            return m_PlayerInfo.AreEventsActive();
        }

        internal void UpdateTiming(EventTiming timing)
        {
            EventTiming = timing;
        }

        /// <summary>
        /// Removing first keeps a delegate from being registered twice when this is called
        /// repeatedly.
        /// </summary>
        public void AddChangesListener(UnityAction<PlayerEvent> cb)
        {
            m_Subs -= cb;
            m_Subs += cb;
        }

        public void RemoveChangesListener(UnityAction<PlayerEvent> cb)
        {
            m_Subs -= cb;
        }

        /// <summary>
        /// With Local visibility, EventTiming must already be set, as CreateLocalEvent does; that
        /// timing is then pushed into the shared info. If it is null, the error is logged after the
        /// info, player, name and type have been bound.
        /// </summary>
        public virtual void SetInfo(GameEventInfo info, PlayerInfo playerInfo)
        {
            Info = info;
            m_PlayerInfo = playerInfo;
            m_EventName = info.EventName;
            m_GameEventType = info.GameEventType;
            switch (info.GameEventVisibility)
            {
                case GameEventVisibility.Global:
                    break;
                
                case GameEventVisibility.Local:
                    if (EventTiming == null)
                    {
                        UnityEngine.Debug.LogError("PlayerEvent: setInfo => EventTiming is null");
                        return;
                    }
                    info.UpdateTiming(EventTiming);
                    break;
            }
        }

        public virtual void Clear()
        {}

        public virtual void Reset()
        {}
        
        /// <summary>
        /// By default, only locally timed events are saved.
        /// </summary>
        public virtual bool NeedToSaveMeta()
        {
            return Info.GameEventVisibility == GameEventVisibility.Local;
        }

        /// <summary>
        /// The base event has no state to change, so it reports false.
        /// </summary>
        public virtual bool Check(GameEventInfo info)
        {
            return false;
        }
    }
}
