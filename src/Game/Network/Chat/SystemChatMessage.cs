/*
 * A message the game sends into a room on the player's behalf, carrying a custom JSON payload
 * instead of text.
 */
using System;
using Matrix;
using Newtonsoft.Json.Linq;

namespace Game.Network.Chat
{
    public class SystemChatMessage : PlayerChatMessage
    {
        public SystemChatMessage(string playerName, JObject data)
            : base(playerName, data, MessageType.System)
        {
        }

        private SystemChatMessage(JObject data, Jid from, DateTime time)
            : base(data, from, time, MessageType.System)
        {
        }

        public static SystemChatMessage SendCustomMessage(JObject data)
        {
            return new SystemChatMessage(GameManager.GetGameManager().GetPlayerInfo().PlayerName, data);
        }

        public static PlayerChatMessage Parse(JObject data, Jid from, DateTime time)
        {
            return new SystemChatMessage(data, from, time);
        }
    }
}
