/*
 * A player's text message in a room; the text travels in the message's data under "t".
 */
using System;
using Game.Utils.Json;
using Matrix;
using Newtonsoft.Json.Linq;

namespace Game.Network.Chat
{
    public class RegularChatMessage : PlayerChatMessage
    {
        public RegularChatMessage(string playerName, string text)
            : base(playerName, new JObject { { Constants.Text, text } }, MessageType.Regular)
        {
        }

        private RegularChatMessage(JObject data, Jid from, DateTime time)
            : base(data, from, time, MessageType.Regular)
        {
        }

        public string Text
        {
            get { return m_MessageData == null ? null : m_MessageData.Get<string>(Constants.Text); }
        }

        public static PlayerChatMessage Parse(JObject data, Jid from, DateTime time)
        {
            return new RegularChatMessage(data, from, time);
        }
    }
}
