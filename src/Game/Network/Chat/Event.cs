/*
 * A chat event queued by the client's threads and handled on the game's update: its kind, the
 * arguments the client gave and named string values.
 */
using System.Collections.Generic;

namespace Game.Network.Chat
{
    internal class Event
    {
        public Event(EventType type, object args, Dictionary<string, string> data)
        {
            Type = type;
            Args = args;
            Data = data;
        }

        public EventType Type { get; private set; }
        public object Args { get; private set; }
        public Dictionary<string, string> Data { get; private set; }
    }
}
