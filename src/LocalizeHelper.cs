/*
 * Looks up strings in a key-to-text dictionary, and the rest of the game asks for labels through
 * typed helpers that build keys from prefixes, suffixes and enum names. Prepare installs the
 * dictionary, subscribes once to language and list-loaded events, and precomputes arrays of
 * time-unit suffixes, action flags, stage names with and without difficulty, and rune names. The
 * cached getters index those arrays, so Prepare must run before them. A reloaded Local list
 * re-enters Prepare, which then also asks the GUI to relocalize.
 */
using UnityEngine;

using System.Collections.Generic;
using Game.UI;
using Game.Utils;
using Game.Main;
using static Game.Network.Loader;
using static IxvotraNotifications;
using FENNOVO;


public class LocalizeHelper
{
    // Data
    private static EventManager m_EventManager;
    /// <summary>
    /// Active translations; null until Prepare runs, which LocalizeString reports with a fixed
    /// message instead of throwing.
    /// </summary>
    private static Dictionary<string, string> m_Locals;
    public const string DEFFAULT_LANGUAGE_SHORT = "EN";
    /// <summary>
    /// Maps system languages to short codes used in keys such as LangName_RU; GetLanguageShort
    /// falls back to EN for any language not listed.
    /// </summary>
    public static Dictionary<SystemLanguage, string> m_LanguageShort = new Dictionary<SystemLanguage, string>
    {
        {SystemLanguage.English, DEFFAULT_LANGUAGE_SHORT},
        {SystemLanguage.Russian,"RU"},
        {SystemLanguage.Portuguese,"PT"},
        {SystemLanguage.Spanish,"ES"}
    };

    public static string GetLanguageName(SystemLanguage language)
    {
        return LocalizeString("LangName_" + GetLanguageShort (language));
    }
    public static string GetLanguageThanks(SystemLanguage language)
    {
        return LocalizeString("LangThanks_" + GetLanguageShort (language));
    }

