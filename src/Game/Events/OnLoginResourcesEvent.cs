/*
 * Applies the same one-time grant as for items, but with the info's resources. The first active
 * Check gives them, sets the saved Claimed flag and notifies subscribers and the event manager.
 */
using Game.Utils.Json.Converters;
using Newtonsoft.Json;

namespace Game.Events
{
    public class OnLoginResourcesEvent : PlayerEvent
    {
        public OnLoginResourcesEvent() { }
    
        [JsonProperty("claimed")]
        public bool Claimed { get; private set; }
    
        public override bool NeedToSaveMeta()
        {
            return true;
        }
    
        public override bool Check(GameEventInfo info)
        {
            if (!IsActive())
            {
                return false;
            }    
            bool r = Claimed;
            if (!r)
            {
                m_PlayerInfo.GiveResources(((OnLoginResourcesEventInfo) Info).Resources);
                Claimed = true;
                m_Subs?.Invoke(this);
                m_PlayerInfo.GetEventManager().PlayerOnLoginResourcesEventRewardClaimed(m_PlayerInfo, this);
            }

            // True only on the granting call.
            return Claimed != r;
        }
    }
}
