/*
 * Adds no state or behaviour to PlayerEvent beyond its own type.
 */
using Game.Utils.Json.Converters;
using Newtonsoft.Json;

namespace Game.Events
{
    public class LevelUpEvent : PlayerEvent
    {
        public LevelUpEvent() { }
    }
}
