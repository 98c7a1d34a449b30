/*
 * Defines the JSON layout of the save file and the builders that assemble it. SaveData is the root
 * record, holding the player section, the monster list, a free-form statistics JObject and a
 * format version. Each part has a nested builder whose setters return the builder for chaining and
 * whose Build copies the collected values into a new object. SaveDataOld and PlayerSaveDataOld
 * describe the earlier layout, in which player fields sat directly under playerInfoData, and
 * ConvertSaveDataWithOldPlayerInfoStruct moves them into the nested general section. The
 * JsonProperty keys are the on-disk format, so renaming one stops existing files from loading that
 * field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Game.Events;
using Game.Main;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Game.Utils.Saves
{
    [Serializable]
    public class SaveData : ISavable
    {
        /// <summary>
        /// Format version written into every SaveData built through its constructor; the loader
        /// returns files carrying exactly this value unchanged.
        /// </summary>
        public const int VERSION = 3;
        /// <summary>
        /// Saves whose version is below this value are deleted by the loader instead of being
        /// migrated.
        /// </summary>
        public const int VERSION_CLEAR = 2;
        /// <summary>
        /// Saves at or above VERSION_CLEAR but below this value use the flat player layout and are
        /// re-read as SaveDataOld. With the current constants, version 2 is migrated and version 1
        /// is deleted.
        /// </summary>
        public const int VERSION_CHANGED_GENERAL_DATA_STRUCT = 3;
        
        /// <summary>
        /// Casts the ISavable arguments to their concrete types, so passing any other ISavable
        /// implementation throws InvalidCastException, while null passes through as null. Version
        /// is always set to VERSION here, which is how migrated data ends up marked as current.
        /// </summary>
        public SaveData(ISavable playerInfo, ISavable monstersInfo, JObject stat)
        {
            PlayerInfo = (PlayerSaveData) playerInfo;
            MonstersData = (MonstersSaveData) monstersInfo;
            Statistics = stat;

            Version = VERSION;
        }

        /// <summary>
        /// Key shared with SaveDataOld, so one file can be deserialized into either type.
        /// </summary>
        [JsonProperty("playerInfoData")]
        public PlayerSaveData PlayerInfo { get; private set; }

        [JsonProperty("monstersData")]
        public MonstersSaveData MonstersData { get; private set; }
        
        [JsonProperty("statistics")]
        public JObject Statistics { get; private set; }

        /// <summary>
        /// Compared by the loader against the constants above to choose between keeping, deleting
        /// or migrating a save.
        /// </summary>
        [JsonProperty("version"), DefaultValue(SaveData.VERSION)]
        public int Version { get; private set; }


        /// <summary>
        /// Only the player section is rebuilt, while MonstersData and Statistics are handed over as
        /// the same object references from the old record. dataOld.PlayerInfo must be non-null,
        /// because the PlayerSaveData conversion constructor reads its members directly.
        /// </summary>
        public static SaveData ConvertSaveDataWithOldPlayerInfoStruct(SaveDataOld dataOld)
        {
            return new SaveData(ConvertOldPlayerInfoStructSaveData(dataOld.PlayerInfo), dataOld.MonstersData, dataOld.Statistics);
        }
        
        private static PlayerSaveData ConvertOldPlayerInfoStructSaveData(PlayerSaveDataOld dataOld)
        {
            return new PlayerSaveData(dataOld);
        }
        
        /// <summary>
        /// Player section of the current layout: collections stay at this level, while scalar
        /// progress fields live in the nested General object.
        /// </summary>
        public class PlayerSaveData : ISavable
        {
            /// <summary>
            /// Runes, Events and Quests are taken over by reference. EventsHistory starts as an
            /// empty list because the old layout has no such field. SetPlanet is never called, so
            /// planet and planet level stay 0, and Context is explicitly set to 0.
            /// </summary>
            internal PlayerSaveData(PlayerSaveDataOld data)
            {
                Runes = data.Runes;
                Events = data.Events;
                Quests = data.Quests;
                
                EventsHistory = new List<string>();

                // SetResourcesCount replaces the builder's default 25-element array with the old
                // array as it is, including null if the old file had none.
                General = new PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder()
                    .SetLevel(data.PlayerLevel)
                    .SetLastLevelUpTime(data.PlayerLastLevelUpTime)
                    .SetEnergy(data.LastEnergyTime, data.LastArenaEnergyTime)
                    .SetResourcesCount(data.ResourcesCount)
                    .SetSavedDropChances(data.SavedDropChances)
                    .SetExtentionsBought(data.ExtentionsBought)
                    .SetPlayerName(data.PlayerName)
                    .SetLogin(data.Login)
                    .SetActivatedMonsters(data.ActivatedMonsters)
                    .SetTime_Registration(data.RegistrationTime)
                    .SetTime_Update(data.LastUpdateTime)
                    .SetTime_Mistake(data.AccumulatedTimeMistake)
                    .SetTime_UpdateMax(data.LastUpdateTimeMax)
                    .SetLastLoginDay(data.LastLoginDay)
                    .SetTutorial(data.Tutorial)
                    .SetPlayerVersion(data.PlayerVersion)
                    .SetContext(0)
                    .Build();
            }
            /// <summary>
            /// Used by PlayerSaveDataBuilder, which fills the properties through an object
            /// initializer.
            /// </summary>
            internal PlayerSaveData() {}
            
            [JsonProperty("general")]
            
            public PlayerGeneralSaveData General { get; private set; }
            
            /// <summary>
            /// DefaultValueHandling.Ignore with a null default means a null list is left out of the
            /// JSON when written.
            /// </summary>
            [JsonProperty("runes", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(null)]
            public List<Rune> Runes { get; private set; }
            
            /// <summary>
            /// Read and written through PlayerEventsConverter rather than default list handling,
            /// and omitted when null.
            /// </summary>
            [JsonProperty("events", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(null), JsonConverter(typeof(PlayerEventsConverter))]
            public List<PlayerEvent> Events { get; private set; }

            /// <summary>
            /// Omitted when null; a migrated save always has a non-null, empty list here.
            /// </summary>
            [JsonProperty("eventsHistory", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(null)]
            public List<string> EventsHistory { get; private set; }

            [JsonProperty("quests")]
            public Dictionary<string, Dictionary<string, JArray>> Quests { get; private set; }
            
            /// <summary>
            /// Collects the five parts of a player section. Any part that is never set is null in
            /// the built object, and Build hands over the same references without copying them.
            /// </summary>
            public class PlayerSaveDataBuilder
            {
                private Dictionary<string, Dictionary<string, JArray>> _quests;
                private List<Rune> _runes;
                private List<PlayerEvent> _events;
                private List<string> _eventsHistory;
                private PlayerGeneralSaveData _general;

                public PlayerSaveData Build()
                {
                    var data = new PlayerSaveData
                    {
                        Quests = _quests,
                        Runes = _runes,
                        Events = _events,
                        EventsHistory = _eventsHistory,
                        General = _general
                    };
                    return data;
                }

                public PlayerSaveData.PlayerSaveDataBuilder SetRunes(List<Rune> runes)
                {
                    _runes = runes;
                    return this;
                }

                public PlayerSaveDataBuilder SetGeneral(PlayerGeneralSaveData general)
                {
                    _general = general;
                    return this;
                }

                public PlayerSaveDataBuilder SetEvents(List<PlayerEvent> events)
                {
                    _events = events;
                    return this;
                }
                
                public PlayerSaveDataBuilder SetEventsHistory(List<string> events)
                {
                    _eventsHistory = events;
                    return this;
                }
                
                public PlayerSaveDataBuilder SetQuests(Dictionary<string, Dictionary<string, JArray>> q)
                {
                    _quests = q;
                    return this;
                }
            }

            /// <summary>
            /// Scalar progress fields of the player; in the old layout these sat directly under
            /// playerInfoData.
            /// </summary>
            public class PlayerGeneralSaveData
            {
                public PlayerGeneralSaveData()
                {
                    
                }
                [JsonProperty("activatedMonsters")]
                public int[] ActivatedMonsters { get; private set; }


                [JsonProperty("level")]
                public int PlayerLevel { get; private set; }
                
                /// <summary>
                /// planet and pl_l have no counterpart in PlayerSaveDataOld, so migrated saves hold
                /// 0 in both.
                /// </summary>
                [JsonProperty("planet")]
                public int PlayerPlanet { get; private set; }
                
                [JsonProperty("context", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(0)]
                public long Context { get; private set; }
                
                [JsonProperty("pl_l")]
                public int PlayerPlanetLevel { get; private set; }
            
                [JsonProperty("levelupTime", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(0)]
                public long PlayerLastLevelUpTime { get; private set; }

                [JsonProperty("login", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(null)]
                public string Login { get; private set; }
            
                [JsonProperty("lastEnergyTime")]
                public long LastEnergyTime { get; private set; }
            
                [JsonProperty("lastArenaEnergyTime")]
                public long LastArenaEnergyTime { get; private set; }
            
                [JsonProperty("resourcesCount")]
                public int[] ResourcesCount { get; private set; }
            
                [JsonProperty("extentionsBought")]
                public int ExtentionsBought { get; private set; }
            
                [JsonProperty("name")]
                public string PlayerName { get; private set; }
            
                [JsonProperty("savedDropChances")]
                public SavedDropChances SavedDropChances { get; private set; }

                [JsonProperty("time_reg")]
                public long RegistrationTime { get; private set; }
            
                [JsonProperty("time_upt")]
                public long LastUpdateTime { get; private set; }
            
                [JsonProperty("time_msk")] 
                public long AccumulatedTimeMistake { get; private set; }
                
                [JsonProperty("time_upt_max")]
                public long LastUpdateTimeMax { get; private set; }
            
                [JsonProperty("tutorial")]
                public int Tutorial { get; private set; }
            
                [JsonProperty("login_day")]
                public int LastLoginDay { get; private set; }

                /// <summary>
                /// Nested under general, so this version key does not collide with the root version
                /// key that the loader checks.
                /// </summary>
                [JsonProperty("version")]
                public int PlayerVersion { get; private set; }
                
                /// <summary>
                /// Fields start at 0 or null, except _resourcesCount, which starts as a fresh
                /// 25-element zero array. That same array instance is shared by every object built
                /// from one builder unless SetResourcesCount replaces it.
                /// </summary>
                public class PlayerGeneralSaveDataBuilder
                {
                    private int _playerLevel;
                    private int _playerPlanet;
                    private int _playerPlanetLevel;
                    private long _lastLevelUpTime;
                    private string _playerName;
                    private string _login;
                    private long _lastEnergyTime;
                    private long _lastArenaEnergyTime;
                    private int[] _resourcesCount = new int[25];
                    private int _extentionsBought;
                    private long _RegistrationTime;
                    private long _LastUpdateTime;
                    private long _AccumulatedTimeMistake;
                    private long _maxLastUpdateTime;
                    private int _Tutorial;
                    private int _LastLoginDay;
                    private SavedDropChances _savedDropChances;
                    private int _PlayerVersion;
                    private long _ctx;
                    private int[] _activatedMonsters;
                    
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetLevel(int level)
                    {
                        _playerLevel = level;
                        return this;
                    }
                    
                    /// <summary>
                    /// Sets planet and planet level together; the migration path never calls it.
                    /// </summary>
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetPlanet(int planet, int level)
                    {
                        _playerPlanet = planet;
                        _playerPlanetLevel = level;
                        return this;
                    }
                    
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetLastLevelUpTime(long time)
                    {
                        _lastLevelUpTime = time;
                        return this;
                    }
                    
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetExtentionsBought(int ext)
                    {
                        _extentionsBought = ext;
                        return this;
                    }

                    /// <summary>
                    /// The two arguments are stored into LastEnergyTime and LastArenaEnergyTime
                    /// respectively.
                    /// </summary>
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetEnergy(long energy, long arenaEnergy)
                    {
                        _lastEnergyTime = energy;
                        _lastArenaEnergyTime = arenaEnergy;
                        return this;
                    }
                    
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetLogin(string login)
                    {
                        _login = login;
                        return this;
                    }
                    
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetPlayerName(string name)
                    {
                        _playerName = name;
                        return this;
                    }
            
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetSavedDropChances(SavedDropChances dChances)
                    {
                        _savedDropChances = dChances;
                        return this;
                    }
                    
                    /// <summary>
                    /// Replaces the default array outright; passing null leaves ResourcesCount null
                    /// in the built object.
                    /// </summary>
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetResourcesCount(int[] res)
                    {
                        _resourcesCount = res;
                        return this;
                    }
                    
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetActivatedMonsters(int[] axMonsters)
                    {
                        _activatedMonsters = axMonsters;
                        return this;
                    }
                    
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetTime_Registration(long time)
                    {
                        _RegistrationTime = time;
                        return this;
                    }

                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetTime_Update(long time)
                    {
                        _LastUpdateTime = time;
                        return this;
                    }
                    
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetTime_Mistake(long time)
                    {
                        _AccumulatedTimeMistake = time;
                        return this;
                    }
                    
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetTime_UpdateMax(long time)
                    {
                        _maxLastUpdateTime = time;
                        return this;
                    }
                    
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetTutorial(int tut)
                    {
                        _Tutorial = tut;
                        return this;
                    }
                    
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetLastLoginDay(int day)
                    {
                        _LastLoginDay = day;
                        return this;
                    }
                    
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetPlayerVersion(int version)
                    {
                        _PlayerVersion = version;
                        return this;
                    }
                    
                    /// <summary>
                    /// The argument, though named version, is stored as Context, not as
                    /// PlayerVersion.
                    /// </summary>
                    public PlayerGeneralSaveData.PlayerGeneralSaveDataBuilder
                        SetContext(long version)
                    {
                        _ctx = version;
                        return this;
                    }
                    
                    /// <summary>
                    /// Copies every collected field into a new object without validation, so unset
                    /// values come out as 0, null or the default resources array. Build can be
                    /// called more than once, and the array and reference fields are shared among
                    /// the results.
                    /// </summary>
                    public PlayerGeneralSaveData Build()
                    {
                        var data = new PlayerGeneralSaveData
                        {
                            PlayerLevel = _playerLevel,
                            PlayerPlanet = _playerPlanet,
                            PlayerPlanetLevel = _playerPlanetLevel,
                            Context = _ctx,
                                
                            PlayerLastLevelUpTime = _lastLevelUpTime,
                            
                            LastEnergyTime = _lastEnergyTime,
                            LastArenaEnergyTime = _lastArenaEnergyTime,
                            
                            ResourcesCount = _resourcesCount,
                            SavedDropChances = _savedDropChances,
                            ExtentionsBought = _extentionsBought,

                            PlayerName = _playerName,
                            RegistrationTime = _RegistrationTime,
                            LastUpdateTime = _LastUpdateTime,
                            AccumulatedTimeMistake = _AccumulatedTimeMistake,
                            LastUpdateTimeMax = _maxLastUpdateTime,
                            
                            Tutorial = _Tutorial,
                            LastLoginDay = _LastLoginDay,
                            Login = _login,
                            PlayerVersion = _PlayerVersion,
                            
                            ActivatedMonsters = _activatedMonsters
                        };

                        return data;
                    }
                }
            }
        }
        
        /// <summary>
        /// Monster section: a flat list of per-monster records.
        /// </summary>
        [Serializable]
        public class MonstersSaveData : ISavable
        {
            [JsonProperty("monsters")]
            public List<MonsterSaveData> Monsters { get; private set; }

            public class MonstersSaveDataBuilder
            {
                private List<MonsterSaveData> _monsters;
                
                /// <summary>
                /// Monsters is null if SetMonsters was never called.
                /// </summary>
                public MonstersSaveData Build()
                {
                    var data = new MonstersSaveData();
                    data.Monsters = _monsters;
                    return data;
                }
                
                /// <summary>
                /// Snapshots one MyMonster's level, experience, grade, quality, instance id, name
                /// and active runes into a MonsterSaveData. The scalar values are copied, so later
                /// changes to them on the monster do not reach the snapshot.
                /// </summary>
                public static MonsterSaveData GetSaveData(MyMonster monster)
                {
                    return new MonsterSaveData.MonsterSaveDataBuilder()
                            .SetLevel(monster.m_Level)
                            .SetExperience(monster.GetExperience())
                            .SetGrade(monster.m_Grade)
                            .SetMonsterQuality(monster.m_MonsterQuality)
                            .SetId(monster.m_InstanceId)
                            .SetName(monster.GetName())
                            .SetActiveRunes(monster.GetActiveRunes())
                            .Build();
                }
                
                /// <summary>
                /// Keeps only the dictionary values, so the int keys are not saved. The list
                /// follows the dictionary's enumeration order and is presized to its Count. A null
                /// dictionary throws NullReferenceException, and calling this again replaces the
                /// previous list.
                /// </summary>
                public MonstersSaveData.MonstersSaveDataBuilder SetMonsters(Dictionary<int, MyMonster> monsters)
                {
                    _monsters = new List<MonsterSaveData> (monsters.Count);
                    
                    foreach (var kvp in monsters)
                    {
                        _monsters.Add(GetSaveData(kvp.Value));
                    }

                    return this;
                }
            }
        }
        
        /// <summary>
        /// Per-monster record built by MonsterSaveDataBuilder; every property is read-only outside
        /// the type except the name, which SetNewName can change.
        /// </summary>
        [Serializable]
        public class MonsterSaveData : ISavable
        {
            [JsonProperty("grade")]
            public int Grade { get; private set; }
            
            [JsonProperty("level")]
            public int Level { get; private set; }
            
            [JsonProperty("experience")]
            public int Experience { get; private set; }
            
            [JsonProperty("instanceId")]
            public int InstanceId { get; private set; }

            [JsonProperty("name")]
            public string m_Name { get; private set; }

            /// <summary>
            /// The only way to alter a record after Build; the change reaches disk only when the
            /// save is written again.
            /// </summary>
            public void SetNewName(string name)
            {
                m_Name = name;
            }
            
            /// <summary>
            /// Written as the enum member name by StringEnumConverter, so renaming a GeneralQuality
            /// member makes saves holding the old name fail to deserialize.
            /// </summary>
            [JsonProperty("monsterQuality")]
            [JsonConverter(typeof(StringEnumConverter))]
            [DefaultValue(GeneralQuality.Common)]
            public GeneralQuality MonsterQuality { get; private set; }

            /// <summary>
            /// Left out of the JSON when null.
            /// </summary>
            [JsonProperty("activeRunes", DefaultValueHandling = DefaultValueHandling.Ignore)]
            [DefaultValue(null)]
            public Rune[] ActiveRunes { get; private set; }
            
            /// <summary>
            /// Setters may be called in any order, since each only stores its value; anything left
            /// unset is 0, null or default(GeneralQuality) in the result.
            /// </summary>
            public class MonsterSaveDataBuilder
            {
                private int _grade;
                private int _level;
                private int _experience;
                private GeneralQuality _monsterQuality;
                private int _instanceId;
                private string _name;

                private Rune[] _activeRunes;
                    
                public MonsterSaveData Build()
                {
                    var data = new MonsterSaveData();
                    data.Grade = _grade;
                    data.Level = _level;
                    data.Experience = _experience;
                    data.MonsterQuality = _monsterQuality;
                    data.InstanceId = _instanceId;
                    data.m_Name = _name;
                    data.ActiveRunes = _activeRunes;
                    return data;
                }

                public MonsterSaveData.MonsterSaveDataBuilder SetLevel(int level)
                {
                    _level = level;
                    return this;
                }

                public MonsterSaveData.MonsterSaveDataBuilder SetGrade(int grade)
                {
                    _grade = grade;
                    return this;
                }

                public MonsterSaveData.MonsterSaveDataBuilder SetExperience(int exp)
                {
                    _experience = exp;
                    return this;
                }

                public MonsterSaveData.MonsterSaveDataBuilder SetMonsterQuality(GeneralQuality quality)
                {
                    _monsterQuality = quality;
                    return this;
                }

                public MonsterSaveData.MonsterSaveDataBuilder SetId(int id)
                {
                    _instanceId = id;
                    return this;
                }

                public MonsterSaveData.MonsterSaveDataBuilder SetActiveRunes(Rune[] runes)
                {
                    _activeRunes = runes;
                    return this;
                }

                public MonsterSaveData.MonsterSaveDataBuilder SetName(string name)
                {
                    _name = name;
                    return this;
                }
            }
        }
    }
    
    /// <summary>
    /// Earlier root layout, with the same keys as SaveData and differing only in the type of the
    /// player section, so one file can be read as either. It reuses SaveData.MonstersSaveData, so
    /// monsters are read the same way in both layouts.
    /// </summary>
    [Serializable]
    public class SaveDataOld: ISavable
    {
        public SaveDataOld() {}
        
        [JsonProperty("playerInfoData")]
        public PlayerSaveDataOld PlayerInfo { get; private set; }

        [JsonProperty("monstersData")]
        public SaveData.MonstersSaveData MonstersData { get; private set; }
        
        [JsonProperty("statistics")]
        public JObject Statistics { get; private set; }

        /// <summary>
        /// ProcessData decides on migration from SaveData.Version before this type is deserialized.
        /// </summary>
        [JsonProperty("version"), DefaultValue(SaveData.VERSION)]
        public int Version { get; private set; }

    }

    /// <summary>
    /// Flat player record of the earlier layout. Its scalar fields map one to one onto
    /// PlayerGeneralSaveData in the conversion constructor, while quests, runes and events stay at
    /// the player level.
    /// </summary>
    public class PlayerSaveDataOld : ISavable
    {
        public PlayerSaveDataOld() {}

        [JsonProperty("level")]
        public int PlayerLevel { get; private set; }
            
        [JsonProperty("levelupTime", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(0)]
        public long PlayerLastLevelUpTime { get; private set; }
            
        [JsonProperty("login", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(null)]
        public string Login { get; private set; }
            
        [JsonProperty("lastEnergyTime")]
        public long LastEnergyTime { get; private set; }
            
        [JsonProperty("lastArenaEnergyTime")]
        public long LastArenaEnergyTime { get; private set; }

        [JsonProperty("resourcesCount")]
        public int[] ResourcesCount { get; private set; }
            
        [JsonProperty("extentionsBought")]
        public int ExtentionsBought { get; private set; }
            
        [JsonProperty("name")]
        public string PlayerName { get; private set; }
            
        [JsonProperty("activatedMonsters")]
        public int[] ActivatedMonsters { get; private set; }

        [JsonProperty("savedDropChances")]
        public SavedDropChances SavedDropChances { get; private set; }
            
        [JsonProperty("time_reg")]
        public long RegistrationTime { get; private set; }
            
        [JsonProperty("time_upt")]
        public long LastUpdateTime { get; private set; }
        
        /// <summary>
        /// A file without time_upt_max leaves this at 0, which migration then copies into
        /// LastUpdateTimeMax.
        /// </summary>
        [JsonProperty("time_upt_max")]
        [DefaultValue(0)]
        public long LastUpdateTimeMax { get; private set; }
            
        [JsonProperty("time_msk")] 
        public long AccumulatedTimeMistake { get; private set; }
            
        [JsonProperty("tutorial")]
        public int Tutorial { get; private set; }
            
        [JsonProperty("login_day")]
        public int LastLoginDay { get; private set; }

        [JsonProperty("quests")]
        public Dictionary<string, Dictionary<string, JArray>> Quests { get; private set; }
        
        [JsonProperty("runes", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(null)]
        public List<Rune> Runes { get; private set; }
            
        [JsonProperty("events", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(null), JsonConverter(typeof(PlayerEventsConverter))]
        public List<PlayerEvent> Events { get; private set; }

        /// <summary>
        /// This is the player's own version field, distinct from the root version the loader
        /// checks; it migrates into PlayerGeneralSaveData.PlayerVersion.
        /// </summary>
        [JsonProperty("version")]
        public int PlayerVersion { get; private set; }
    }
}