    public static string GetLanguageShort(SystemLanguage language)
    {
        return m_LanguageShort.ContainsKey(language) ? m_LanguageShort[language] :  DEFFAULT_LANGUAGE_SHORT;
    }
    public static void Prepare(EventManager ev, Dictionary<string, string> locals)
    {
        // Listeners are added only on the first call, so repeated Prepare calls from list reloads
        // don't subscribe twice, and later event managers passed in are ignored.
        if (m_EventManager == null)
        {
            m_EventManager = ev;
            m_EventManager.AddLanguageChangedListener(OnLanguageChanged);
            m_EventManager.AddListLoadedListener(OnListLoaded);
        }
        // True only when a dictionary was already installed, so the GUI relocalize below runs on
        // reloads but not on the first load.
        bool wasAvaiable = (m_Locals != null);
        m_Locals = locals;

        HourShort_Localized = LocalizeString(HourShort);
        MinShort_Localized = LocalizeString(MinShort);
        SecShort_Localized = LocalizeString(SecShort);

        // Fills all 13 action-flag slots from keys made of af_ plus the enum name of each index.
        for (int i = 0; i < 13; i++)
            LocalizedFlags[i] = LocalizeString("af_" + ((ActionFlags)i).ToString());

        // Stage names are cached for 10 stages and 3 difficulties, and difficulty row i uses enum
        // value i + 1. Example: row 1, column 2 holds the Stage text, then 3, then the localized
        // name of difficulty value 2 in parentheses.
        m_StageDiffucltyLocals = new string[3][];
        m_StageLocals = new string[10];
        for (int i = 0; i < m_StageLocals.Length; i++)
            m_StageLocals[i] = LocalizeString("Stage") + " " + (i + 1).ToString();
        for (int i = 0; i < m_StageDiffucltyLocals.Length; i++)
        {
            string difficultyName = " (" + LocalizeString(((DungeonsManager.Difficulty)(i + 1)).ToString()) + ")";
            m_StageDiffucltyLocals[i] = new string[m_StageLocals.Length];
            for (int j = 0; j < m_StageDiffucltyLocals[i].Length; j++)
                m_StageDiffucltyLocals[i][j] = m_StageLocals[j] + difficultyName;
        }

        // Rune slot i takes its key from RuneType value i, across all 11 slots.
        for (int i = 0; i < m_RunesLocalization.Length; i++)
            m_RunesLocalization[i] = LocalizeString("Rune_" + ((RuneType)i).ToString());

        // Prefab text is localized with the short code of the language saved in player prefs, not
        // the system language.
        PrefabManager.Localize(GetLanguageShort(PlayerPrefsHelper.GetLanguage()));
        if (wasAvaiable)
        {
            GUIMan man = GameManager.GetGameManager().GetGUIMan();
            if (man != null)
                man.LocalizeEverything();
        }
        // Battle labels refresh on every Prepare, including the first.
        PrefabManagerUI.LocalizeBattleLabels();
    }
    private static void OnListLoaded(ListType t, object obj)
    {
        // Only the Local list carries translations; its payload must be a string dictionary or the
        // cast throws.
        if (t != ListType.Local)
            return;
        Prepare(m_EventManager, (Dictionary<string, string>)obj);
    }
    public static string GetLocalizedMonsterName(Monster monster)
    {
        return LocalizeString(monster.GetNameForLocalization());
    }
    public static string GetLocalizedMonsterName(string monsterName)
    {
        return LocalizeString(monsterName);
    }
    public static string GetElementName(PlayerInfo.ResourceType type)
    {
        // The Element text is a format string whose {0} receives the localized element name.
        return string.Format(LocalizeString("Element"), LocalizeEnum(type));
    }
    public static string GetElementDescription(PlayerInfo.ResourceType type)
    {
        string personName = LocalizeEnum(type);
        // Magic passes an empty second argument; other elements pass a space plus their name, so
        // the format can repeat it.
        string magic = (type == PlayerInfo.ResourceType.Elem_Magic) ? string.Empty : " " + personName;
        return string.Format(LocalizeString("Element_d"),personName, magic);
    }
    private static void OnLanguageChanged(MonoBehaviour script, SystemLanguage lng)
    {
        // Only stores the choice; nothing here reloads translations.
        PlayerPrefsHelper.SetLanguage(lng);
    }

