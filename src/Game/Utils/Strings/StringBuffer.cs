/*
 * Builds short strings and turns enum values into fixed text. The GetConcatString overloads reuse
 * one static StringBuilder: each clears it, appends its two to five arguments in order, and copies
 * the result out with ToString, so a returned string is not changed by later calls. The
 * GetStringFromEnum methods cast an enum to int and use it as an index into a string array. Each
 * array is therefore a table whose order must line up with its enum's numeric values.
 */
using Game.Events;
using static Game.Utils.Strings.UIConstants;

namespace Game.Utils.Strings {
    public static class StringBuffer {
        /// <summary>
        /// Shared by every GetConcatString overload. The 300 is only the starting capacity; the
        /// builder grows when a result is longer.
        /// </summary>
        private static System.Text.StringBuilder m_Builder = new System.Text.StringBuilder (300);

        public static string GetConcatString (string str1, string str2, string str3, string str4, string str5) {
            // Setting Length to 0 drops the previous call's text but keeps the allocated buffer;
            // without this step, results would pile up across calls. Appending a null string adds
            // nothing, so GetConcatString("a", null, "b", "c", "d") returns "abcd".
            m_Builder.Length = 0;
            m_Builder.Append (str1);
            m_Builder.Append (str2);
            m_Builder.Append (str3);
            m_Builder.Append (str4);
            m_Builder.Append (str5);

            return m_Builder.ToString ();
        }

        public static string GetConcatString (string str1, string str2, string str3, string str4) {
            m_Builder.Length = 0;
            m_Builder.Append (str1);
            m_Builder.Append (str2);
            m_Builder.Append (str3);
            m_Builder.Append (str4);

            return m_Builder.ToString ();
        }

        public static string GetConcatString (string str1, string str2, string str3) {
            m_Builder.Length = 0;
            m_Builder.Append (str1);
            m_Builder.Append (str2);
            m_Builder.Append (str3);

            return m_Builder.ToString ();
        }

        /// <summary>
        /// Works the same way with two parts: GetConcatString("Unlock_", "Fire") returns
        /// "Unlock_Fire".
        /// </summary>
        public static string GetConcatString (string str1, string str2) {
            m_Builder.Length = 0;
            m_Builder.Append (str1);
            m_Builder.Append (str2);

            return m_Builder.ToString ();
        }

        /// <summary>
        /// Four entries, so HeroBarType values 0 to 3 resolve: value 3 gives "HBar_Runes". Any
        /// other value throws IndexOutOfRangeException.
        /// </summary>
        private static string[] m_HeroBars = {
            "HBar_General",
            "HBar_Abilities",
            "HBar_Reveal",
            "HBar_Runes",
        };

        /// <summary>
        /// "None" sits at index 0 and "Count" at index 4, so value 2 returns "Hard" and value 4
        /// returns "Count" instead of throwing.
        /// </summary>
        private static string[] m_Difficulty = {
            "None",
            "Normal",
            "Hard",
            "Hell",
            "Count"
        };

        /// <summary>
        /// This table has 28 entries. "Count" is at index 25, with "USD" and "EventPoint" after it
        /// at 26 and 27, so values past Count still resolve. The elements here run Fire, Water,
        /// Earth, Air, unlike m_ElementTypes (Fire, Water, Air, Earth), so the two tables do not
        /// share indexes.
        /// </summary>
        private static string[] m_Resources = {
            "Magic",
            "Gems",
            "Energy",
            "Experience",
            "Elem_Fire",
            "Elem_Water",
            "Elem_Earth",
            "Elem_Air",
            "Elem_Dark",
            "Elem_Light",
            "Elem_Magic",
            "CommonScroll",
            "MagicScroll",
            "EpicScroll",
            "FireScroll",
            "WaterScroll",
            "AirScroll",
            "EarthScroll",
            "DarkAndLightScroll",
            "LightScroll",
            "DarkScroll",
            "ArenaEnergy",
            "ArenaPoints",
            "ArenaRating",
            "Test",
            "Count",
            "USD",
            "EventPoint"
        };

