/*
 * Grants the info's item list once. The first active Check gives the items, sets Claimed, notifies
 * subscribers and reports the claim to the event manager. Claimed is saved, so a restored instance
 * does not grant again.
 */
using System.Linq;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;

namespace Game.Events
{
    public class OnLoginItemsEvent : PlayerEvent
    {
        public OnLoginItemsEvent() { }
    
        [JsonProperty("claimed")]
        public bool Claimed { get; private set; }
    
        public override bool NeedToSaveMeta()
        {
            return true;
        }
    
        /// <summary>
        /// Returns true only on the call that grants; every later call returns false.
        /// </summary>
        public override bool Check(GameEventInfo info)
        {
            if (!IsActive())
            {
                return false;
            }    
            bool r = Claimed;
            if (!r)
            {
                // Logs each item's type before granting.
                UnityEngine.Debug.LogWarning("OnLoginItemsEvent: give resources => "
                                             + string.Join(", "
                                                         , ((OnLoginItemsEventInfo) Info).Items
                                                                                               .Select(res => "[" + res.m_ItemType.ToString() + "]")
                                                                                               .ToArray()
                                             )
                );
                m_PlayerInfo.GiveItems(((OnLoginItemsEventInfo) Info).Items);
                Claimed = true;
                m_Subs?.Invoke(this);
                m_PlayerInfo.GetEventManager().PlayerOnLoginItemsEventRewardClaimed(m_PlayerInfo, this);
            }

            return Claimed != r;
        }
    }
}