    // Functionality
    public static string LocalizeString(string key)
    {
        if (m_Locals == null)
            return "No Localization File Found";

        // A missing key yields the key prefixed with !!!, so gaps stay visible in the UI instead
        // of throwing.
        if (!m_Locals.ContainsKey(key))
            return "!!!" + key;

        return m_Locals[key];
    }
    public static bool HasKey(string key)
    {
        return m_Locals != null && m_Locals.ContainsKey(key);
    }
    public static string GetLocalizedNotification(IxvotraNotificationType type)
    {
        return LocalizeString("notif_" + type);
    }
    public static string LocalizeKeeperName(string name)
    {
        return string.Format(LocalizeString("KeeperOf"), LocalizeString(name));
    }
    public static string GetRuneNameLocalization(RuneType runeType)
    {
        // Reads the array filled by Prepare with the enum value as index, so values from 11 upward
        // throw.
        return m_RunesLocalization[(int)runeType];
    }
    public static string GetRuneNameLocalization(Rune rune)
    {
        return GetRuneNameLocalization(rune.RuneType);
    }
    public static string GetQualityLocalization(GeneralQuality quality)
    {
        // Returns the enum name as-is with no dictionary lookup, as GetRunePrefixLocalization does
        // too.
        return quality.ToString();
    }
    public static string GetRunePrefixLocalization(Rune.RuneCharacteristic rune)
    {
        return rune.ToString();
    }
    public static string GetRuneStatLocalization(Rune.RuneCharacteristic rune)
    {
        switch (rune)
        {
            // Flat and percent variants share one characteristic label; any value not listed falls
            // through to ERROR.
            case Rune.RuneCharacteristic.ATKPlus:
            case Rune.RuneCharacteristic.ATKPercent:
                return LocalizeCharacteristics(MonstersManager.Characteristic.Attack);
            case Rune.RuneCharacteristic.HPPlus:
            case Rune.RuneCharacteristic.HPPercent:
                return LocalizeCharacteristics(MonstersManager.Characteristic.Hitpoints);
            case Rune.RuneCharacteristic.DEFPlus:
            case Rune.RuneCharacteristic.DEFPercent:
                return LocalizeCharacteristics(MonstersManager.Characteristic.Defense);
            case Rune.RuneCharacteristic.SPDPlus:
                return LocalizeCharacteristics(MonstersManager.Characteristic.Speed);
            case Rune.RuneCharacteristic.CritDmgPercent:
                return LocalizeCharacteristics(MonstersManager.Characteristic.CriticalDamage);
            case Rune.RuneCharacteristic.CritRatePercent:
                return LocalizeCharacteristics(MonstersManager.Characteristic.CriticalRating);
            case Rune.RuneCharacteristic.EffectACCPercent:
                return LocalizeCharacteristics(MonstersManager.Characteristic.EffectAccuracy);
            case Rune.RuneCharacteristic.EffectRESPercent:
                return LocalizeCharacteristics(MonstersManager.Characteristic.EffectResistance);
        }
        return "ERROR";
    }
    public static string GetLocalizedStageWithDifficulty(DungeonsManager.DungeonLevel level)
    {
        return GetLocalizedStageWithDifficulty(level.m_LevelOrder, level.m_DungeonDifficulty.m_Difficulty);
    }
    public static string GetLocalizedStage(DungeonsManager.DungeonLevel level)
    {
        return GetLocalizedStage(level.m_LevelOrder);
    }
    private static string GetLocalizedStageWithDifficulty(int stageNum,DungeonsManager.Difficulty difficulty)
    {
        // Both indexes are clamped into the cached table: difficulty value 0 maps to row 0 and
        // values above 3 to row 2; stage 0 maps to Stage 1 and stages above 10 to Stage 10.
        int diff = Mathf.Clamp(((int)difficulty) - 1, 0, m_StageDiffucltyLocals.Length-1);
        int stage = Mathf.Clamp(stageNum - 1, 0, m_StageDiffucltyLocals[diff].Length - 1);
        return m_StageDiffucltyLocals[diff][stage];
    }
    private static string GetLocalizedStage(int stageNum)
    {
        // Stages 0 and below map to index 0 (Stage 1); stages past the 10 cached entries are built
        // on each call, so 12 becomes Stage 12.
        int stage = Mathf.Max(stageNum - 1, 0);
        if (stage >= m_StageLocals.Length)
            return LocalizeString("Stage") + " " + (stage + 1).ToString();
        return m_StageLocals[stage];
    }
    public static string LocalizeResources(PlayerInfo.ResourceType type)
    {
        return LocalizeString(type.ToString());
    }
    public static string LocalizeError(IxvotraErrors error)
    {
        return LocalizeString("er_" + error.ToString());
    }
    public static string LocalizeResourcesDescription(PlayerInfo.ResourceType type)
    {
        return LocalizeString(type.ToString() + "_d");
    }
    public static string GetLocalizedTask(QuestsManager.TaskType task, string suffix = null)
    {
        // The optional suffix is appended straight onto the qs_ key with no separator.
        return suffix == null ? LocalizeString("qs_" + task) : LocalizeString("qs_" + task + suffix);
    }
    public static string LocalizeCharacteristics(MonstersManager.Characteristic c)
    {
        // The key is whatever StringBuffer.GetStringFromEnum returns for the value, and the enum
        // overloads below follow the same pattern.
        return LocalizeString(Game.Utils.Strings.StringBuffer.GetStringFromEnum(c));
    }
    public static string LocalizeEnum(DungeonsManager.Difficulty difficulty)
    {
        return LocalizeString(Game.Utils.Strings.StringBuffer.GetStringFromEnum(difficulty));
    }
    public static string LocalizeMobType(MonstersManager.MobType type)
    {
        return LocalizeString(Game.Utils.Strings.StringBuffer.GetStringFromEnum(type));
    }
    public static string LocalizeEnum(GUIPageMonsters.PageMode mode)
    {
        return LocalizeString(Game.Utils.Strings.StringBuffer.GetStringFromEnum(mode));
    }
    public static string LocalizeEnum(GUIHeroBar.HeroBarType mode)
    {
        return LocalizeString(Game.Utils.Strings.StringBuffer.GetStringFromEnum(mode));
    }
    public static string LocalizeEnum(PlayerInfo.ResourceType type)
    {
        return LocalizeString(Game.Utils.Strings.StringBuffer.GetStringFromEnum(type));
    }
    public static string LocalizeEnum(WinMain.PageType type)
    {
        return LocalizeString(Game.Utils.Strings.StringBuffer.GetStringFromEnum(type));
    }
    public static string LocalizeEnum(QuestsManager.QuestListType type)
    {
        return LocalizeString(Game.Utils.Strings.StringBuffer.GetStringFromEnum(type));
    }
    public static string LocalizeSpellName(string name)
    {
        return LocalizeString("sp_" + name);
    }
    public static string LocalizeSpellDesc(string name)
    {
        return LocalizeString("spd_" + name);
    }
    public static string GetTime(int time)
    {
        // Splits seconds into hours and minutes and drops the leftover seconds: 3725 becomes 1 and
        // 2, formatted 01:02.
        return GetTime(time / 3600, (time % 3600) / 60); ;
    }
    // rune tags
    private static string[] m_RunesLocalization = new string[11];
    /// <summary>
    /// One row per difficulty and one column per stage; built by Prepare.
    /// </summary>
    private static string[][] m_StageDiffucltyLocals;
    private static string[] m_StageLocals;
    public static string GetLocalizedActionFlag(ActionFlags flag)
    {
        return LocalizedFlags[(int)flag];
    }
    #region short time

