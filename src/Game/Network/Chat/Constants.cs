/*
 * Short key strings for the fields of chat message JSON. Senders and readers must use the same
 * strings, so a value changed here must change wherever these messages are built or parsed.
 */
using UnityEngine;

namespace Game.Network.Chat
{
    public static class Constants
    {
        public const string PlayerId = "pi";
        public const string PlayerName = "pn";
        public const string Text = "t";
        public const string MessageType = "mt";
        public const string SystemMessageType = "smt";
        public const string MessageId = "mi";
        public const string Data = "d";
        public const string SystemData = "sd";
        public const string Platform = "pl";
        public const string Email = "e";
        public const string MonsterName = "mn_n";
        public const string MonsterLevel = "mn_l";
        public const string IconId = "ii";
    }
}
