/*
 * A chat event whose named values are objects (for example the list of rooms).
 */
using System.Collections.Generic;

namespace Game.Network.Chat
{
    internal class EventObj : Event
    {
        public EventObj(EventType type, object args, Dictionary<string, object> data) : base(type, args, null)
        {
            Objects = data;
        }

        public Dictionary<string, object> Objects { get; private set; }
    }
}
