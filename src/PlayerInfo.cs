/*
 * Keeps one player's profile in memory and converts it to and from SaveData. The profile holds
 * XOR-masked resource counts, level and planet progress, owned monsters and runes, energy clocks,
 * tutorial state and local game events. Almost every setter pushes a notification to the
 * EventManager taken from the GameManager given to the constructor, so the constructor must run
 * before anything else. A new player is built by MakeNewProfile and a returning one by SetData;
 * both end in DataWasLoaded. Gameplay operations such as summoning, evolving, power-ups and rune
 * handling first validate, then take resources, then mutate state, and report the outcome as an
 * IxvotraErrors value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Analytics;
using Game.Events;
using Game.Main;
using Game.Utils;
using Game.Utils.Saves;
using Game.Network;
using Messager;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class PlayerInfo : ISaveDate
{
    #region SAVE&LOAD
    /// <summary>
    /// Save-format versions compared with m_LastVersion in SetData and SetPlayerData; a save whose
    /// version is below one of these constants goes through that constant's migration step.
    /// PlayerVersion is the value written into every new save by GetSaveData.
    /// </summary>
    private const int PlayerVersion_OnlyFire = 5;
    private const int PlayerVersion_DungeonDifficulties = 4;
    private const int PlayerVersion_LevelToStars = 3;
    private const int PlayerVersion_MaxLevelChange = 2;
    private const int PlayerVersion = 5;
    /// <summary>
    /// Version read from the loaded save; it stays 0 for a profile made by MakeNewProfile.
    /// </summary>
    private int m_LastVersion = 0;
    #endregion
    #region CONSTS
    public const int StoneKoeff = 1000;
    public const int StoneSizesCount = 3;
    /// <summary>
    /// Cap on runes kept in storage (m_Runes, equipped runes excluded); checked before any rune is
    /// added or taken off a monster.
    /// </summary>
    public const int MAX_RUNES = 500;
    /// <summary>
    /// Sizes m_ActivatedMonsters and limits how many saved activated ids are restored on load.
    /// </summary>
    public const int MaxActiveMonsters = 5;
    #endregion

    //это id последнего саммоненного монстра, для сейв/лоад
    int m_LastTakenInstanceId = 0; 

    #region BASIC INFO
    private string _Login;
    private long _ctx; // Client context

    //время последнего лвлапа, для показа в списке собиратора
    long m_LastLevelUpTime = 0; 

    /* TIME TO RESTORE ENERGY */
    //время изменения количества эенргии, до этого момента энергия не изменялась.
    // 1) для рполиса уже показываю сколько энергии накопилось за время оффлайна
    // 2) для основного UI отображения сколько через сколько(если < 0, то прибавляю сколько надо)
    long _lastEnergyTime = 0;
    //тоже самое, что и _lastEnergyTime только что это метрика и имеет то лишь значение, что время можно узнать тогда когда стоит. (работает в том числе и если игра остановлена)
    public float m_LastEnergyTimeInGame = 0;

    /// <summary>
    /// Arena counterparts of the energy clocks above: a UTC timestamp used for offline recovery and
    /// an in-game time used by UpdatePlayerInfo.
    /// </summary>
    long _lastArenaEnergyTime = 0;
    public float m_LastArenaEnergyTimeInGame = 0;

    //save time data when ball stops
    public SavedDropChances m_SavedDropChances;

    /// <summary>
    /// Number of purchased slot expansions; CalculateAvailableSlots turns it into m_AvailableSlots.
    /// </summary>
    int _ExtentionsBought = 0;
    #endregion
    #region MONSTERS INFO
    //все имеющиеся монстры
    Dictionary<int, MyMonster> m_MyMonsters = null;
    /// <summary>
    /// Runes in storage only: PutOnRune removes a rune from here and TakeOffRune adds it back.
    /// m_RunesByType mirrors this list grouped by type, and only AddRune and RemoveRune keep both
    /// in step, so direct edits to either collection make them disagree.
    /// </summary>
    List<Rune> m_Runes;
    /// <summary>
    /// One entry per team slot; null means the slot is empty. Evolve and power-up checks scan it so
    /// that active monsters cannot be used as material.
    /// </summary>
    public MyMonster[] m_ActivatedMonsters = new MyMonster[MaxActiveMonsters];
    public Dictionary<RuneType, List<Rune>> m_RunesByType = new Dictionary<RuneType, List<Rune>>();
    /// <summary>
    /// The same monsters as m_MyMonsters, ordered by CompareMonsters; AddNewMonster and
    /// RemoveMaterialMonsters keep both collections in step.
    /// </summary>
    public List<MyMonster> m_SortedListOfMonsters = new List<MyMonster>();
    #endregion
    #region EVENTS
    PlayerEvents m_PlayerEvents;
    #endregion
    #region TIME
    long _registrationTime = 0;
    /// <summary>
    /// Backing fields for the time properties. m_AccumulatedTimeMistake sums every backward jump of
    /// the update time, and _maxLastUpdateTime is the highest update time seen, which
    /// AreEventsActive compares against the clock.
    /// </summary>
    long _LastUpdateTime = 0;
    long m_AccumulatedTimeMistake;
    public int m_LastLoginDay = 0;
    long _maxLastUpdateTime = 0;
    #endregion
    #region TUTORIAL
    public int m_LastTutorialPhase = 0;
    public Tutorial m_Tutorial = null;
    public TutorialNew m_TutorialNew;
    #endregion
    #region SOCIAL_ACHIEVEMENTS
    /// <summary>
    /// Capacity for owned monsters, recomputed from m_ExtentionsBought; SummonHero with a scroll
    /// refuses to exceed it.
    /// </summary>
    public int m_AvailableSlots = 0;
    GameManager m_MyGameManager = null;
    GlobalStatistics m_GlobalStatistics;
    public PlayerQuests m_PlayerQuests;
    /// <summary>
    /// Values double as indices into m_ResourcesCount, into drop.m_Resources and into the initial
    /// resources array, so their order is part of the save format. Count sizes the storage array,
    /// so USD and EventPoint, placed after it, have no slot: GetResources returns 0 for them and
    /// SetResources returns without changing anything.
    /// </summary>
    public enum ResourceType {
        Magic = 0,
        Gems = 1,
        Energy = 2,
        Experience = 3,
        Elem_Fire = 4,
        Elem_Water = 5,
        Elem_Earth = 6,
        Elem_Air = 7,
        Elem_Dark = 8,
        Elem_Light = 9,
        Elem_Magic = 10, 
        CommonScroll = 11, 
        MagicScroll = 12, 
        EpicScroll = 13,
        FireScroll = 14, 
        WaterScroll = 15, 
        AirScroll = 16, 
        EarthScroll = 17,
        DarkAndLightScroll = 18, 
        LightScroll = 19, 
        DarkScroll = 20, 
        ArenaEnergy = 21,
        ArenaPoints = 22,
        ArenaRating = 23,
        Test = 24,

        Count = 25,
        USD = 26,
        EventPoint = 27
    }
    public enum ShopType { Resources, Special, Arena, Event, Count }

    /// <summary>
    /// Relies on the scroll values being contiguous from CommonScroll (11) to DarkScroll (20)
    /// inclusive.
    /// </summary>
    static public bool IsScroll(ResourceType type) {
        return type >= ResourceType.CommonScroll && type <= ResourceType.DarkScroll;
    }
    /// <summary>
    /// Maps element scrolls to ElementType by their offset from FireScroll. For example,
    /// WaterScroll (15) minus FireScroll (14) gives 1, which is cast to ElementType. CommonScroll,
    /// MagicScroll, EpicScroll and non-scroll types give ElementType.None.
    /// </summary>
    static public ElementType GetScrollElement(ResourceType type) {
        if (type >= ResourceType.FireScroll && type <= ResourceType.DarkScroll) {
            return (ElementType) ((int)type - (int)ResourceType.FireScroll);
        }
        return ElementType.None;
    }

    public void SetLogin(string login) {
        _Login = login;
    }

    public string GetLogin() {
        return _Login;
    }

    public long GetContext() {
        return _ctx;
    }

    public void SetContext(long ctx) {
        _ctx = ctx;
    }

    #endregion

    #region BASIC INFO 

    /// <summary>
    /// Per-instance mask, an integer in [0, 50) because Random.Range with int arguments excludes
    /// the maximum. Masked fields store value ^ m_Multiple and are read by XOR again. For example,
    /// level 7 with mask 3 is stored as 4 and read back as 4 ^ 3 = 7. Because the mask differs for
    /// each instance, raw masked fields must never be saved or copied; GetRealResources and the
    /// getters return unmasked values.
    /// </summary>
    int m_Multiple = Random.Range(0, 50);

    #region NAME
    /// <summary>
    /// Placeholder name "Unnyman" followed by a number from 1 to 99998, kept until a save is loaded
    /// or the name is changed.
    /// </summary>
    string _PlayerName = "Unnyman" + UnityEngine.Random.Range(1, 99999);
    /// <summary>
    /// The private setter fires PlayerNameChanged. Loading writes _PlayerName directly, so
    /// restoring a save does not raise the event.
    /// </summary>
    public string PlayerName {
        get {
            return _PlayerName;
        }
        private set {
            _PlayerName = value;
            GetEventManager().PlayerNameChanged(this);
        }
    }

    /// <summary>
    /// Free while GlobalStatistics reports no earlier name changes; otherwise the configured gem
    /// price. ChangeName uses the same condition when it charges.
    /// </summary>
    public int GetNameChangePrice() {
        return m_GlobalStatistics.GetNameChangeTimes() > 0 ? BasicParams.m_GameConstants.m_ChangeNamePrice : 0;
    }

    /// <summary>
    /// Checks run in a fixed order: length between 3 and 16 inclusive, then an ordinal,
    /// case-sensitive comparison with the current name, then payment. Gems are taken only when
    /// there were earlier changes, and the new name is stored through PlayerName so that listeners
    /// are told.
    /// </summary>
    public IxvotraErrors ChangeName(string newName) {
        int len = newName.Length;
        if (len < 3 || len > 16) {
            return IxvotraErrors.NameLength;
        }
        if (String.Equals(newName, PlayerName)) {
            return IxvotraErrors.TheSameName;
        }
        if (m_GlobalStatistics.GetNameChangeTimes() > 0) {
            IxvotraErrors err = TryToTakeResource(ResourceType.Gems, BasicParams.m_GameConstants.m_ChangeNamePrice);
            if (err != IxvotraErrors.NoError) {
                return err;
            }
        }
        PlayerName = newName;
        return IxvotraErrors.NoError;
    }
    #endregion

    #region LEVEL

    int _PlayerPlanet = 1;
    /// <summary>
    /// Stores the packed planet value masked. SetPlayerPlanet packs the value as 10 * planet +
    /// difficulty.
    /// </summary>
    void SetPlayerPlanetPrivate(int level) {
        _PlayerPlanet = level ^ m_Multiple;
    }
    /// <summary>
    /// Packs planet and difficulty into one number. For example, planet 3 with difficulty 2 gives
    /// 32, which decodes as 32 / 10 = 3 and 32 % 10 = 2, so the difficulty must stay within 0..9.
    /// The planet is stored before the planet level is reset, because GetLatestAvailableLevel reads
    /// the new difficulty through GetCurrentDifficulty.
    /// </summary>
    public void SetPlayerPlanet(int level, int difficulty) {
        SetPlayerPlanetPrivate(10 * level + difficulty);
        GetEventManager().PlanetWasChanged(this);
        
        //смена планеты сразу же меняет текущий уровень в ней на самый первый
        SetPlayerPlanetLevel(GetLatestAvailableLevel().m_LevelOrder);
    }
    int GetPlayerPlanetPrivate() {
        return _PlayerPlanet ^ m_Multiple;
    }
    /// <summary>
    /// Packed values below 10 still report planet 1 because of the Max.
    /// </summary>
    public int GetPlayerPlanet() {
        return Mathf.Max(1, GetPlayerPlanetPrivate() / 10);
    }
    public int GetPlayerPlanetDifficulty() {
        return GetPlayerPlanetPrivate() % 10;
    }

    int _PlayerPlanetLevel = 1; //level in planet (5 levles)
    void SetPlayerPlanetLevelPrivate(int level) {
        _PlayerPlanetLevel = level ^ m_Multiple;
    }
    /// <summary>
    /// Planet levels are 1-based: GetCurrentLevel subtracts 1 to index the difficulty's level list.
    /// </summary>
    public void SetPlayerPlanetLevel(int level) {
        SetPlayerPlanetLevelPrivate(level);
        GetEventManager().PlanetLevelWasChanged(this);
    }
    public int GetPlayerPlanetLevel() {
        return _PlayerPlanetLevel ^ m_Multiple;
    }
    public long GetLastLevelUpTime() {
        return m_LastLevelUpTime;
    }

    int _PlayerLevel = 1;
    /// <summary>
    /// The level is stored 0-based: a new profile starts at 0, and GetPlayerLevelForUI adds 1 for
    /// display.
    /// </summary>
    void SetLevelPrivate(int level) {
        _PlayerLevel = level ^ m_Multiple;
    }
    int GetLevelPrivate() {
        return _PlayerLevel ^ m_Multiple;
    }
    public int GetPlayerLevelForUI() {
        return m_PlayerLevel + 1;
    }
    /// <summary>
    /// Assigning the current value does nothing. Otherwise the setter stores the level, records the
    /// signed delta (which can exceed 1 or be negative) and the seconds since the previous
    /// level-up, moves m_LastLevelUpTime to now, fires PlayerLevelUp and then looks for a matching
    /// level-up local event. Load and migration code calls SetLevelPrivate instead, which skips all
    /// of this.
    /// </summary>
    public int m_PlayerLevel {
        set {
            int _Player_Level = GetLevelPrivate();
            if (_Player_Level != value) {
                int delta = value - _Player_Level;
                SetLevelPrivate(value);

                long now = IxvotraTime.GetUTCTime();
                int secondsFromLastLevelUp = (int)(now - m_LastLevelUpTime);
                m_LastLevelUpTime = now;
                GetEventManager().PlayerLevelUp(this, delta, secondsFromLastLevelUp);

                CheckLevelUpGameEvent(); 
            }
        }
        get {
            return GetLevelPrivate();
        }
    }
    #endregion

    #region SAVES

    /// <summary>
    /// UTC timestamps of the last energy and arena-energy recovery points. They are written only
    /// through SetEnergyTimersToNow, SetArenaEnergyTimersToNow and CalculateOffline, or by loading.
    /// </summary>
    public long m_LastEnergyTime {
        get {
            return _lastEnergyTime;
        }
        private set {
            _lastEnergyTime = value;
        }
    }
    public long m_LastArenaEnergyTime {
        get {
            return _lastArenaEnergyTime;
        }
        private set {
            _lastArenaEnergyTime = value;
        }
    }
    /// <summary>
    /// The setter fires ExtentionsBought. SetPlayerData also assigns through it, so loading a save
    /// raises the event once.
    /// </summary>
    public int m_ExtentionsBought {
        get {
            return _ExtentionsBought;
        }
        private set {
            _ExtentionsBought = value;
            GetEventManager().ExtentionsBought(value);
        }
    }
    /// <summary>
    /// Requires m_RunesByType to already hold a list for the rune's type. The constructor creates
    /// lists only for RuneType values 1 to 10, and any other type makes the dictionary indexer
    /// throw KeyNotFoundException.
    /// </summary>
    void AddRune(Rune rune) {
        m_Runes.Add(rune);
        m_RunesByType[rune.RuneType].Add(rune);
    }
    /// <summary>
    /// Removes a rune by its index in m_Runes, then removes the same reference from its type list,
    /// logging an error when no list exists for that type.
    /// </summary>
    void RemoveRune(int index) {
        Rune rune = m_Runes[index];
        m_Runes.RemoveAt(index);
        List<Rune> list;
        if (m_RunesByType.TryGetValue(rune.RuneType, out list)) {
            list.Remove(rune);
        } else {
            Debug.LogError("There is no Rune TYpe for removal " + rune.RuneType);
        }
    }
    /// <summary>
    /// Returns the very list kept in m_RunesByType rather than a copy, or null for a type without a
    /// list; changing the returned list bypasses m_Runes.
    /// </summary>
    public List<Rune> GetRunesByType(RuneType type) {
        List<Rune> runes = null;
        if (m_RunesByType.TryGetValue(type, out runes)) {
            return runes;
        }
        return null;
    }
    public List<Rune> GetAllRunes() {
        return m_Runes;
    }
    /// <summary>
    /// The setter fires RegistrationTimeChanged. SetPlayerData writes _registrationTime directly,
    /// so loading does not raise the event.
    /// </summary>
    long m_RegistrationTime {
        get {
            return _registrationTime;
        }
        set {
            _registrationTime = value;
            GetEventManager().RegistrationTimeChanged(value);
        }
    }
    /// <summary>
    /// When the new value is earlier than the stored one, the gap is added to
    /// m_AccumulatedTimeMistake. For example, a stored 1000 and a new 940 add 60.
    /// AccumulatedTimeMistakeChanged is then fired with the new update time, not with the total.
    /// The value is always stored, and LastUpdateTimeChanged always fires.
    /// </summary>
    long m_LastUpdateTime {
        get {
            return _LastUpdateTime;
        }
        set {
            if (value < _LastUpdateTime) {
                m_AccumulatedTimeMistake += _LastUpdateTime - value;
                GetEventManager().AccumulatedTimeMistakeChanged(value);
            }
            _LastUpdateTime = value;
            GetEventManager().LastUpdateTimeChanged(value);
        }
    }

    public long GetLastUpdateTime() {
        return m_LastUpdateTime;
    }


    /// <summary>
    /// Idle kills give the fixed tutorial experience. Otherwise the level's win experience is
    /// scaled by the fraction of waves reached and the story scale, then rounded. For example, 100
    /// experience at wave 2 of 4 with scale 1 gives 100 * 2 / 4 * 1 = 50. A null level in any other
    /// mode gives 0.
    /// </summary>
    public int GetExpForMatch(DungeonsManager.DungeonLevel level, int wave, MonstersManager.KillMode killMode) {
        if (killMode == MonstersManager.KillMode.Idle) {
            return BasicParams.m_TutorialData.m_ExperienceForBattles;
        } else if (level != null) {
            return HelpMethods.Round(level.m_WinExperience * wave / (float)level.GetWavesCount() * MonstersManager.GetExpScaleForStory());
        }
        return 0;
    }

    #endregion
    #region RESOURCES

    /// <summary>
    /// Only proposes the next id and does not reserve it. m_LastTakenInstanceId advances only when
    /// AddNewMonster receives a larger id, so two calls with no monster added in between return the
    /// same id.
    /// </summary>
    public int RequestInstanceId() {
        return m_LastTakenInstanceId + 1;
    }

    /// <summary>
    /// Masked counts, one per ResourceType below Count; read through GetResources and written
    /// through SetResourcesPrivate.
    /// </summary>
    int[] m_ResourcesCount = new int[(int)ResourceType.Count];
    public void AddMagic(int magic) {
        ChangeResources(ResourceType.Magic, magic);
    }

    #endregion
    #region ENERGY

    //time in seconds needed to recover one point of energy
    public float GetEnergyRecoverTime() {
        return BasicParams.m_GameConstants.m_EnergyDefaultRecoverTime;
    }
    
    public float GetArenaEnergyRecoverTime() {
        return BasicParams.m_GameConstants.m_ArenaEnergyDefaultRecoverTime;
    }

    /// <summary>
    /// Elapsed in-game time since the last recovery point, measured on GameManager.m_LastRealTime
    /// and not on the UTC clock.
    /// </summary>
    float GetTimeSinceLastEnergyRecovery() {
        return GameManager.m_LastRealTime - m_LastEnergyTimeInGame;
    }
    float GetTimeSinceLastArenaEnergyRecovery() {
        return GameManager.m_LastRealTime - m_LastArenaEnergyTimeInGame;
    }
    public float GetTimeTillEnergyRecovery() {
        return GetEnergyRecoverTime() - GetTimeSinceLastEnergyRecovery();
    }
    //когда игра поставлена на паузу, на мое странное решение оно влияет. Потому я должен смещать точку отсчета
    public void ChangeTimersBecauseOfPause(float delta) {
        // Lowering the start points makes the elapsed times computed from them larger by delta.
        m_LastEnergyTimeInGame -= delta;
        m_LastArenaEnergyTimeInGame -= delta;
    }
    /// <summary>
    /// For energy and then arena energy, whole recovery periods in the elapsed in-game time are
    /// counted, capped at the missing amount. For example, with 300 s periods, 950 s elapsed and 5
    /// missing, the loop goes 950→650 (1), 650→350 (2), 350→50 (3), so 3 points are added. The
    /// clocks are then reset to now, so the leftover 50 s is not carried over.
    /// </summary>
    public void UpdatePlayerInfo(float deltaTime) {
        {
            int curEnergy = GetCurrentEnergy();
            int maxEnergy = GetMaxEnergy();
            int missingEnergy = maxEnergy - curEnergy;
            if (missingEnergy > 0) {
                float totalRecoverTime = GetEnergyRecoverTime();
                float timeSinceLastEnergyGained = GetTimeSinceLastEnergyRecovery();
                int gainedEnergy = 0;
                // The strict comparison means that exactly one full period (elapsed == 300) does
                // not yet grant a point.
                while (timeSinceLastEnergyGained > totalRecoverTime) {
                    timeSinceLastEnergyGained -= totalRecoverTime;
                    gainedEnergy++;
                    if (gainedEnergy >= missingEnergy) {
                        break;
                    }
                }
                if (gainedEnergy != 0) {
                    SetResources(ResourceType.Energy, GetResources(ResourceType.Energy) + gainedEnergy);
                    SetEnergyTimersToNow();
                }
            } else {
                // At or above the maximum, the in-game start point follows the current time, so
                // the countdown begins fresh once energy drops below the maximum.
                m_LastEnergyTimeInGame = GameManager.m_LastRealTime;
            }
        }

        {
            int curEnergy = GetCurrentArenaEnergy();
            int maxEnergy = GetMaxArenaEnergy();
            int missingEnergy = maxEnergy - curEnergy;
            if (missingEnergy > 0) {
                float totalRecoverTime = GetArenaEnergyRecoverTime();
                float timeSinceLastEnergyGained = GetTimeSinceLastArenaEnergyRecovery();
                int gainedEnergy = 0;
                while (timeSinceLastEnergyGained > totalRecoverTime) {
                    timeSinceLastEnergyGained -= totalRecoverTime;
                    gainedEnergy++;
                    if (gainedEnergy >= missingEnergy) {
                        break;
                    }
                }
                if (gainedEnergy != 0) {
                    SetResources(ResourceType.ArenaEnergy, GetResources(ResourceType.ArenaEnergy) + gainedEnergy);
                    SetArenaEnergyTimersToNow();
                }
            } else {
                m_LastArenaEnergyTimeInGame = GameManager.m_LastRealTime;
            }
        }

        #region Tutorial info

        // Only the older Tutorial object is advanced here; TutorialNew is not touched by this
        // method.
        if (m_Tutorial != null) {
            m_Tutorial.UpdateTutorial();
        }

        #endregion
    }
    /// <summary>
    /// Reports the achievement and clears both tutorial objects. Afterwards CanSaveProgress returns
    /// true, and GetCurrentDifficulty and GetCurrentLevel use the planet fields instead of the
    /// tutorial.
    /// </summary>
    public void CompleteTutorial() {
        TeldeTor.TeldeTor.ReportAchievements(ProfileContainer.AchievementType.FinishTutorial, 1, null);
        m_Tutorial = null;
        m_TutorialNew = null;
        GetEventManager().PlayerCompletedTutorial(this);
    }

    #endregion
    #region EXPERIENCE
    public bool IsReadyForLevelUp() {
        // Compares stored experience with the threshold for the current 0-based level; neither
        // this nor LevelUpPlayer changes the experience count.
        return BasicParams.GetExperienceTheNextPlayerLevel(m_PlayerLevel) <= GetResources(ResourceType.Experience);
    }
    public void LevelUpPlayer() {
        m_PlayerLevel++;
    }
    /// <summary>
    /// Clamps the gain so that stored experience never passes the next-level threshold. For
    /// example, with a threshold of 500 and 450 stored, a gain of 80 becomes 50. At the threshold
    /// the gain becomes 0 and nothing happens. A negative delta passes the Min unchanged. Storage
    /// goes through AddResources, so ResourcesChanged is not fired; sendEvent controls only
    /// PlayerEarnExperience.
    /// </summary>
    public void AddExperience(int deltaExp, bool sendEvent = true) {
        if (deltaExp != 0) {
            deltaExp = Mathf.Min(deltaExp, BasicParams.GetExperienceTheNextPlayerLevel(m_PlayerLevel) - GetResources(ResourceType.Experience)); //have a limit
            if (deltaExp != 0) {
                AddResources(ResourceType.Experience, deltaExp);
                if (sendEvent) {
                    GetEventManager().PlayerEarnExperience(this, deltaExp);
                }
                if (IsReadyForLevelUp()) {
                    GetEventManager().PlayerReadyToLevelUp(this);
                }
            }
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// Every event in this class goes through here, so m_MyGameManager must be set first, which the
    /// constructor does before anything else.
    /// </summary>
    public EventManager GetEventManager() {
        return m_MyGameManager.GetEventManager();
    }

    /// <summary>
    /// Formats what the player has against what is required, for example "30/50".
    /// </summary>
    public string GetResourceString(BasicParams.Price.OneResource res) {
        int count = GetResources(res.m_Type);
        return count + "/" + res.m_Amount.ToString();
    }
    /// <summary>
    /// Stays within 0..1 while experience arrives through AddExperience, because that method caps
    /// it at the threshold.
    /// </summary>
    public float GetExpPercentage() {
        return GetResources(ResourceType.Experience) / (float)BasicParams.GetExperienceTheNextPlayerLevel(m_PlayerLevel);
    }

    #region get/set resource

    public int GetResources(ResourceType type) {
        int t = (int)type;
        // Indices at or past Count, such as USD and EventPoint, read as 0 instead of throwing.
        return t < m_ResourcesCount.Length ? m_ResourcesCount[(int)type] ^ m_Multiple : 0;
    }

    public int[] GetRealResources() {
        // Unmasked copy of every stored count, in ResourceType order, as written to the save.
        return m_ResourcesCount.Select(res => res ^ m_Multiple).ToArray();
    }

    public int GetCurrentEnergy() {
        return GetResources(ResourceType.Energy);
    }
    public int GetCurrentArenaEnergy() {
        return GetResources(ResourceType.ArenaEnergy);
    }
    public int GetMaxEnergy() {
        // Grows linearly with the 0-based level. For example, a base of 30 and 2 per level at
        // level 5 give 40.
        return BasicParams.m_GameConstants.m_EnergyBase + BasicParams.m_GameConstants.m_EnergyPerLevel * m_PlayerLevel;
    }
    public int GetMaxArenaEnergy() {
        return BasicParams.m_GameConstants.m_MaxArenaEnergy;
    }
    /// <summary>
    /// Resets both clocks together: the UTC one for CalculateOffline after a restart and the
    /// in-game one for UpdatePlayerInfo.
    /// </summary>
    private void SetEnergyTimersToNow() {
        m_LastEnergyTime = IxvotraTime.GetUTCTime();
        m_LastEnergyTimeInGame = GameManager.m_LastRealTime;
    }
    private void SetArenaEnergyTimersToNow() {
        m_LastArenaEnergyTime = IxvotraTime.GetUTCTime();
        m_LastArenaEnergyTimeInGame = GameManager.m_LastRealTime;
    }

    /// <summary>
    /// drop.m_Resources is indexed by ResourceType value, and only positive entries are applied,
    /// through ChangeResources, so events fire and experience is not capped as it is in
    /// AddExperience. A dropped monster is summoned at Common quality and written back into
    /// drop.m_MyMonster. A rune refused for lack of storage marks the drop cancelled and clears
    /// drop.m_Rune, which callers read.
    /// </summary>
    public void AddDropFromLevel(DungeonsManager.DungeonLevel.LevelDrop drop) {
        
        for (int t = 0; t < drop.m_Resources.Length; t++) {
            if (drop.m_Resources[t] > 0) {
                ChangeResources((ResourceType)t, drop.m_Resources[t]);
            }
        }

        if (drop.m_Monster != null) {
            Monster monster = MonstersManager.GetMonsterByName(drop.m_Monster);
            SummonHero(monster, GeneralQuality.Common, out drop.m_MyMonster);
        }

        if (drop.m_Rune != null) {
            if (AddRuneFromOutside(drop.m_Rune) != IxvotraErrors.NoError) {
                drop.m_CancelledDrop = true;
                drop.m_Rune = null;
            }
        }
    }
    /// <summary>
    /// Writes straight to storage: no ResourcesChanged event and no energy-clock handling, unlike
    /// ChangeResources.
    /// </summary>
    public void AddResources(ResourceType type, int delta) {
        int newCount = GetResources(type) + delta;
        SetResourcesPrivate(type, newCount);
    }
    /// <summary>
    /// A Test count of -1 makes IsResourcesEnough return false for every check from then on, so
    /// every purchase that checks first is refused.
    /// </summary>
    void MarkTestResources() {
        Debug.LogError("test!");
        SetResources(ResourceType.Test, -1);
    }
    /// <summary>
    /// At 100000 gems or 100000000 magic the value is reported through analytics, the profile is
    /// marked in Test, and a negative count from [-2·count + 1, -count] is stored instead. For
    /// example, 150000 gems are stored as somewhere between -299999 and -150000. Every other type
    /// is stored as given, masked.
    /// </summary>
    private void SetResourcesPrivate(ResourceType type, int count) {
        switch (type) {
            case ResourceType.Gems:
                if (count >= 100000) {
                    AnalyticsEvents.m_Instance.CheaterGems(this, count);
                    MarkTestResources();
                    count = -Random.Range(count, count * 2);
                }
                break;
            case ResourceType.Magic:
                if (count >= 100000000) {
                    AnalyticsEvents.m_Instance.CheaterMagic(this, count);
                    MarkTestResources();
                    count = -Random.Range(count, count * 2);
                }
                break;
            default: break;
        }
        m_ResourcesCount[(int)type] = count ^ m_Multiple;
    }
    /// <summary>
    /// works only with common resources
    /// </summary>
    public void SetResources(ResourceType type, int count) {
        if ((int)type >= m_ResourcesCount.Length) {
            return;
        }
        int actualCount = GetResources(type);
        if (actualCount != count) {
            if (type == ResourceType.Energy) {
                int maxEnergy = GetMaxEnergy();
                if (GetResources(type) >= maxEnergy && count < maxEnergy) {
                    SetEnergyTimersToNow();
                }
            } else if (type == ResourceType.ArenaEnergy) {
                int maxEnergy = GetMaxArenaEnergy();
                if (GetResources(type) >= maxEnergy && count < maxEnergy) {
                    SetArenaEnergyTimersToNow();
                }
            }

            int delta = count - actualCount;
            SetResourcesPrivate(type, count);
            m_MyGameManager.GetEventManager().ResourcesChanged(type, this, delta);
        }
    }
    /// <summary>
    /// Read-modify-write through SetResources; a negative delta spends. Nothing here stops the
    /// count going below zero, so callers check IsResourcesEnough first.
    /// </summary>
    public void ChangeResources(ResourceType type, int delta) {
        SetResources(type, GetResources(type) + delta);
    }

    /// <summary>
    /// Relies on the element values being contiguous from Elem_Fire (4) to Elem_Magic (10).
    /// </summary>
    public static bool IsElementResource(ResourceType type) {
        return type >= ResourceType.Elem_Fire && type <= ResourceType.Elem_Magic;
    }

    public bool IsResourcesEnoughForArena() {
        return IsResourcesEnough(m_ArenaPrice, 1) == IxvotraErrors.NoError;
    }

    /// <summary>
    /// One arena energy per arena entry; the same Price instance is used for every check and
    /// payment.
    /// </summary>
    BasicParams.Price m_ArenaPrice = new BasicParams.Price(ResourceType.ArenaEnergy, 1);
    public void TakeResourcesForArena() {
        TakeResources(m_ArenaPrice, 1);
    }

    #region IS_RES_ENOUGH

    /// <summary>
    /// Every amount is multiplied by scale, so 10 summons at 5 scrolls each need 50. The error
    /// returned belongs to the first insufficient resource in list order, and a price with no
    /// entries passes.
    /// </summary>
    public IxvotraErrors IsResourcesEnough(BasicParams.Price price, int scale = 1) {
        for (int t = 0; t < price.m_Resourses.Count; t++) {
            if (!IsResourcesEnough(price.m_Resourses[t], scale)) {
                return GetErrIfNotEnoughResources(price.m_Resourses[t].m_Type);
            }
        }
        return IxvotraErrors.NoError;
    }

    public bool IsResourcesEnough(BasicParams.Price.OneResource price, int scale = 1) {
        return IsResourcesEnough(price.m_Type, price.m_Amount, scale);
    }

    /// <summary>
    /// A negative Test count refuses every check before the amount is even looked at.
    /// </summary>
    public bool IsResourcesEnough(ResourceType type, int amount, int scale = 1) {
        if (GetResources(ResourceType.Test) < 0) {
            return false;
        }
        return GetResources(type) >= amount * scale;
    }

    /// <summary>
    /// All ten scroll types share one error; ArenaEnergy and any other unlisted type fall back to
    /// the generic NotEnoughResources.
    /// </summary>
    IxvotraErrors GetErrIfNotEnoughResources(ResourceType type) {
        switch (type) {
            case ResourceType.Gems: return IxvotraErrors.NotEnoughGems;
            case ResourceType.Magic: return IxvotraErrors.NotEnoughMagic;
            case ResourceType.CommonScroll: 
            case ResourceType.MagicScroll: 
            case ResourceType.EpicScroll: 
            case ResourceType.FireScroll: 
            case ResourceType.WaterScroll: 
            case ResourceType.AirScroll: 
            case ResourceType.EarthScroll: 
            case ResourceType.DarkAndLightScroll: 
            case ResourceType.LightScroll: 
            case ResourceType.DarkScroll: 
                return IxvotraErrors.NotEnoughScrolls; 
            case ResourceType.Energy: return IxvotraErrors.NotEnoughEnergy;
            default: return IxvotraErrors.NotEnoughResources;
        }
    }
    #endregion
    #region TAKE_RES
    /// <summary>
    /// Takes every listed amount with no sufficiency check; public callers reach it through
    /// TryToTakeResources or after their own IsResourcesEnough call.
    /// </summary>
    void TakeResources(BasicParams.Price price, int scale = 1) {
        for (int t = 0; t < price.m_Resourses.Count; t++) {
            TakeResources(price.m_Resourses[t].m_Type, price.m_Resourses[t].m_Amount, scale);
        }
    }

    public void TakeResources(ResourceType type, int amount, int scale = 1) {
        ChangeResources(type, -amount * scale);
    }
    #endregion

    /// <summary>
    /// A null list is accepted and does nothing; each item applies itself to this player.
    /// </summary>
    public void GiveItems(List<BasicParams.Item> items) {
        if (items != null) {
            for (int i = 0; i < items.Count; i++) {
                items[i].GiveToPlayer(this);
            }
        }
    }

    public void GiveResources(BasicParams.Price price) {
        GiveResources(price.m_Resourses);
    }
    public void GiveResources(List<BasicParams.Price.OneResource> resources) {
        for (int i = 0; i < resources.Count; i++) {
            GiveResources(resources[i]);
        }
    }
    /// <summary>
    /// Experience goes through AddExperience, so it is capped and can fire the ready-to-level-up
    /// event; all other types go through ChangeResources.
    /// </summary>
    public void GiveResources(BasicParams.Price.OneResource price) {
        if (price.m_Type == ResourceType.Experience) {
            AddExperience(price.m_Amount);
        } else {
            ChangeResources(price.m_Type, price.m_Amount);
        }
    }
    /// <summary>
    /// Adds a full maximum on top of the current amount, so the result can go past the maximum; for
    /// example, 5 of 40 energy becomes 45. Types other than the two energies return
    /// WrongResourceType.
    /// </summary>
    public IxvotraErrors SetFullResources(ResourceType type) {
        switch (type) {
            case ResourceType.Energy:
                SetResources(type, GetResources(type) + GetMaxEnergy());
                break;
            case ResourceType.ArenaEnergy:
                SetResources(type, GetResources(type) + GetMaxArenaEnergy());
                break;
            default: return IxvotraErrors.WrongResourceType;
        }
        return IxvotraErrors.NoError;
    }

    #endregion
    #region MONSTERS

    #region ADD NEW MONSTER
    /// <summary>
    /// Orders by higher grade first, then higher level, then name through culture-sensitive
    /// String.Compare. For example, a grade 5 monster at level 1 sorts before a grade 4 monster at
    /// level 30.
    /// </summary>
    int CompareMonsters(MyMonster m1, MyMonster m2) {
        if (m1.m_Grade == m2.m_Grade) {
            if (m1.m_Level == m2.m_Level) {
                return String.Compare(m1.GetName(), m2.GetName());
            }
            return m1.m_Level < m2.m_Level ? 1 : -1;
        }
        return m1.m_Grade < m2.m_Grade ? 1 : -1;
    }
    void SortAllMonsters() {
        m_SortedListOfMonsters.Sort(delegate (MyMonster x, MyMonster y) {
            return CompareMonsters(x, y);
        });
    }
    /// <summary>
    /// Dictionary.Add throws on a duplicate id. m_LastTakenInstanceId climbs to the highest id ever
    /// added. Bulk loading passes sort = false and leaves the single sort to DataWasLoaded.
    /// </summary>
    void AddNewMonster(int id, MyMonster m, bool sort = true) {
        m_MyMonsters.Add(id, m);
        m_SortedListOfMonsters.Add(m);
        if (m_LastTakenInstanceId < id) {
            m_LastTakenInstanceId = id;
        }
        if (sort) {
            SortAllMonsters();
        }
    }
    #endregion
    #region HERO SUMMONING
    /// <summary>
    /// Checks the whole price before taking any of it, so a refused price takes nothing.
    /// </summary>
    public IxvotraErrors TryToTakeResources(BasicParams.Price price) {
        IxvotraErrors err = IsResourcesEnough(price);
        if (err != IxvotraErrors.NoError) {
            return err;
        }
        TakeResources(price);
        return IxvotraErrors.NoError;
    }
    public IxvotraErrors TryToTakeResource(ResourceType type, int amount) {
        if (!IsResourcesEnough(type, amount)) {
            return GetErrIfNotEnoughResources(type);
        }
        TakeResources(type, amount);
        return IxvotraErrors.NoError;
    }
    /// <summary>
    /// Shared scratch list handed to the summon events and cleared on the next summon, so listeners
    /// must copy it if they need it later.
    /// </summary>
    List<MyMonster> summonMonsters = new List<MyMonster>(10);

    /// <summary>
    /// Checks the price multiplied by count, then capacity. For example, 48 owned monsters with 50
    /// slots and a count of 3 is refused. The price is taken before the loop and the list is
    /// re-sorted after each monster. If PerformSummon returns null, the method returns
    /// NoSuchMonster; monsters already added in this batch stay, and the price stays taken.
    /// </summary>
    public IxvotraErrors SummonHero(BasicParams.SummonClass.Summon summon, int count) {
        IxvotraErrors err = IsResourcesEnough(summon.m_Price, count);
        if (err != IxvotraErrors.NoError) {
            return err;
        }
        if (m_AvailableSlots < m_MyMonsters.Count + count) {
            return IxvotraErrors.NotEnoughSlotsForHeroes;
        }
        TakeResources(summon.m_Price, count);
        summonMonsters.Clear();
        for (int t = 0; t < count; t++) {
            MyMonster m = summon.PerformSummon(this);
            if (m == null) {
                return IxvotraErrors.NoSuchMonster;
            }
            AddNewMonster(m.m_InstanceId, m, true);
            summonMonsters.Add(m);
        }
        GetEventManager().NewScrollMonsterWasSummoned(summonMonsters, summon);
        return IxvotraErrors.NoError;
    }
    /// <summary>
    /// Creates a monster from explicit parameters with no price or capacity check; it gets the next
    /// instance id and fires NewMonsterWasSummoned.
    /// </summary>
    public IxvotraErrors SummonHero(string name, int grade, int level, GeneralQuality quality, out MyMonster monster) {
        monster = MyMonster.CreateMonster(name, grade, level, quality, RequestInstanceId(), this);
        AddNewMonster(monster.m_InstanceId, monster);
        summonMonsters.Clear();
        summonMonsters.Add(monster);
        GetEventManager().NewMonsterWasSummoned(summonMonsters);
        return IxvotraErrors.NoError;
    }
    /// <summary>
    /// Like the overload above, but the monster is built from a Monster template; level drops and
    /// MakeNewProfile-style grants have no cost or slot limit here.
    /// </summary>
    public IxvotraErrors SummonHero(Monster m, GeneralQuality quality, out MyMonster monster) {
        monster = MyMonster.SummonMonster(m, RequestInstanceId(), quality, this);
        AddNewMonster(monster.m_InstanceId, monster);
        summonMonsters.Clear();
        summonMonsters.Add(monster);
        GetEventManager().NewMonsterWasSummoned(summonMonsters);
        return IxvotraErrors.NoError;
    }
    #endregion
    #region HERO EVOlUTION
    /// <summary>
    /// The target must be the exact instance stored under its id. Each material must be owned as
    /// that exact instance, have the target's grade, appear once, differ from the target and not
    /// sit in an active slot. Their number must equal GetAmountOfMonstersToEvolve. Only then is the
    /// price charged, the start event fired, the materials removed and the target evolved, in that
    /// order.
    /// </summary>
    public IxvotraErrors EvolveHero(MyMonster monster, List<MyMonster> materialMonsters) {
        MyMonster curMonster;
        if (!m_MyMonsters.TryGetValue(monster.m_InstanceId, out curMonster)) {
            return IxvotraErrors.NoSuchMonster;
        }
        if (curMonster != monster) {
            return IxvotraErrors.WrongMonster;
        }

        if (!monster.IsReadyForEvolution()) {
            return IxvotraErrors.MonsterCantBeEvolved;
        }

        for (int t = 0; t < materialMonsters.Count; t++) {
            if (!m_MyMonsters.TryGetValue(materialMonsters[t].m_InstanceId, out curMonster)) {
                return IxvotraErrors.NoSuchMonster;
            }
            if (curMonster != materialMonsters[t]) {
                return IxvotraErrors.WrongMonster;
            }
            if (curMonster.m_Grade != monster.m_Grade) {
                return IxvotraErrors.WrongGradeOfMonster;
            }
            for (int m = t + 1; m < materialMonsters.Count; m++) {
                if (materialMonsters[t] == materialMonsters[m]) {
                    return IxvotraErrors.TheSameMonster;
                }
            }
            if (materialMonsters[t] == monster) {
                return IxvotraErrors.TheSameMonster;
            }
            for (int m = 0; m < m_ActivatedMonsters.Length; m++) {
                if (m_ActivatedMonsters[m] == curMonster) {
                    return IxvotraErrors.CantUseActviveMonster;
                }
            }
        }
        int need = MonstersManager.GetAmountOfMonstersToEvolve(monster.m_Grade);
        if (materialMonsters.Count != need) {
            return materialMonsters.Count < need ? IxvotraErrors.NotEnoughMonsters : IxvotraErrors.TooManyMonsters;
        }

        BasicParams.Price price = MonstersManager.GetEvolvePrice(monster.m_Grade);
        IxvotraErrors err = TryToTakeResources(price);
        if (err != IxvotraErrors.NoError) {
            return err;
        }

        GetEventManager().MonsterStartedToEvolve(monster);
        RemoveMaterialMonsters(materialMonsters);
        monster.Evolve();
        return IxvotraErrors.NoError;
    }
    /// <summary>
    /// The resource check comes before the already-awakened check, so a poor player sees the
    /// resource error first; the price is taken only after both pass.
    /// </summary>
    public IxvotraErrors AwakeHero(MyMonster monster) {
        BasicParams.Price price = MonstersManager.GetAwakePrice(monster.m_Monster);
        IxvotraErrors err = IsResourcesEnough(price);
        if (err != IxvotraErrors.NoError) {
            return err;
        }
        if (monster.IsAwakened()) {
            return IxvotraErrors.MonsterIsAlreadyAwakened;
        }
        TakeResources(price);
        monster.AwakeMonsterConfirmed();
        return IxvotraErrors.NoError;
    }
    /// <summary>
    /// Each material is taken out of its team slot, which also tells the game manager and fires a
    /// deactivation event, then returned with ReturnClass and removed from both collections. One
    /// MonstersWereRemoved event covers all of them, and its list still holds the removed monsters.
    /// </summary>
    void RemoveMaterialMonsters(List<MyMonster> materialMonsters) {
        for (int l = 0; l < materialMonsters.Count; l++) {
            MyMonster mon = materialMonsters[l];
            DeactivateMonster(mon);
            mon.ReturnClass();
            m_SortedListOfMonsters.Remove(mon);
            m_MyMonsters.Remove(mon.m_InstanceId);
        }
        GetEventManager().MonstersWereRemoved(materialMonsters);
        SortAllMonsters();
    }
    #endregion
    #region RUNES

    /// <summary>
    /// Refused once storage reaches MAX_RUNES; for example, with 500 stored runes nothing is added.
    /// </summary>
    public IxvotraErrors AddRuneFromOutside(Rune rune) {
        if (m_Runes.Count >= MAX_RUNES) {
            return IxvotraErrors.RunesStorageIsFull;
        }
        AddRune(rune);
        GetEventManager().OnRuneWasAdded(this, rune);
        return IxvotraErrors.NoError;
    }
    public bool HasSpaceInRuneStorage() {
        return m_Runes.Count < MAX_RUNES;
    }
    /// <summary>
    /// The slot is in the numbering that MyMonster.TakeOffRune expects; the public overload
    /// converts into it. The storage check comes before the monster is asked, so a full storage
    /// leaves the rune equipped.
    /// </summary>
    IxvotraErrors TakeOffRune(int slot, MyMonster monster) {
        if (m_Runes.Count >= MAX_RUNES) {
            return IxvotraErrors.RunesStorageIsFull;
        }
        IxvotraErrors err = monster.CanTakeOffRune(slot);
        if (err != IxvotraErrors.NoError) {
            return err;
        }
        Rune rune = monster.TakeOffRune(slot);
        if (rune == null) {
            return IxvotraErrors.NoRuneInThisSlot;
        }
        AddRune(rune);
        GetEventManager().OnRuneTakenOff(this, monster, rune);
        return IxvotraErrors.NoError;
    }
    /// <summary>
    /// GetRuneSlot returns -1 for a rune the monster does not wear. The take-off price depends on
    /// the rune's grade and is paid before the slot overload runs, so if the monster then refuses,
    /// the payment is kept.
    /// </summary>
    public IxvotraErrors TakeOffRune(Rune rune, MyMonster monster) {
        int i = monster.GetRuneSlot(rune);
        if (i == -1) {
            return IxvotraErrors.ThisRuneIsNotActive;
        }
        BasicParams.Price price = BasicParams.GetRunesInfo().GetTakeOffPrice(rune.Grade);
        if (price == null) {
            return IxvotraErrors.NoTakeOffRunePrice;
        }
        if (m_Runes.Count >= MAX_RUNES) {
            return IxvotraErrors.RunesStorageIsFull;
        }
        IxvotraErrors err = TryToTakeResources(price);
        if (err != IxvotraErrors.NoError) {
            return err;
        }
        //всему виной этот момент - я предполагял одинаковое количество слотов активного и пассивного урона
        //на деле это не так, но зато они первый && последний
        i++;
        return TakeOffRune(i, monster);
    }
    /// <summary>
    /// No checks here: the monster wears the rune, then the rune is removed from storage by
    /// reference if it is there. A rune that was not in storage is simply equipped.
    /// </summary>
    public IxvotraErrors PutOnRune(Rune rune, MyMonster monster) {
        monster.PutOnRune(rune, true);
        for (int m = 0; m < m_Runes.Count; m++) {
            if (m_Runes[m] == rune) {
                RemoveRune(m);
                break;
            }
        }
        GetEventManager().OnRunePutOn(this, monster, rune);
        return IxvotraErrors.NoError;
    }
    /// <summary>
    /// Price and chance come from the rune's current level, and a null entry means the rune is at
    /// maximum level. Resources are taken before rune.LevelUp is called with the saved drop
    /// chances, so a LevelUp error leaves the price taken. The monster may be null for a rune lying
    /// in storage.
    /// </summary>
    public IxvotraErrors UpgradeRune(MyMonster monster, Rune rune) {
        BasicParams.RunesInfo.LevelUpsInfo.LevelUpInfo info = BasicParams.GetRunesInfo().GetLevelUpsInfo().GetLevelUpInfo(rune.Level);
        if (info == null) {
            return IxvotraErrors.MaxRuneLevel;
        }
        BasicParams.Price price = info.GetPrice(rune.Grade);
        float chance = info.Chance;
        IxvotraErrors err = TryToTakeResources(price);
        if (err != IxvotraErrors.NoError) {
            return err;
        }
        err = rune.LevelUp(m_SavedDropChances);
        if (err != IxvotraErrors.NoError) {
            return err;
        }
        if (monster != null) {
            monster.MonsterRuneWasUpgraded();
        }
        GetEventManager().OnRuneWasUpgraded(this, monster, rune);
        return IxvotraErrors.NoError;
    }
    /// <summary>
    /// Only runes in storage can be sold; an equipped rune is not in m_Runes and gives NoSuchRune.
    /// The selling price is added as magic before the rune is removed.
    /// </summary>
    public IxvotraErrors SellRune(Rune rune) {
        for (int m = 0; m < m_Runes.Count; m++) {
            if (m_Runes[m] == rune) {
                int m_Magic = rune.GetSellingPrice();
                ChangeResources(ResourceType.Magic, m_Magic);
                RemoveRune(m);
                GetEventManager().OnRuneWasSold(this, rune);
                return IxvotraErrors.NoError;
            }
        }
        return IxvotraErrors.NoSuchRune;
    }
    #endregion

    #region HERO POWER UP
    /// <summary>
    /// Same ownership, uniqueness, non-target and not-active checks as evolving, but materials may
    /// have any grade and at least one is needed. A target at its grade's maximum level is refused.
    /// The experience of every material is summed and the price is the sum of one price per
    /// material. For example, three materials add three GetPowerUpPrice results. The experience is
    /// applied before the materials are removed, and the follow-up event carries the previous level
    /// and the material count.
    /// </summary>
    public IxvotraErrors PowerUpHero(MyMonster monster, List<MyMonster> materialMonsters) {
        //чекаю, какие монстры были переданы 

        MyMonster curMonster;
        if (!m_MyMonsters.TryGetValue(monster.m_InstanceId, out curMonster)) {
            return IxvotraErrors.NoSuchMonster;
        }
        if (curMonster != monster) {
            return IxvotraErrors.WrongMonster;
        }
        if (materialMonsters.Count == 0) {
            return IxvotraErrors.NotEnoughMonsters;
        }

        int prevLevel = monster.m_Level;
        if (monster.m_Level == MonstersManager.GetMaxLevelForGrade(monster.m_Grade)) {
            return IxvotraErrors.MonsterIsAlreadyAtMaxLevel;
        }
        int totalExp = 0;
        for (int t = 0; t < materialMonsters.Count; t++) {
            if (!m_MyMonsters.TryGetValue(materialMonsters[t].m_InstanceId, out curMonster)) {
                return IxvotraErrors.NoSuchMonster;
            }
            if (curMonster != materialMonsters[t]) {
                return IxvotraErrors.WrongMonster;
            }
            for (int m = t + 1; m < materialMonsters.Count; m++) {
                if (materialMonsters[t] == materialMonsters[m]) {
                    return IxvotraErrors.TheSameMonster;
                }
            }
            if (materialMonsters[t] == monster) {
                return IxvotraErrors.TheSameMonster;
            }
            for (int m = 0; m < m_ActivatedMonsters.Length; m++) {
                if (m_ActivatedMonsters[m] == curMonster) {
                    return IxvotraErrors.CantUseActviveMonster;
                }
            }
            int exp = MonstersManager.GetExpForMonsterAsMaterial(materialMonsters[t]);
            totalExp += exp;
        }
        BasicParams.Price price = new BasicParams.Price();
        for (int t = 0; t < materialMonsters.Count; t++) {
            BasicParams.Price one = MonstersManager.GetPowerUpPrice(monster.m_Grade, materialMonsters[t].m_Grade);
            price.AddPrice(one);
        }
        IxvotraErrors err = TryToTakeResources(price);
        if (err != IxvotraErrors.NoError) {
            return err;
        }
        GetEventManager().MonsterStartedToPowerUp(monster);
        monster.AddExperience(totalExp);
        RemoveMaterialMonsters(materialMonsters);
        GetEventManager().MonsterPowerUpWithPreviousState(monster, prevLevel, materialMonsters.Count);
        m_MyGameManager.GetBattleManager().UpdateLastExperience();
        return IxvotraErrors.NoError;
    }
    #endregion
    #endregion

    /// <summary>
    /// Capacity depends only on the count of purchased expansions, through BasicParams.
    /// </summary>
    void CalculateAvailableSlots() {
        m_AvailableSlots = BasicParams.GetSlotsForExtentions(m_ExtentionsBought);
    }
    /// <summary>
    /// The caller supplies the price. The counter goes up through its setter, which fires an event,
    /// and capacity is recomputed before PlayerBoughtSlotsExpansion is fired.
    /// </summary>
    public IxvotraErrors PurchaseSlotExpansion(BasicParams.Price price) {
        IxvotraErrors err = TryToTakeResources(price);
        if (err != IxvotraErrors.NoError) {
            return err;
        }
        m_ExtentionsBought++;
        CalculateAvailableSlots();
        GetEventManager().PlayerBoughtSlotsExpansion(this);
        return IxvotraErrors.NoError;
    }

    #region INITIALIZATION

    /// <summary>
    /// m_MyGameManager is assigned first because every later step reaches the EventManager through
    /// it. Rune lists are created for RuneType values 1 to 10. m_Runes stays null until
    /// MakeNewProfile or SetPlayerData runs, so rune methods need one of them first.
    /// </summary>
    public PlayerInfo(GameManager manager) {
        m_MyGameManager = manager;
        m_MyMonsters = new Dictionary<int, MyMonster>();
        m_SavedDropChances = new SavedDropChances();
        m_SavedDropChances.SetPlayerInfo(this);
        m_GlobalStatistics = new GlobalStatistics(GetEventManager());
        m_PlayerQuests = new PlayerQuests(this);
        GetEventManager().AddDayChangedListener(DayHasChanged);
        GetEventManager().AddProductWasBoughtListener(OnProductWasBought);
        GetEventManager().AddPurhaseFailedValidationListener(OnPurchaseFailedValidation);
        for (int t = 1; t < 11; t++) {
            m_RunesByType.Add((RuneType)t, new List<Rune>());
        }
    }

    /// <summary>
    /// Sets level 0 and, through the packing described at SetPlayerPlanet, 11 means planet 1 with
    /// difficulty 1, at planet level 1. Private setters are used, so no events fire for these.
    /// </summary>
    public void MakeNewProfile() {

        SetLevelPrivate(0);

        // Tutorial planet
        SetPlayerPlanetPrivate(11);
        SetPlayerPlanetLevelPrivate(1);

        if (m_LastLevelUpTime == 0) {
            m_LastLevelUpTime = IxvotraTime.GetUTCTime();
        }
        /* GIVE RESOURCES AT THE BEGINNING */
        PlayerPrefsHelper.ClearPrefs();

        // Passing null starts statistics and quests empty for the new profile.
        m_GlobalStatistics.LoadStatistics(null);
        m_PlayerQuests.SetData(null);
        m_Runes = new List<Rune>();
        
        //giving default monsters
        DungeonsManager.DungeonWave savedMonsters = BasicParams.m_TutorialData.GetMyInitialMonsters();
        // Initial monsters get instance ids 1, 2, … and fill team slots from the last one
        // backwards: the first goes into slot 4 and the second into slot 3. At most
        // MaxActiveMonsters of them fit.
        for (int i = 0; i < savedMonsters.m_DungeonMonsters.Count; i++) {
            MyMonster mon = MyMonster.SummonMonster(MonstersManager.GetMonsterByName(savedMonsters.m_DungeonMonsters[i].m_Name), i + 1, savedMonsters.m_DungeonMonsters[i].m_Quality, this);
            AddNewMonster(mon.m_InstanceId, mon, false);
            m_ActivatedMonsters[MaxActiveMonsters - i - 1] = mon;
        }

        // The tutorial data's array must have at least Count entries. Values are stored through
        // SetResourcesPrivate, so no ResourcesChanged events fire, but the gem and magic limits
        // still apply.
        int[] resources = BasicParams.m_TutorialData.m_InitialResources;
        for (int i = 0; i < m_ResourcesCount.Length; i++) {
            SetResourcesPrivate((ResourceType)i, resources[i]);
        }
        m_ExtentionsBought = 0;

        m_RegistrationTime = IxvotraTime.GetUTCTime();

        // The event container must exist before CheckEvents, which reads its Events list.
        m_PlayerEvents = new PlayerEvents();
        CheckEvents();

        AnalyticsEvents.m_Instance.SendCustomEvent("NewPlayer");
        
        DataWasLoaded();
    }

    public bool DoINeedTutorial() {
        return TutorialNew.DoINeedTutorial(m_LastTutorialPhase);
    }
    /// <summary>
    /// Creates TutorialNew when the saved phase still needs it, sorts once after bulk adds,
    /// computes capacity, and only then announces the loaded player and its monsters.
    /// </summary>
    void DataWasLoaded() {
        if (DoINeedTutorial()) {
            m_TutorialNew = new TutorialNew(this);
        }

        SortAllMonsters();

        CalculateAvailableSlots();
        
        GetEventManager().PlayerWasLoaded(this);
        GetEventManager().MonstersUpdate(this);
    }
    #endregion

    /// <summary>
    /// Counterpart of OnProductWasBought: every product of a bundle whose purchase failed
    /// validation is taken back.
    /// </summary>
    private void OnPurchaseFailedValidation(ShopParameters.BundleInApps bundle, PlayerInfo info, string error) {
        for (int i = 0; i < bundle.m_Products.Count; i++) {
            bundle.m_Products[i].TakeProductFromPlayer(this);
        }
    }

    private void OnProductWasBought(ShopParameters.BundleInApps bundle, PlayerInfo info) {
        for (int i = 0; i < bundle.m_Products.Count; i++) {
            bundle.m_Products[i].GiveProductToPlayer(this);
        }
        CheckProductEvent(bundle);
    }

    /// <summary>
    /// Needs the event container and an event name on the bundle. A Local event with that exact
    /// name is started, or extended if the player already has it; a missing one only logs a
    /// warning.
    /// </summary>
    private void CheckProductEvent(ShopParameters.BundleInApps bundle) {
        if (m_PlayerEvents == null) {
            return;
        }
        if (!bundle.HasEvent()) {
            return;
        }
        string eventname = bundle.GetEventName();
        GameEventInfo inf = m_MyGameManager.GetGameEventsManager().GetEvents().FirstOrDefault(e => e.GameEventVisibility == GameEventVisibility.Local && String.Equals(e.EventName, eventname));
        if (inf == null) {
            Debug.LogWarning("CheckProductEvent: no bundle inapp event " + bundle.m_ProductBundleId + " => " + eventname);
            return;
        }
        StartLocalEvent(inf);
    }

    #region DAYS SENDING
    /// <summary>
    /// Logs every call at error level. Only a real day change updates the stored day, refreshes
    /// daily quests and re-checks events.
    /// </summary>
    private void DayHasChanged(int newDay) {
        Debug.LogError("DayHasChanged: " + m_LastLoginDay + " => " + newDay);
        if (m_LastLoginDay != newDay) {
            m_LastLoginDay = newDay;
            m_PlayerQuests.UpdateDailyQuests();
            CheckEvents();
        }
    }

    /// <summary>
    /// SetData calls this last, so a save from an earlier day refreshes quests and events right
    /// after loading.
    /// </summary>
    void CheckDay() {
        int now = IxvotraTime.GetCurrentDay();
        if (m_LastLoginDay != now) {
            DayHasChanged(now);
        }
    }
    #endregion

    #region GETTERS

    /// <summary>
    /// Returns the live dictionary; removing from it directly leaves m_SortedListOfMonsters out of
    /// step.
    /// </summary>
    public Dictionary<int, MyMonster> GetAllMonsters() {
        return m_MyMonsters;
    }

    public List<MonsterOnTheField> GetMyTeamMonsters() {
        return m_MyGameManager.GetMyTeamMonsters();
    }

    public List<MonsterOnTheField> GetMyEnemyTeamMonsters() {
        return m_MyGameManager.GetMyEnemyTeamMonsters();
    }

    public GameManager GetGameManager() {
        return m_MyGameManager;
    }
    public PlayerEvents GetPlayerActiveEvents() {
        return m_PlayerEvents;
    }
    /// <summary>
    /// Filters top-level events only. Unlike the overload below, it ignores AreEventsActive and
    /// needs m_PlayerEvents to be set.
    /// </summary>
    public List<PlayerEvent> GetPlayerActiveEvents(GameEventType type, GameEventVisibility vis) {
        return m_PlayerEvents.Events.FindAll(ev => ev.Info.GameEventType == type && ev.Info.GameEventVisibility == vis);
    }
    /// <summary>
    /// Returns an empty list while AreEventsActive is false. A Complex event contributes its active
    /// sub-events of the requested type rather than itself; for example, a Complex event with two
    /// matching sub-events adds both. Any other event is added when its own type matches.
    /// </summary>
    public List<PlayerEvent> GetPlayerActiveEvents(GameEventType type) {
        List<PlayerEvent> playerEvents = new List<PlayerEvent>();
        if (!AreEventsActive()) {
            return playerEvents;
        }
        for (int i = 0; i < m_PlayerEvents.Events.Count; i++) {
            PlayerEvent ev = m_PlayerEvents.Events[i];
            switch (m_PlayerEvents.Events[i].GameEventType) {
                case GameEventType.Complex:
                    ComplexEvent complexEvent = (ComplexEvent)ev;
                    List<PlayerEvent> found = complexEvent.ActiveEvents.FindAll(ev1 => ev1.Info.GameEventType == type);
                    if (found.Count > 0) {
                        playerEvents.AddRange(found);
                    }
                    break;
                default:
                    if (ev.GameEventType == type) {
                        playerEvents.Add(ev);
                    }
                    break;
            }
        }
        return playerEvents;
    }

    public GlobalStatistics GetGlobalStatistics() {
        return m_GlobalStatistics;
    }
    #endregion
    #region ACTIVATION

    /// <summary>
    /// Compares by reference, so a different instance with the same id is not counted as active.
    /// </summary>
    public bool IsMonsterActive(MyMonster monster) {
        for (int m = 0; m < m_ActivatedMonsters.Length; m++) {
            if (m_ActivatedMonsters[m] == monster) {
                return true;
            }
        }
        return false;
    }

    public int GetAtiveMonstersCount() {
        int amount = 0;
        for (int a = 0; a < m_ActivatedMonsters.Length; a++) {
            if (m_ActivatedMonsters[a] != null) {
                amount++;
            }
        }
        return amount;
    }

    //деактивация мб вызась при двойном нажатии на кнопку сражения и по логике не выбранный монстр становится активным
    //при каждом нажатии на кнопку сражения
    public void DeactivateMonster(MyMonster monster) {
        for (int m = 0; m < m_ActivatedMonsters.Length; m++) {
            if (m_ActivatedMonsters[m] == monster) {
                m_ActivatedMonsters[m] = null;
                m_MyGameManager.ChangeMonster(0, m, null);
                GetEventManager().MyMonsterWasDeactivated(monster);
                return;
            }
        }
    }
    /// <summary>
    /// Checks run in order: the slot fits the array, the monster is not already in any slot, and
    /// the current game mode allows activation.
    /// </summary>
    public IxvotraErrors CanActivateMonster(MyMonster monster, int slot)
    {
        if (slot >= m_ActivatedMonsters.Length)
        {
            return IxvotraErrors.BadSlotForActivation;
        }
        if (IsMonsterActive(monster))
        {
            return IxvotraErrors.MonsterIsAlreadyActive;
        }
        if (!GameManager.CanActivateMonster(m_MyGameManager.m_GameMode))
        {
            return IxvotraErrors.CantActivateMonsterNow;
        }

        return IxvotraErrors.NoError;
    }

    /// <summary>
    /// Replaces whatever sat in the slot, and the previous occupant gets a deactivation event. A
    /// monster already active is refused, so moving a monster between slots means deactivating it
    /// first.
    /// </summary>
    public IxvotraErrors ActivateMonster(MyMonster monster, int slot) {
        IxvotraErrors err = CanActivateMonster(monster, slot);

        if (err == IxvotraErrors.NoError)
        {
            MyMonster lastMon = m_ActivatedMonsters[slot];
            m_ActivatedMonsters[slot] = monster;
            m_MyGameManager.ChangeMonster(0, slot, monster);
            if (lastMon != null)
            {
                GetEventManager().MyMonsterWasDeactivated(lastMon);
            }
            if (monster != null)
            {
                GetEventManager().MyMonsterWasActivated(monster);
            }
        }
        
        return err;
    }
    #endregion
    #region DEBUG
    string testSlot;
    /// <summary>
    /// Debug IMGUI panel: a text field for a slot number and one button per owned monster along the
    /// bottom edge, with grade and level labels under each button. GUI calls are valid only during
    /// Unity's OnGUI pass, so this must be called from there.
    /// </summary>
    public void DrawInfo(GameManager gm) {
        float w = 100;
        float h = 50;
        Rect rect = new Rect(0, Screen.height - h * 2, w, h);
        testSlot = GUI.TextField(rect, testSlot);
        rect.y = Screen.height - h;
        foreach (MyMonster mon in m_MyMonsters.Values) {
            if (GUI.Button(rect, mon.m_Monster.m_Params.Params.Name)) {
                int num;
                // A slot that does not parse as an integer only logs an error; a parsed one goes
                // through the normal activation checks.
                if (Int32.TryParse(testSlot, out num)) {
                    ActivateMonster(mon, num);
                } else {
                    Debug.LogError("Can't parse to in: " + testSlot);
                }
            }

            // The label rectangle shrinks to a third of the button height, steps down for the
            // second label, and is restored before moving one column to the right.
            rect.height = rect.height / 3;
            GUI.Label(rect, "stars " + mon.m_Grade);
            rect.y += h - rect.height;

            GUI.Label(rect, "level " + mon.m_Level);
            rect.height = h;

            rect.y = Screen.height - h;
            rect.x += w;
        }
    }
    #endregion

    /// <summary>
    /// An empty slot is written as id 0; stored ids start from 1, so 0 never names a real monster.
    /// </summary>
    public int[] GetActivatedMonsters() {
        int[] monsters = new int[m_ActivatedMonsters.Length];
        for (int t = 0; t < m_ActivatedMonsters.Length; t++) {
            monsters[t] = m_ActivatedMonsters[t] == null ? 0 : m_ActivatedMonsters[t].m_InstanceId;
        }
        return monsters;
    }

    #region SAVE&LOAD

    /// <summary>
    /// The update time is set to now through its setter, so a clock that went backwards adds to the
    /// mistake total, and the highest update time is recomputed from the previous time, now and its
    /// old value. The planet is written packed and unmasked, the level 0-based and the resources
    /// unmasked. m_PlayerEvents must exist here.
    /// </summary>
    public ISavable GetSaveData() {
        //Меняем время обновления данных ТОЛЬКО для отпр на сервер
        long now = IxvotraTime.GetUTCTime();
        _maxLastUpdateTime = Utility.Max(m_LastUpdateTime, now, _maxLastUpdateTime);
        m_LastUpdateTime = now;

        var genInfo = new SaveData.PlayerSaveData.PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder()
                                    .SetLevel(m_PlayerLevel)
                                    .SetPlanet(GetPlayerPlanetPrivate(), GetPlayerPlanetLevel())
                                    .SetLastLevelUpTime(m_LastLevelUpTime)
                                    .SetEnergy(m_LastEnergyTime, m_LastArenaEnergyTime)
                                    .SetResourcesCount(GetRealResources())
                                    .SetSavedDropChances(m_SavedDropChances)
                                    .SetExtentionsBought(m_ExtentionsBought)
                                    .SetPlayerName(PlayerName)
                                    .SetLogin(_Login)
                                    .SetActivatedMonsters(GetActivatedMonsters())
                                    .SetTime_Registration(m_RegistrationTime)
                                    .SetTime_Update(m_LastUpdateTime)
                                    .SetTime_UpdateMax(_maxLastUpdateTime)                                    
                                    .SetTime_Mistake(m_AccumulatedTimeMistake)
                                    .SetLastLoginDay(m_LastLoginDay)
                                    .SetTutorial(m_LastTutorialPhase)
                                    .SetPlayerVersion(PlayerVersion)
                                    .SetContext(_ctx)
                                    .Build();
        var playerInfo = new SaveData.PlayerSaveData.PlayerSaveDataBuilder()
                                    .SetQuests(m_PlayerQuests.GetSaveData())
                                    .SetRunes(m_Runes)
                                    .SetEvents(m_PlayerEvents.GetEventsToSave())
                                    .SetEventsHistory(m_PlayerEvents.EventsHistory)
                                    .SetGeneral(genInfo)
                                    .Build();
        var monstersInfo = new SaveData.MonstersSaveData.MonstersSaveDataBuilder()
                                    .SetMonsters(m_MyMonsters)
                                    .Build();
        return new SaveData(playerInfo, monstersInfo, m_GlobalStatistics.GetSaveData());
    }

    /// <summary>
    /// Drop chances are replaced only when the save has them, and are re-linked to this player
    /// either way.
    /// </summary>
    void SetPlayerData(SaveData.PlayerSaveData data) {
        long now = IxvotraTime.GetUTCTime();

        SaveData.PlayerSaveData.PlayerGeneralSaveData genData = data.General;
        if (genData.SavedDropChances != null){
            m_SavedDropChances = genData.SavedDropChances;
        }
        m_LastVersion = genData.PlayerVersion;

        _maxLastUpdateTime = genData.LastUpdateTimeMax;

        m_SavedDropChances.SetPlayerInfo(this);

        SetLevelPrivate(genData.PlayerLevel);

        // From version 4 the save holds the packed planet-and-difficulty value. Older saves held a
        // plain planet number, which is packed with difficulty 1; for example, a saved 3 becomes
        // 31.
        if (m_LastVersion >= PlayerVersion_DungeonDifficulties) {
            SetPlayerPlanetPrivate(Math.Max(1, genData.PlayerPlanet));
        } else {
            //PlanetLevel - generalProgressLvl only
            //Difficulty - Normal by default only
            int pl = Math.Max(1, genData.PlayerPlanet);
            SetPlayerPlanetPrivate(10 * pl + 1);
        }

        // Planet levels are clamped into 1..7 whatever the save holds.
        SetPlayerPlanetLevelPrivate(Mathf.Clamp(genData.PlayerPlanetLevel, 1, 7));
        m_LastLevelUpTime = genData.PlayerLastLevelUpTime;
        _Login = genData.Login;

        #region HARDCODED_INFO
        m_ExtentionsBought = genData.ExtentionsBought;
        if (m_LastLevelUpTime == 0) {
            m_LastLevelUpTime = now;
        }
        #endregion
        #region PLAYER_INFO
        _PlayerName = genData.PlayerName;
        _lastEnergyTime = genData.LastEnergyTime;
        _lastArenaEnergyTime = genData.LastArenaEnergyTime;
        // A save with fewer entries than Count gets 0 for the missing trailing types; extra saved
        // entries beyond Count are ignored by the loop below.
        if (genData.ResourcesCount.Length != m_ResourcesCount.Length) {
            Debug.LogError("Wrong resource " + genData.ResourcesCount.Length + " <> " + m_ResourcesCount.Length);
            
            for (int m = genData.ResourcesCount.Length; m < m_ResourcesCount.Length; m++) {
                SetResourcesPrivate((ResourceType)m, 0);
            }
        }
        for (int m = 0; m < genData.ResourcesCount.Length && m < m_ResourcesCount.Length; m++) {
            SetResourcesPrivate((ResourceType)m, genData.ResourcesCount[m]);
        }
        #endregion
        #region TIME
        _registrationTime = genData.RegistrationTime;
        // Goes through the setter, which compares against the current stored time, but the next
        // line replaces the mistake total with the saved one.
        m_LastUpdateTime = genData.LastUpdateTime;
        m_AccumulatedTimeMistake = genData.AccumulatedTimeMistake;
        #endregion
        #region TUTORIAL_INFO
        m_LastTutorialPhase = genData.Tutorial;
        #endregion
        #region MISCELLANIOUS
        m_LastLoginDay = genData.LastLoginDay;
        // Needs the monsters loaded first, which SetData does before calling this. An id that is
        // not found leaves the slot null, because TryGetValue writes default on a miss.
        for (int t = 0; t < genData.ActivatedMonsters.Length && t < MaxActiveMonsters; t++) {
            m_MyMonsters.TryGetValue(genData.ActivatedMonsters[t], out m_ActivatedMonsters[t]);
        }
        m_PlayerQuests.SetData(data.Quests);
        // Runes are rebuilt through AddRune so that the by-type lists match the storage list.
        m_Runes = new List<Rune>();
        if (data.Runes != null) {
            for (int t = 0; t < data.Runes.Count; t++) {
                AddRune(data.Runes[t]);
            }
        }
        // Runs after resources and both energy timestamps are restored, because it recovers energy
        // from them.
        CalculateOffline();
        #endregion

        m_PlayerEvents = new PlayerEvents(data.Events, data.EventsHistory);
        CheckEvents();
    }

    /// <summary>
    /// False while the clock reads earlier than the highest update time ever recorded. For example,
    /// a saved maximum of 2000 with a clock at 1900 gives false, and then CheckEvents neither
    /// starts nor refreshes events and the typed query returns nothing.
    /// </summary>
    public bool AreEventsActive() {
        long now = IxvotraTime.GetUTCTime();
        return _maxLastUpdateTime <= now;
    }
    /// <summary>
    /// Looks for a Local event named from the 0-based level; for example, level 4 looks for
    /// "event_lvl_up_to_4". It is skipped while the event container does not exist yet, and a
    /// missing event only logs a warning.
    /// </summary>
    void CheckLevelUpGameEvent() {
        if (m_PlayerEvents == null) {
            return;
        }
        string eventname = "event_lvl_up_to_" + m_PlayerLevel;
        GameEventInfo inf = m_MyGameManager.GetGameEventsManager().GetEvents().FirstOrDefault(e => e.GameEventVisibility == GameEventVisibility.Local && String.Equals(e.EventName, eventname));
        if (inf == null) {
            Debug.LogWarning("CheckLevelUpGameEvent: no lvl up event for level " + m_PlayerLevel);
            return;
        }
        StartLocalEvent(inf);
    }
    /// <summary>
    /// Logs every call, then starts or extends the Local event with this exact name; an unknown
    /// name logs an error.
    /// </summary>
    public void StartLocalEvent(string name) {
        Debug.LogWarning("StartLocalEvent: " + name);
        if (m_PlayerEvents == null) {
            return;
        }
        GameEventInfo inf = m_MyGameManager.GetGameEventsManager().GetEvents().FirstOrDefault(e => e.GameEventVisibility == GameEventVisibility.Local && String.Equals(e.EventName, name));
        if (inf == null) {
            Debug.LogError("StartLocalEvent: no event with name " + name);
            return;
        }
        StartLocalEvent(inf);
    }
    /// <summary>
    /// 1) Start local event
    /// 2) Extend local event if days != 0.
    /// P.S: Call local event right away after receiving it!!
    /// </summary>
    void StartLocalEvent(GameEventInfo ev) {
        float days;
        if (ev.Timing.HasDaysDuration()) {
            days = ev.Timing.Days;
        } else {
            if (ev.GameEventType == GameEventType.Complex) {
                days = ((ComplexEventInfo)ev).Events.Count;
            } else {
                days = 1;
            }
        }
        PlayerEvent pe = null;
        for (int i = 0; i < m_PlayerEvents.Events.Count; i++) {
            if (String.Equals(m_PlayerEvents.Events[i].EventName, ev.EventName)) {
                pe = m_PlayerEvents.Events[i];
                break;
            }
            if (ev.GameEventType == GameEventType.Multiplier && m_PlayerEvents.Events[i].GameEventType == GameEventType.Multiplier) {
                MultiplierEventInfo infEv = (MultiplierEventInfo)ev;
                MultiplierEventInfo finalEv = (MultiplierEventInfo)m_PlayerEvents.Events[i].Info;
                if (infEv.m_Multipliers.Count == finalEv.m_Multipliers.Count && finalEv.m_Multipliers.Count == 1) {
                    KeyValuePair<int, float> k = infEv.m_Multipliers.First();
                    KeyValuePair<int, float> v = finalEv.m_Multipliers.First();
                    if (k.Key == v.Key && Math.Abs(k.Value - v.Value) <= 0.001f) {
                        Debug.LogWarning("StartLocalEvent: already has similar booster, inc time");
                        pe = m_PlayerEvents.Events[i];
                        break;
                    }
                }
            }
        }
        if (pe != null) {
            // Extends a one-time event by moving its end and adding to its days. For example, an
            // end on day 10 with 3 days, extended by 2, becomes day 12 with 5 days. Both the
            // player event and its shared info get the new timing; other periodicities only log an
            // error.
            if (pe.EventTiming.Timing == GameEventPeriodicity.OneTime) {
                OneTimeEventTiming t = (OneTimeEventTiming)pe.EventTiming;
                t = new OneTimeEventTiming(t.From, t.To.AddDays(days), t.Days + days, t.FromNow);
                pe.UpdateTiming(t);
                pe.Info.UpdateTiming(t);
            } else {
                Debug.LogError("StartLocalEvent: incorrect timing => " + pe.EventTiming.Timing.ToStringCached());
            }
        } else {

            DateTime now = IxvotraTime.GetTimeNow();
            // When not counted from now, the event starts at 00:01 of the current day, keeping the
            // current seconds. For example, 14:37 gives 14:37 minus 14 h minus 36 min = 00:01.
            DateTime from = ev.Timing.FromNow ? now : now.AddHours(-now.Hour).AddMinutes(-now.Minute + 1);
            DateTime to = from.AddDays(days);
            EventTiming replacementTiming = new OneTimeEventTiming(from, to, days, ev.Timing.FromNow);
            // Replaces the timing on the shared GameEventInfo itself, so later lookups of this
            // info see the local timing.
            ev.UpdateTiming(replacementTiming);
            PlayerEvent sent = PlayerEvents.CreateLocalEvent(ev, replacementTiming, this);
            m_PlayerEvents.Events.Add(sent);
            m_MyGameManager.GetEventManager().PlayerGameEventStarted(this, sent);
        }
        // Fires whether the event was extended or newly created, and also after the non-one-time
        // error branch.
        m_MyGameManager.GetEventManager().PlayerGameEventsChanged(this);
    }

    /// <summary>
    /// An event without info is dropped silently. Otherwise listeners are told, the quests of
    /// points-quest sub-events are removed for Complex events, and the name is kept in history when
    /// the info asks for it.
    /// </summary>
    void OnEventEnded(PlayerEvent ev) {
        if (ev.Info == null) {
            return;
        }
        Debug.LogWarning("OnEventEnded: " + ev.EventName);
        m_MyGameManager.GetEventManager().PlayerGameEventEnded(this, ev);
        if (ev.Info.GameEventType == GameEventType.Complex) {
            // In special points event all quests are already predefined
            // If event is watching for current quests all quests from event will be counted as completed
            ComplexEventInfo cEvent = (ComplexEventInfo)ev.Info;
            for (int i = 0; i < cEvent.Events.Count; i++) {
                switch(cEvent.Events[i].GameEventType) {
                    case GameEventType.PointsRewardedQuestEvent:
                        PointsRewardedQuestEventInfo evInfo = (PointsRewardedQuestEventInfo)cEvent.Events[i];
                        m_PlayerQuests.RemoveQuest(evInfo.QuestId);
                        break;
                    case GameEventType.PointsDependedQuestEvent:
                        PointsDependedQuestEventInfo evInfo2 = (PointsDependedQuestEventInfo)cEvent.Events[i];
                        m_PlayerQuests.RemoveQuest(evInfo2.QuestId);
                        break;
                }
                
            }
        }
        if (ev.Info.NeedSaveToHistory) {
            m_PlayerEvents.AddToHistory(ev.EventName);
        }
    }
    /// <summary>
    /// Three passes. The first goes backwards over player events so RemoveAt skips nothing: it
    /// attaches current info by name and ends events whose info no longer exists. The second prunes
    /// history names with no info. The third runs only while AreEventsActive: it ends events that
    /// have stopped, lets running ones Check themselves, and starts going-on events not already
    /// completed. PlayerGameEventsChanged fires only inside that active branch.
    /// </summary>
    public void CheckEvents() {
        bool areActive = AreEventsActive();
        List<GameEventInfo> infos = m_MyGameManager.GetGameEventsManager().GetEvents();
        List<PlayerEvent> playerEvents = m_PlayerEvents.Events;
        bool needCallChangeEvent = false;
        for (int pInd = playerEvents.Count - 1; pInd >= 0; pInd--) {
            PlayerEvent pev = playerEvents[pInd];
            bool found = false;
            for (int i = 0; i < infos.Count; i++) {
                GameEventInfo inf = infos[i];
                if (String.Equals(inf.EventName, pev.EventName)) {
                    found = true;
                    pev.SetInfo(inf, this);
                    break;
                }
            }
            if (!found) {
                PlayerEvent temp = playerEvents[pInd];
                playerEvents.RemoveAt(pInd);
                needCallChangeEvent = true;
                OnEventEnded(temp);
            }
        }
        for (int i = m_PlayerEvents.EventsHistory.Count - 1; i >= 0; i--) {
            string hEv = m_PlayerEvents.EventsHistory[i];
            bool found = false;
            for (int j = 0; j < infos.Count; j++) {
                GameEventInfo inf = infos[j];
                if (String.Equals(inf.EventName, hEv)) {
                    found = true;
                    break;
                }
            }
            if (!found) {
                m_PlayerEvents.EventsHistory.RemoveAt(i);
                needCallChangeEvent = true;
            }
        }
        if (areActive) {
            for (int i = 0; i < infos.Count; i++) {
                GameEventInfo inf = infos[i];
                bool canContinue = inf.IsGoingOn();
                int pInd = -1;

                for (int pIIndex = 0; pIIndex < playerEvents.Count; pIIndex++) {
                    PlayerEvent pv = playerEvents[pIIndex];
                    if (String.Equals(inf.EventName, pv.EventName)) {
                        pInd = pIIndex;
                        break;
                    }
                }
                if (pInd != -1) {
                    if (!canContinue) {
                        PlayerEvent pv = playerEvents[pInd];
                        playerEvents.RemoveAt(pInd);
                        needCallChangeEvent = true;
                        OnEventEnded(pv);
                    } else {
                        needCallChangeEvent |= playerEvents[pInd].Check(inf);
                    }
                } else {
                    if (canContinue) {
                        if (m_PlayerEvents.AlreadyCompleted(inf.EventName)) {
                            continue;
                        }
                        PlayerEvent pv = PlayerEvents.CreateEvent(inf, this);
                        playerEvents.Add(pv);
                        // A newly started event marks the change flag only when NeedToSaveMeta
                        // says it has something to save; PlayerGameEventStarted fires regardless.
                        if (pv.NeedToSaveMeta()) {
                            needCallChangeEvent = true;
                        }
                        m_MyGameManager.GetEventManager().PlayerGameEventStarted(this, pv);
                    }
                }
            }
            if (needCallChangeEvent) {
                m_MyGameManager.GetEventManager().PlayerGameEventsChanged(this);
            }
        }
    }

    /// <summary>
    /// Ids already present are refreshed in place and new ids are created. A record whose template
    /// cannot be resolved (m_Monster null) is returned with ReturnClass and skipped. Monsters
    /// missing from the save are not removed, and sorting is left to DataWasLoaded.
    /// </summary>
    void SetMonstersData(SaveData.MonstersSaveData data) {
        for (int m = 0; m < data.Monsters.Count; m++) {
            SaveData.MonsterSaveData mon = data.Monsters[m];
            MyMonster fill;
            if (m_MyMonsters.TryGetValue(mon.InstanceId, out fill)) {
                fill.SetData(mon);
            } else {
                fill = MyMonster.CreateMonster(mon, this);
                if (fill.m_Monster == null) {
                    fill.ReturnClass();
                    continue;
                }
                AddNewMonster(mon.InstanceId, fill, false);
            }
        }
    }

    /// <summary>
    /// Runs only when the clock is past the last update; otherwise both clocks reset to now. Whole
    /// recovery periods since the last UTC recovery point are added, up to the maximum, and the
    /// remainder backdates both clocks. For example, with 300 s periods, 1000 s elapsed and 10 of
    /// 40 energy, 3 points give 13, extra is 100, and the next point comes 200 s later.
    /// </summary>
    void CalculateOffline() {
        long now = IxvotraTime.GetUTCTime();
        long diff = now - m_LastUpdateTime;
        if (diff > 0) {
            //calculate energy
            diff = now - m_LastEnergyTime;
            int cur = GetResources(ResourceType.Energy);
            int extra = 0;
            if (cur < GetMaxEnergy()) {
                int recoverTime = (int)GetEnergyRecoverTime();
                int minutesRestored = (int)((long)diff / recoverTime);
                extra = (int)((long)diff % recoverTime);
                int newEnergyCount = Mathf.Min(GetMaxEnergy(), cur + minutesRestored);
                SetResources(ResourceType.Energy, newEnergyCount);
            }

            // At or above the maximum, extra stays 0, so both clocks land on now.
            m_LastEnergyTime = now - extra;
            m_LastEnergyTimeInGame = GameManager.m_LastRealTime - extra;


            diff = now - m_LastArenaEnergyTime;
            cur = GetResources(ResourceType.ArenaEnergy);
            extra = 0;

            if (cur < GetMaxArenaEnergy()) {
                int recoverTime = (int)GetArenaEnergyRecoverTime();
                int minutesRestored = (int)((long)diff / recoverTime);
                extra = (int)((long)diff % recoverTime);
                int newEnergyCount = Mathf.Min(GetMaxArenaEnergy(), cur + minutesRestored);
                SetResources(ResourceType.ArenaEnergy, newEnergyCount);

            }

            m_LastArenaEnergyTime = now - extra;
            m_LastArenaEnergyTimeInGame = GameManager.m_LastRealTime - extra;
        } else {
            SetEnergyTimersToNow();
            SetArenaEnergyTimersToNow();
        }
    }

    /// <summary>
    /// Context and version are read first. Statistics load before monsters and player data because
    /// level-completion checks, used by the migrations and by GetLatestAvailableLevel, read them.
    /// </summary>
    public void SetData(ISavable data) {
        SaveData sdata = (SaveData) data;

        SetContext(sdata.PlayerInfo.General.Context);
        m_LastVersion = sdata.PlayerInfo.General.PlayerVersion;

        m_GlobalStatistics.LoadStatistics(sdata.Statistics);

        // Saves older than version 5 have monster names rewritten through ReplaceNameWithFire
        // before any monster is created from them.
        if (m_LastVersion < PlayerVersion_OnlyFire) {
            for (int m = 0; m < sdata.MonstersData.Monsters.Count; m++) {
                SaveData.MonsterSaveData mon = sdata.MonstersData.Monsters[m];
                mon.SetNewName(MonstersManager.ReplaceNameWithFire(mon.m_Name));
            }
        }

        // Monsters must exist before player data, because the activated slots are restored by
        // looking up instance ids.
        SetMonstersData(sdata.MonstersData);
        SetPlayerData(sdata.PlayerInfo);

        // Set after offline recovery has used the saved update time; goes through the setter, so a
        // saved time ahead of the clock adds to the mistake total.
        m_LastUpdateTime = IxvotraTime.GetUTCTime();

        // Saves older than version 3 recompute the level as the number of completed story
        // difficulties, counted from the first difficulty of each dungeon and stopping at that
        // dungeon's first incomplete one. For example, dungeon A with two done and dungeon B with
        // one done gives level 3.
        if (m_LastVersion < PlayerVersion_LevelToStars) {
            List<DungeonsManager.Dungeon> dungeons = DungeonsManager.GetAllDungeonsByType(DungeonsManager.DungeonType.Story);
            int pay = 0;
            for (int t = 0; t < dungeons.Count; t++) {
                for (int d = 0; d < dungeons[t].m_DungeonDiffuculty.Count; d++) {
                    if (IsDifficultyComplete(dungeons[t].m_DungeonDiffuculty[d])) {
                        pay++;
                    } else {
                        break;
                    }
                }
            }
            SetLevelPrivate(pay);
            // Saves older than version 2 rescale each monster's level from the old cap for its
            // grade to its current maximum. For example, grade 1 at level 8 with a current maximum
            // of 10 gives (8 - 1) / 14 * 9 + 1 = 5.5 before HelpMethods.Round. The migrated
            // profile is then queued for saving.
            if (m_LastVersion < PlayerVersion_MaxLevelChange) {
                foreach (KeyValuePair<int, MyMonster> mon in m_MyMonsters) {
                    MyMonster m = mon.Value;
                    int topLevelNew = 0;
                    int curLevelNew = m.GetMaxLevel();
                    switch (m.m_Grade) {
                        case 1: topLevelNew = 15; break;
                        case 2: topLevelNew = 20; break;
                        case 3: topLevelNew = 25; break;
                        case 4: topLevelNew = 30; break;
                        case 5: topLevelNew = 35; break;
                        case 6: topLevelNew = 40; break;
                    }
                    int newl = HelpMethods.Round(Mathf.Min((m.m_Level - 1) / (float)(topLevelNew - 1) * (curLevelNew - 1) + 1, curLevelNew));
                    m.SetLevel(newl);
                }
            }
            m_MyGameManager.SaveGameProgressWithDelay();
        }

        // Runs after every migration so that sorting, capacity and the loaded events see final
        // data; CheckDay comes last.
        DataWasLoaded();

        CheckDay();
    }

    /// <summary>
    /// A level counts as complete when statistics hold a completion time greater than 0.
    /// </summary>
    public bool IsLevelComplete(DungeonsManager.DungeonLevel level) {
        return m_GlobalStatistics.GetDungeonCompeletionTime(level) > 0;
    }

    public bool IsDifficultyComplete(DungeonsManager.DungeonDifficulty diff) {
        return IsLevelComplete(diff.GetTheLastLevel());
    }
    /// <summary>
    /// Scans from the last level backwards for the highest completed one and returns the level
    /// after it, or the last level when that one is complete, or the first when none is. For
    /// example, with five levels and levels 1 to 3 complete it returns level 4.
    /// </summary>
    public DungeonsManager.DungeonLevel GetLatestAvailableLevel() {
        var difficulty = GetCurrentDifficulty();
        for(int t = difficulty.m_Levels.Count - 1; t >= 0; t--) {
            if (IsLevelComplete(difficulty.m_Levels[t])) {
                if (t == difficulty.m_Levels.Count - 1) {
                    return difficulty.m_Levels[t]; 
                }
                return difficulty.m_Levels[t + 1];
            }
        }
        return difficulty.m_Levels[0];
    }

    /// <summary>
    /// During the new tutorial, the tutorial's own level decides. Otherwise the story dungeon comes
    /// from the planet and the stored 1-based difficulty is turned into a list index.
    /// </summary>
    public DungeonsManager.DungeonDifficulty GetCurrentDifficulty() {
        if (m_TutorialNew != null) {
            return m_TutorialNew.GetCurrentLevel().m_DungeonDifficulty;
        }
        DungeonsManager.Dungeon d = DungeonsManager.GetDungeonByNumber(DungeonsManager.DungeonType.Story, GetPlayerPlanet());
        int index = GetPlayerPlanetDifficulty() - 1;        
        return d.m_DungeonDiffuculty[index];
    }
    public DungeonsManager.DungeonLevel GetCurrentLevel() {
        if (m_TutorialNew != null) {
            return m_TutorialNew.GetCurrentLevel();
        }
        // The planet level is 1-based, so level 1 maps to index 0.
        return GetCurrentDifficulty().m_Levels[GetPlayerPlanetLevel() - 1];
    }

    /// <summary>
    /// Returns the highest difficulty whose previous difficulty's last level is complete. For
    /// example, with three difficulties where only the first is finished, i = 2 fails on the
    /// second, and i = 1 succeeds and returns index 1.
    /// </summary>
    public DungeonsManager.DungeonDifficulty GetDungeonDifficulty(DungeonsManager.Dungeon dungeon) {
        for (int i = dungeon.m_DungeonDiffuculty.Count - 1; i > 0; i--) {
            if (IsLevelComplete(dungeon.m_DungeonDiffuculty[i - 1].GetTheLastLevel())) {
                return dungeon.m_DungeonDiffuculty[i];
            }
        }
        return dungeon.m_DungeonDiffuculty[0];
    }


    /// <summary>
    /// The first level of Normal is always open. The first level of a higher difficulty needs the
    /// previous difficulty's last level, and any other level needs the level before it.
    /// </summary>
    public bool IsLevelAvailable(DungeonsManager.DungeonLevel level) {
        if (level.m_LevelOrder == 1) {
            if (level.m_DungeonDifficulty.m_Difficulty == DungeonsManager.Difficulty.Normal) {
                return true;
            }
            return IsLevelComplete(level.m_DungeonDifficulty.GetPreviousDifficulty().GetTheLastLevel());
        }
        return IsLevelComplete(level.GetPreviousLevel());
    }

    /// <summary>
    /// Story dungeons open when the previous dungeon's last level is complete; the first story
    /// dungeon and every other dungeon type are always open.
    /// </summary>
    public bool IsDungeonAvailable(DungeonsManager.Dungeon dungeon) {
        if (dungeon.m_DungeonType == DungeonsManager.DungeonType.Story) {
            DungeonsManager.Dungeon prev = dungeon.GetPreviousDungeon();
            if (prev == null) {
                return true;
            }
            return IsLevelComplete(prev.GetTheLastLevel());
        }
        return true;
    }

    /// <summary>
    /// Progress may be saved only once the new tutorial object has been cleared.
    /// </summary>
    public bool CanSaveProgress() {
        return m_TutorialNew == null;
    }
    /// <summary>
    /// The 0-based level must reach the tutorial minimum first; while the older tutorial object
    /// exists, its phase rule decides.
    /// </summary>
    public bool CanShowDungeonButton() {

        if (m_PlayerLevel < BasicParams.m_TutorialData.m_MinLevelForDungeon) {
            return false;
        }
        if (m_Tutorial != null) {
            return m_Tutorial.CanShowDungeonButton(m_LastTutorialPhase);
        }
        return true;
    }
    #endregion
    #region SOCIAL NETWORKS

    public bool IsSocialNetworkConnected(BasicParams.SocialNetwork network) {
        return PlayerPrefsHelper.IsSocialConnected(network);
    }

    public void DisconnectNetwork(BasicParams.SocialNetwork network) {
    }

    /// <summary>
    /// Forwards the email and the optional callback to the Teldetor service's Registration.
    /// </summary>
    public void ConnectEmail(string email, UnityAction<RegistrationServiceResponse> cb = null) { 
        m_MyGameManager.GetServicesManager().GetTeldetor().Registration(email, cb);
    }
    public string GetEmail() {
        return PlayerPrefsHelper.GetTeldetorEmail();
    }
    #endregion

    /// <summary>
    /// Only Complex events of the ScoresEvent kind are examined, and the first one containing the
    /// quest is returned. The counter is reset at the start of each loop pass, so it reports the
    /// completed other quests of the returned event; when none is found, it reflects only the last
    /// pass.
    /// </summary>
    public ScoresEvent GetEventByQuest(QuestsManager.QuestBase quest, out int otherCompletedQuests) {
        otherCompletedQuests = 0;
        var playerEvents = m_PlayerEvents;
        if(playerEvents == null) {
            return null;
        }
        ScoresEvent curEvent = null;
        for (int i = 0; i < playerEvents.Events.Count; i++) {
            otherCompletedQuests = 0;
            PlayerEvent temp = playerEvents.Events[i];
            if (temp.GameEventType != GameEventType.Complex || ((ComplexEvent)temp).ComplexEventType != ComplexEventType.ScoresEvent) {
                continue;
            }
            ScoresEventInfo info = temp.Info as ScoresEventInfo;

            List<GameEventInfo> evs = info.Events;
            for (int j = 0; j < evs.Count; j++) {
                if (evs[j].GameEventType != GameEventType.PointsRewardedQuestEvent) {
                    continue;
                }
                PointsRewardedQuestEventInfo evInfo = evs[j] as PointsRewardedQuestEventInfo;
                if (evInfo.QuestId == quest.m_QuestId) {
                    curEvent = temp as ScoresEvent;
                } else {
                    var quest_other = QuestsManager.GetQuest(QuestsManager.QuestListType.EventsQuests, evInfo.QuestId);
                    if (quest_other.IsQuestCompleted()) {
                        otherCompletedQuests += 1;
                    }
                }
            }
            if(curEvent != null) {
                break;
            }
        }
        return curEvent;
    }
}