    // Short time
    private static string[] LocalizedFlags = new string[13];

    const string HourShort = "hour_short";
    const string MinShort = "min_short";
    const string SecShort = "sec_short";

    /// <summary>
    /// Localized unit suffixes cached by Prepare from the keys above.
    /// </summary>
    static string HourShort_Localized;
    static string MinShort_Localized;
    static string SecShort_Localized;

    public static string GetTimeWithLetters(int time,bool noSec = false)
    {
        int hours = time / 3600;
        int mins = (time % 3600) / 60;
        // When hours are present only hours and minutes are shown: 3725 gives 1 and 2 with the
        // hour and minute suffixes.
        if (hours > 0)
            return string.Format("{0}{2} {1}{3}", hours, mins, HourShort_Localized, MinShort_Localized);
        if (noSec)
            return (mins > 0) ? string.Format("{0}{1}", mins, MinShort_Localized) : string.Format("<1{0}", MinShort_Localized); 
        // Otherwise minutes and seconds are shown: 125 gives 2 and 5.
        int secs = time % 60;
        return string.Format("{0}{2} {1}{3}", mins, secs, MinShort_Localized, SecShort_Localized);
    }

    // General stuff
    public static string GetTime(int hours, int minutes)
    {
        // Both parts pass through GetFormatedTime, so 1 hour 5 minutes reads 01:05.
        return string.Format("{0}:{1}", GetFormatedTime(hours), GetFormatedTime(minutes));
    }
    public static string GetFormatedTime(int time)
    {
        string str = time.ToString();
        // Values of 9 and below get a leading zero: 5 becomes 05, while 10 stays 10.
        return (time <= 9) ? Game.Utils.Strings.StringBuffer.GetConcatString("0", str) : str;
    }
    #endregion
}