        private static string[] m_PageModes = {
            "Page_General",
            "Page_Summon",
            "Page_Evolution"
        };

        private static string[] m_PageTypes = {
            "Store",
            "Monsters",
            "Game",
            "Quests",
            "Social"
        };

        /// <summary>
        /// Index 2 is "Air" and index 3 is "Earth". "Count" at 6 comes before "None" at 7.
        /// </summary>
        private static string[] m_ElementTypes = {
            "Fire",
            "Water",
            "Air",
            "Earth",
            "Light",
            "Dark",
            "Count",
            "None",
        };
        /// <summary>
        /// Public, unlike the other tables, and kept in the same order as m_ElementTypes so one
        /// ElementType indexes both: value 2 gives "Air" there and "Unlock_Elem_Air" here.
        /// </summary>
        public static string[] m_UnlockBoss = {
            "Unlock_Elem_Fire",
            "Unlock_Elem_Water",
            "Unlock_Elem_Air",
            "Unlock_Elem_Earth",
            "Unlock_Elem_Light",
            "Unlock_Elem_Dark",
            "Unlock_Elem_Count",
            "Unlock_Elem_None",
        };

        private static string[] m_MobTypes = {
            "None",
            "Attack",
            "Defense",
            "HP",
            "Support",
            "Material",
            "Boss",
            "Count"
        };

        /// <summary>
        /// Eleven entries, so ListType values 0 to 10 resolve, with index 6 giving "Dungeons".
        /// </summary>
        private static string[] m_ListType = {
            "Versions",
            "Monsters",
            "Grades",
            "AttackLogics",
            "Basic",
            "Local",
            "Dungeons",
            "Quests",
            "Shop",
            "Events",
            "Count"
        };

        private static string[] m_Relations = {
            "Neutral",
            "Advantage",
            "Disadvantage"
        };

        private static string[] m_Characteristics = {
            "Hitpoints",
            "Attack",
            "Defense",
            "Speed",
            "CriticalRating",
            "CriticalDamage",
            "EffectResistance",
            "EffectAccuracy",
            "Energy",
            "Count"
        };

        private static string[] m_QuestListType = {
            "Quests",
            "DailyQuests",
            "Achievements",
            "StoryQuests",
            "EventsQuests",
            "Count"
        };

        private static string[] m_GeneralQuality = {
            "Common",
            "Magic",
            "Rare",
            "Epic",
            "Legendary",
            "Count",
        };

        private static string[] m_RuneCharacteristic = {
            "HPPlus",
            "HPPercent",
            "ATKPlus",
            "ATKPercent",
            "DEFPlus",
            "DEFPercent",
            "SPDPlus",
            "CritRatePercent",
            "CritDmgPercent",
            "EffectRESPercent",
            "EffectACCPercent",
            "Count",
        };

        private static string[] m_RuneType = {
            "None",
            "Endurance",
            "CriticalHit",
            "Protection",
            "Power",
            "Accuracy",
            "Resistance",
            "Vampire",
            "Stun",
            "Vengeance",
            "Speed",
            "Count",
        };

        /// <summary>
        /// The values are lowercase, with "none" at index 0. There are seven entries, so Store
        /// values 0 to 6 resolve.
        /// </summary>
        private static string[] m_Store = {
            "none",
            "apple",
            "google",
            "amazon",
            "gameroom",
            "steam",
            "twitch",
        };

        private static string[] m_GameEventPeriodicity = {
            "Daily",
            "Weekly",
            "Monthly",
            "OneTime"
        };

        private static string[] m_GameEventType = {
            "Complex",
            "OnLoginResources",
            "FreeDungeonEnter",
            "Multiplier",
            "OpenedDungeon",
            "PointsRewardedQuestEvent",
            "PointsDependedQuestEvent",
            "OnLoginItems",
            "SpecialOffer"
        };

