/*
 * Provides ToStringCached extension methods for a set of enums from across the game, each
 * forwarding to StringBuffer.GetStringFromEnum. Callers write value.ToStringCached() for any of
 * these enums. Every overload has the same one-line body, so how the string is produced, and any
 * reuse of it, is decided inside StringBuffer rather than here.
 */
using static Game.Main.Rune;
using Game.Models;
using Game.Network.Chat;
using Game.Network.HeroMasters.InApp;
using Game.Utils.Strings;
using Game.Events;
using static Game.Network.Loader;
using FENNOVO;

namespace Game.Utils {
    /// <summary>
    /// To cover another enum, add an overload with the same body; an enum without one gets no
    /// ToStringCached from this class.
    /// </summary>
    public static class EnumExtensions {

        /// <summary>
        /// The same call serves the converters elsewhere in this utility namespace that turn enums
        /// into strings.
        /// </summary>
        public static string ToStringCached(this MonstersManager.MobType type) {
            return StringBuffer.GetStringFromEnum(type);
        }

        public static string ToStringCached(this ChatMessage.MessageType type) {
            return StringBuffer.GetStringFromEnum(type);
        }

        public static string ToStringCached(this BasicParams.SocialNetwork network) {
            return StringBuffer.GetStringFromEnum(network);
        }

        /// <summary>
        /// RuneType is reached through the static import of Game.Main.Rune, which brings that
        /// type's nested types into scope.
        /// </summary>
        public static string ToStringCached(this RuneType type) {
            return StringBuffer.GetStringFromEnum(type);
        }

        /// <summary>
        /// ListType is reached through the static import of Game.Network.Loader.
        /// </summary>
        public static string ToStringCached(this ListType type) {
            return StringBuffer.GetStringFromEnum(type);
        }

        public static string ToStringCached(this WinMain.PageType type) {
            return StringBuffer.GetStringFromEnum(type);
        }

        public static string ToStringCached(this GUIPageMonsters.PageMode type) {
            return StringBuffer.GetStringFromEnum(type);
        }

        public static string ToStringCached(this GameEventPeriodicity type) {
            return StringBuffer.GetStringFromEnum(type);
        }

        public static string ToStringCached(this GameEventType type) {
            return StringBuffer.GetStringFromEnum(type);
        }

        public static string ToStringCached(this GameEventVisibility type) {
            return StringBuffer.GetStringFromEnum(type);
        }

        public static string ToStringCached(this GUIHeroBar.HeroBarType type) {
            return StringBuffer.GetStringFromEnum(type);
        }

        public static string ToStringCached(this ElementType type) {
            return StringBuffer.GetStringFromEnum(type);
        }

        public static string ToStringCached(this BasicParams.Relation type) {
            return StringBuffer.GetStringFromEnum(type);
        }

        /// <summary>
        /// Store behaves like the other overloads; only its parameter name differs.
        /// </summary>
        public static string ToStringCached(this Store store) {
            return StringBuffer.GetStringFromEnum(store);
        }

        public static string ToStringCached(this QuestsManager.QuestListType type) {
            return StringBuffer.GetStringFromEnum(type);
        }

        public static string ToStringCached(this PlayerInfo.ResourceType type) {
            return StringBuffer.GetStringFromEnum(type);
        }

        public static string ToStringCached(this GeneralQuality type) {
            return StringBuffer.GetStringFromEnum(type);
        }

        /// <summary>
        /// RuneCharacteristic is the same enum that RuneCharacteristicHelper maps to and from short
        /// labels.
        /// </summary>
        public static string ToStringCached(this RuneCharacteristic type) {
            return StringBuffer.GetStringFromEnum(type);
        }
    }
}
