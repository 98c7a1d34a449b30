/*
 * Chat event kinds, numbered from 0 and internal to this assembly.
 */
using UnityEngine;
using Game.Main;
using Game.Utils;
using Game.Network.Chat;
using Newtonsoft.Json.Linq;
namespace Game.Network.Chat
{
    internal enum EventType
    {
        OnDisconnect = 0,
        OnPresence,
        OnMessage,
        OnRooms
    }
}