        private static string[] m_GameEventVisibility = {
            "Global",
            "Local"
        };


        /// <summary>
        /// Fourteen lowercase entries ending with "count" at index 13; value 2 gives "twitter".
        /// </summary>
        private static string[] m_SocialNetwork = {
            "email",
            "facebook",
            "twitter",
            "discord",
            "youtube",
            "twitch",
            "mixer",
            "vk",
            "instagram",
            "forum",
            "gpg",
            "gamecenter_ios",
            "steam",
            "count"
        };

        private static string[] m_ChatMessageType = {
            "System",
            "Regular"
        };


        /// <summary>
        /// A negative or too-large value, such as one cast from an arbitrary int, throws
        /// IndexOutOfRangeException rather than returning a fallback string. The same holds for
        /// every lookup below.
        /// </summary>
        public static string GetStringFromEnum (DungeonsManager.Difficulty type) {
            return m_Difficulty[(int)type];
        }

        public static string GetStringFromEnum (Game.Network.Chat.ChatMessage.MessageType type) {
            return m_ChatMessageType[(int)type];
        }

        public static string GetStringFromEnum (QuestsManager.QuestListType type) {
            return m_QuestListType[(int)type];
        }

        public static string GetStringFromEnum (BasicParams.SocialNetwork type) {
            return m_SocialNetwork[(int)type];
        }

        public static string GetStringFromEnum (Game.Network.HeroMasters.InApp.Store store) {
            return m_Store[(int)store];
        }

        public static string GetStringFromEnum (Game.Events.GameEventPeriodicity type) {
            return m_GameEventPeriodicity[(int)type];
        }

        public static string GetStringFromEnum (Game.Events.GameEventType type) {
            return m_GameEventType[(int)type];
        }

        public static string GetStringFromEnum (Game.Events.GameEventVisibility type) {
            return m_GameEventVisibility[(int)type];
        }

        public static string GetStringFromEnum (RuneType type) {
            return m_RuneType[(int)type];
        }

        public static string GetStringFromEnum (Game.Main.Rune.RuneCharacteristic type) {
            return m_RuneCharacteristic[(int)type];
        }

        public static string GetStringFromEnum (PlayerInfo.ResourceType type) {
            return m_Resources[(int)type];
        }

        public static string GetStringFromEnum (Game.Network.Loader.ListType type) {
            return m_ListType[(int)type];
        }

        public static string GetStringFromEnum (GeneralQuality type) {
            return m_GeneralQuality[(int)type];
        }
        

        public static string GetStringFromEnum (BasicParams.Relation type) {
            return m_Relations[(int)type];
        }

        /// <summary>
        /// Declared with this, so it can also be called as mobType.GetStringFromEnum(); the
        /// Characteristic overload below works the same way. The other overloads can only be called
        /// as ordinary static methods.
        /// </summary>
        public static string GetStringFromEnum (this MonstersManager.MobType type) {
            return m_MobTypes[(int)type];
        }

        public static string GetStringFromEnum (this MonstersManager.Characteristic type) {
            return m_Characteristics[(int)type];
        }

        public static string GetStringFromEnum (ElementType type) {
            return m_ElementTypes[(int)type];
        }

        /// <summary>
        /// Takes the same ElementType index as GetStringFromEnum(ElementType) but reads
        /// m_UnlockBoss, so it returns the "Unlock_Elem_" form of the same element.
        /// </summary>
        public static string GetUnlockBossFromEnum (ElementType type) {
            return m_UnlockBoss[(int)type];
        }

        public static string GetStringFromEnum (FENNOVO.WinMain.PageType type) {
            return m_PageTypes[(int)type];
        }

        public static string GetStringFromEnum (FENNOVO.GUIPageMonsters.PageMode type) {
            return m_PageModes[(int)type];
        }

        public static string GetStringFromEnum (FENNOVO.GUIHeroBar.HeroBarType type) {
            return m_HeroBars[(int)type];
        }
    }
}
