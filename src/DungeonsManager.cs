/*
 * Builds and serves a static catalogue of dungeons from a DungeonsMeta description, together with
 * the nested data types for difficulties, levels, waves, monsters and weighted drop tables.
 * PrepareDungeons must run before any lookup. It stores the story, dungeon and Evee lists by type,
 * finds the tutorial, numbers each dungeon, fixes energy prices per difficulty, and then prepares
 * every dungeon. Preparing a dungeon links each difficulty back to it and derives scaled levels
 * for higher difficulties from the difficulty below. Levels then reach the catalogue through these
 * back-links for navigation and pricing. Drop rolls write into one static LevelDrop and use
 * per-player saved chances, so a roll that misses raises the odds of later ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Game.Main;
using Game.Utils;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using FENNOVO;
using UnityEngine;

[Serializable]
public class DungeonsManager
{
    /// <summary>
    /// One dungeon: its difficulties as read from JSON, plus its type, its 1-based position in its
    /// type's list, and a flat list of every level. The last three are filled only by
    /// DungeonsManager.PrepareDungeons.
    /// </summary>
    [Serializable]
    public class Dungeon
    {
        [JsonProperty("dungeonName")] public string m_DungeonName;

        [JsonProperty("eventName")] public string m_EventName;

        [JsonProperty("iconName")] public string m_IconName;

        /// <summary>
        /// Indexed by difficulty value minus one, so entries must be ordered Normal, Hard, Hell for
        /// GetDungeonByDifficulty and the scaling in PrepareDifficulty to find the right entry.
        /// </summary>
        [JsonProperty("dungeonDifficulty")] public List<DungeonDifficulty> m_DungeonDiffuculty;

        /// <summary>
        /// Built by PrepareDungeon after each difficulty is prepared, so it also contains the
        /// levels that scaling generates for higher difficulties.
        /// </summary>
        public List<DungeonLevel> m_AllLevelsTogether;

        public DungeonType m_DungeonType;

        /// <summary>
        /// 1-based, assigned by ApplyOrderAndTypeToDungeon from the list position; the previous and
        /// next lookups below depend on it.
        /// </summary>
        public int m_DungeonOrder;

        [JsonConstructor]
        public Dungeon([JsonProperty("dungeonName")] string name, [JsonProperty("eventName")] string eventName,
            [JsonProperty("iconName")] string iconName,
            [JsonProperty("dungeonDifficulty")] List<DungeonDifficulty> dungeonDiffuculty)
        {
            m_DungeonName = name;
            m_IconName = iconName;
            m_EventName = eventName;
            m_DungeonDiffuculty = dungeonDiffuculty;
        }

        /// <summary>
        /// Maps Normal (1) to index 0, Hard to 1 and Hell to 2. None and easy both have value 0,
        /// which gives index -1 and throws.
        /// </summary>
        public DungeonDifficulty GetDungeonByDifficulty(Difficulty difficulty)
        {
            return m_DungeonDiffuculty[(int) difficulty - 1];
        }

        /// <summary>
        /// Difficulties are handled in list order. This matters because SetDungeon on Hard or Hell
        /// reads the already prepared levels of the difficulty before it.
        /// </summary>
        public void PrepareDungeon()
        {
            m_AllLevelsTogether = new List<DungeonLevel>();
            for (int i = 0; i < m_DungeonDiffuculty.Count; i++)
            {
                // Must come before the levels are gathered, because for scaled higher difficulties
                // SetDungeon replaces m_Levels with a new list.
                m_DungeonDiffuculty[i].SetDungeon(this);
                if (m_DungeonDiffuculty[i].m_Levels != null)
                    for (int j = 0; j < m_DungeonDiffuculty[i].m_Levels.Count; j++)
                        m_AllLevelsTogether.Add(m_DungeonDiffuculty[i].m_Levels[j]);
            }
        }

        /// <summary>
        /// The order is 1-based, so the previous dungeon sits at index order minus 2. For example,
        /// order 3 reads index 1, which holds order 2.
        /// </summary>
        public Dungeon GetPreviousDungeon()
        {
            if (m_DungeonOrder == 1)
                return null;
            return GetAllDungeonsByType(m_DungeonType)[m_DungeonOrder - 2];
        }

        /// <summary>
        /// An order of k is the index of the dungeon with order k+1, so list[m_DungeonOrder] is the
        /// next one. The last dungeon returns null.
        /// </summary>
        public Dungeon GetNextDungeon()
        {
            List<Dungeon> list = GetAllDungeonsByType(m_DungeonType);
            if (m_DungeonOrder == list.Count)
                return null;
            return list[m_DungeonOrder];
        }

        /// <summary>
        /// Always reads the Normal difficulty, whatever difficulty the caller is playing.
        /// </summary>
        public DungeonLevel GetTheLastLevel()
        {
            List<DungeonLevel> lvls = GetDungeonByDifficulty(Difficulty.Normal).m_Levels;
            return lvls[lvls.Count - 1];
        }
    }

    /// <summary>
    /// One difficulty tier of a dungeon. It holds its own levels or derives them from the tier
    /// below, a fallback drop table for levels without their own, and scale factors used by
    /// PrepareDifficulty.
    /// </summary>
    public class DungeonDifficulty
    {
        [JsonProperty("difficulty"), JsonConverter(typeof(StringEnumConverter)), DefaultValue(Difficulty.Normal)]
        public Difficulty m_Difficulty;

        [JsonProperty("levels", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(null)]
        public List<DungeonLevel> m_Levels;

        [JsonProperty("difScale", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(0)]
        public float m_DifficultyScale;

        [JsonProperty("expScale", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(0)]
        public float m_ExpScale;

        /// <summary>
        /// Back-link set by SetDungeon; it is needed before PrepareDifficulty or
        /// GetPreviousDifficulty can run.
        /// </summary>
        [JsonIgnore] public Dungeon m_Dungeon;

        [JsonProperty("drop")] public DropInLevel m_GeneralDrop;

        /// <summary>
        /// Json.NET builds each level before this constructor runs, so the levels already exist
        /// here and can be numbered. Numbers start at 1 to match DungeonLevel.m_LevelOrder.
        /// </summary>
        [JsonConstructor]
        public DungeonDifficulty([JsonProperty("difficulty")] Difficulty dif,
            [JsonProperty("levels", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(null)]
            List<DungeonLevel> lvls, [JsonProperty("drop")] DropInLevel drop,
            [JsonProperty("difScale", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(0)]
            float scale,
            [JsonProperty("expScale", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(0)]
            float expScale)
        {
            m_Difficulty = dif;
            m_Levels = lvls;
            m_GeneralDrop = drop;
            // Turns raw weights into chances once at load time, so rolls later only read m_Chance.
            if (m_GeneralDrop != null)
                m_GeneralDrop.CalculateChances();

            if (m_Levels != null)
            {
                for (int i = 0; i < m_Levels.Count; i++)
                {
                    m_Levels[i].SetInfo(this, i + 1);
                }
            }

            m_DifficultyScale = scale;
            m_ExpScale = expScale;
        }

        /// <summary>
        /// Normal returns null; any other tier returns the tier whose enum value is one lower.
        /// </summary>
        public DungeonDifficulty GetPreviousDifficulty()
        {
            if (m_Difficulty == Difficulty.Normal)
                return null;
            return m_Dungeon.GetDungeonByDifficulty(m_Difficulty - 1);
        }

        public DungeonLevel GetTheLastLevel()
        {
            return m_Levels[m_Levels.Count - 1];
        }

        /// <summary>
        /// Runs only when the scale is above 0.01, so a missing or zero difScale leaves the JSON
        /// levels untouched.
        /// </summary>
        public void PrepareDifficulty()
        {
            if (m_DifficultyScale > 0.01f)
            {
                if (m_Difficulty != Difficulty.Normal)
                {
                    // Hard or Hell discards any levels of its own and rebuilds one level per level
                    // of the tier below. The tier below must therefore be prepared first and must
                    // have levels.
                    DungeonDifficulty prev = m_Dungeon.GetDungeonByDifficulty(m_Difficulty - 1);
                    m_Levels = new List<DungeonLevel>(prev.m_Levels.Count);
                    for (int i = 0; i < prev.m_Levels.Count; i++)
                    {
                        DungeonLevel newLevel =
                            new DungeonLevel(prev.m_Levels[i], m_DifficultyScale);
                        // Overwrites the experience set by the copy constructor. expScale wins
                        // when above 0.01, otherwise the difficulty scale is used. For example,
                        // 200 experience with expScale 1.5 gives 300.
                        newLevel.m_WinExperience = HelpMethods.Round(prev.m_Levels[i].m_WinExperience *
                                                                     (m_ExpScale > 0.01f ? m_ExpScale : m_DifficultyScale));
                        // Copies get no m_Drop, so their rolls fall back to this tier's
                        // m_GeneralDrop.
                        newLevel.SetInfo(this, i + 1);
                        m_Levels.Add(newLevel);
                    }
                }
                else
                {
                    // Normal scales its own JSON levels in place. Running this a second time would
                    // scale the monsters again.
                    for (int i = 0; i < m_Levels.Count; i++)
                    {
                        m_Levels[i].ScaleWaves(m_DifficultyScale);
                    }
                }
            }
        }

        /// <summary>
        /// Linking and preparing happen together here, and PrepareDungeon calls this exactly once
        /// per difficulty.
        /// </summary>
        public void SetDungeon(Dungeon dung)
        {
            m_Dungeon = dung;
            PrepareDifficulty();
        }
    }

    /// <summary>
    /// A wave enemy that can also act as a reward item; granting it summons m_Count heroes with its
    /// name, grade, level and quality.
    /// </summary>
    [Serializable]
    public class DungeonMonster : BasicParams.Item
    {
        [JsonProperty("name")] public string m_Name;
        [JsonProperty("grade")] public int m_Grade;
        [JsonProperty("level")] public int m_Level;
        [JsonProperty("generalQuality"), JsonConverter(typeof(StringEnumConverter)), DefaultValue(GeneralQuality.Common)] public GeneralQuality m_Quality;
        [JsonProperty("scale")] public float m_BossScale;
        /// <summary>
        /// Defaults to 1 when "count" is absent from the JSON.
        /// </summary>
        [JsonProperty("count", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(1)] public int m_Count = 1;

        public override void GiveToPlayer(PlayerInfo playerInfo)
        {
            base.GiveToPlayer(playerInfo);
            for (int i = 0; i < m_Count; i++)
            {
                MyMonster summoned;
                playerInfo.SummonHero(m_Name, m_Grade, m_Level,
                    m_Quality, out summoned);
            }
        }
    }

    [Serializable]
    public class DungeonWave
    {
        [JsonProperty("monsters")] public List<DungeonMonster> m_DungeonMonsters;

        [JsonProperty("params")] public DungeonWaveParams m_Params;

        [Serializable]
        public class DungeonWaveParams
        {
            [JsonProperty("talk_before", DefaultValueHandling = DefaultValueHandling.Ignore),
             DefaultValue(typeof(List<Talk>), "[]"),
             JsonConverter(typeof(TalkConverter), ',', ':')]
            public List<Talk> m_TalksBefore;

            /// <summary>
            /// Talk lists default to empty when absent and are parsed by TalkConverter with ',' and
            /// ':' as separators.
            /// </summary>
            [JsonProperty("talk_after", DefaultValueHandling = DefaultValueHandling.Ignore),
             DefaultValue(typeof(List<Talk>), "[]"),
                JsonConverter(typeof(TalkConverter), ',', ':')]
            public List<Talk> m_TalksAfter;

            /// <summary>
            /// A value of -1 means the wave has no camera of its own, and GetCameraNumber falls
            /// back to the level's value.
            /// </summary>
            [JsonProperty("cameraNumber", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(-1)]
            public int m_CameraNumber = -1;

            /// <summary>
            /// A value of -1 means the wave has no respawn point of its own, and GetEnemyRespawn
            /// falls back to the level's value.
            /// </summary>
            [JsonProperty("enemyRespawnNumber", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(-1)]
            public int m_EnemyRespawnNumber = -1;
        }
    }

    public class Talk
    {
        public PrefabManager.CharacterName Talker;
        public string Message;
        public int AnimId;

        /// <summary>
        /// The talker name is parsed into PrefabManager.CharacterName by EnumHelper when the talk
        /// is created.
        /// </summary>
        public Talk(string talker, string msg, int animId)
        {
            Talker = EnumHelper.ParseEnum<PrefabManager.CharacterName>(talker);
            Message = msg;
            AnimId = animId;
        }
    }

    /// <summary>
    /// Normal is 1, so value minus one indexes difficulty lists and the price array. Count is 4,
    /// which sizes the price array at 3.
    /// </summary>
    public enum Difficulty
    {
        None,
        easy = 0,
        Normal,
        Hard,
        Hell,
        Count
    }

    [Serializable]
    public class DungeonLevel
    {
        /// <summary>
        /// One static result object shared by every level. Each roll clears it and returns this
        /// same instance, so callers must read it before the next roll.
        /// </summary>
        public static LevelDrop m_LevelDrop = new LevelDrop();

        public class LevelDrop
        {
            public string m_Monster;
            public MyMonster m_MyMonster;
            public Rune m_Rune;

            public bool m_CancelledDrop;

            /// <summary>
            /// Amounts per resource, indexed by casting PlayerInfo.ResourceType to int.
            /// </summary>
            public int[] m_Resources = new int[25];

            public void ClearDrop()
            {
                for (int i = 0; i < m_Resources.Length; i++)
                {
                    m_Resources[i] = 0;
                }

                m_Monster = null;
                m_MyMonster = null;
                m_Rune = null;
                m_CancelledDrop = false;
            }

            /// <summary>
            /// Adds arena points into a single resource slot. A result other than Victory or Defeat
            /// leaves the amount at 0.
            /// </summary>
            public LevelDrop MakeDropForArena(WinMatchOver.MatchResult result)
            {
                ClearDrop();

                int res = 0;

                switch (result)
                {
                    case WinMatchOver.MatchResult.Victory:
                        res = BasicParams.m_GameConstants.m_ArenaWinPoints;
                        break;
                    case WinMatchOver.MatchResult.Defeat:
                        res = BasicParams.m_GameConstants.m_ArenaLosePoints;
                        break;
                }

                m_Resources[22] = res;

                return this;
            }

            /// <summary>
            /// Adds exactly one entry: the monster if set, else the rune, else the first positive
            /// resource from index 3 up. Dictionary.Add throws if the key is already present.
            /// </summary>
            public void AddDropForAnalytics(Dictionary<string, object> d)
            {
                if (m_Monster != null)
                {
                    d.Add("monster", m_Monster);
                }
                else if (m_Rune != null)
                {
                    d.Add("rune", m_Rune.RuneType.ToString());
                }
                else
                {
                    for (int i = 3; i < m_Resources.Length; i++)
                    {
                        if (m_Resources[i] > 0)
                        {
                            d.Add(((PlayerInfo.ResourceType) i).ToString(), m_Resources[i]);
                            break;
                        }
                    }
                }
            }
        }

        [JsonProperty("levelName")] public string m_LevelName;

        [JsonProperty("waves")] public List<DungeonWave> m_DungeonWaves;

        /// <summary>
        /// Level-wide camera and respawn values used when a wave's own value is -1.
        /// </summary>
        [JsonProperty("cameraNumber")] private int m_CameraNumber;

        [JsonProperty("enemyRespawnNumber")] private int m_EnemyRespawnNumber;

        [JsonProperty("experience")] public int m_WinExperience;

        /// <summary>
        /// Filled only through the JSON constructor's "drop" argument. Levels created by the copy
        /// constructor leave it null.
        /// </summary>
        [JsonIgnore] public DropInLevel m_Drop;


        [JsonIgnore] public DungeonDifficulty m_DungeonDifficulty;

        /// <summary>
        /// 1-based position within its difficulty, set by SetInfo; the navigation, drop and rune
        /// logic use it.
        /// </summary>
        [JsonIgnore] public int m_LevelOrder;

        /// <summary>
        /// Json.NET sets waves and experience after this constructor returns. The drop table's
        /// chances are computed here once.
        /// </summary>
        [JsonConstructor]
        public DungeonLevel([JsonProperty("levelName")] string name,
            [JsonProperty("enemyRespawnNumber")] int respawnNumber,
            [JsonProperty("cameraNumber")] int cameraNumber, [JsonProperty("drop")] DropInLevel drop)
        {
            m_LevelName = name;
            m_CameraNumber = cameraNumber;
            m_EnemyRespawnNumber = respawnNumber;
            m_Drop = drop;
            if (m_Drop != null)
            {
                m_Drop.CalculateChances();
            }
        }

        /// <summary>
        /// Deep-copies the waves and monsters so that ScaleWaves at the end changes only the copy.
        /// Talk lists are shared by reference with the source level. The drop table is not copied.
        /// </summary>
        public DungeonLevel(DungeonLevel level, float scale)
        {
            m_LevelName = level.m_LevelName;
            m_CameraNumber = level.m_CameraNumber;
            m_EnemyRespawnNumber = level.m_EnemyRespawnNumber;
            m_WinExperience = HelpMethods.Round(level.m_WinExperience * scale);
            m_DungeonWaves = new List<DungeonWave>();
            for (int i = 0; i < level.m_DungeonWaves.Count; i++)
            {
                DungeonWave prevWav = level.m_DungeonWaves[i];
                DungeonWave wav = new DungeonWave();
                wav.m_Params = new DungeonWave.DungeonWaveParams();
                wav.m_Params.m_EnemyRespawnNumber = prevWav.m_Params.m_EnemyRespawnNumber;
                wav.m_Params.m_CameraNumber = prevWav.m_Params.m_CameraNumber;
                wav.m_Params.m_TalksBefore = prevWav.m_Params.m_TalksBefore;
                wav.m_Params.m_TalksAfter = prevWav.m_Params.m_TalksAfter;
                wav.m_DungeonMonsters = new List<DungeonMonster>(prevWav.m_DungeonMonsters.Count);
                for (int j = 0; j < prevWav.m_DungeonMonsters.Count; j++)
                {
                    DungeonMonster prevMon = prevWav.m_DungeonMonsters[j];
                    DungeonMonster mon = new DungeonMonster();
                    mon.m_Name = prevMon.m_Name;
                    mon.m_Quality = prevMon.m_Quality;
                    mon.m_Grade = prevMon.m_Grade;
                    mon.m_Level = prevMon.m_Level;
                    mon.m_BossScale = prevMon.m_BossScale;
                    mon.m_Count = prevMon.m_Count;
                    wav.m_DungeonMonsters.Add(mon);
                }

                m_DungeonWaves.Add(wav);
            }

            ScaleWaves(scale);
        }

        /// <summary>
        /// The tutorial dungeon is free. Other levels are priced by their difficulty through
        /// m_PricePerDifficulty, which PrepareDungeons must have filled.
        /// </summary>
        public BasicParams.Price m_EnergyPrice
        {
            get
            {
                if (m_DungeonDifficulty.m_Dungeon == m_Tutorial)
                {
                    return BasicParams.Price.ZeroEnergyPrice;
                }

                return m_PricePerDifficulty[(int) m_DungeonDifficulty.m_Difficulty - 1];
            }
        }

        public bool IsTutorial()
        {
            return m_Tutorial == m_DungeonDifficulty.m_Dungeon;
        }

        public BasicParams.Price GetNextLevelPrice()
        {
            DungeonLevel next = GetNextLevel();
            // Returns null on the last level of a difficulty.
            return next == null ? null : next.m_EnergyPrice;
        }

        /// <summary>
        /// waveNum is 1-based. A wave camera of 0 or more wins; -1 falls back to the level's
        /// camera.
        /// </summary>
        public int GetCameraNumber(int waveNum)
        {
            return m_DungeonWaves[waveNum - 1].m_Params.m_CameraNumber >= 0
                ? m_DungeonWaves[waveNum - 1].m_Params.m_CameraNumber
                : m_CameraNumber;
        }

        public int GetEnemyRespawn(int waveNum)
        {
            return m_DungeonWaves[waveNum - 1].m_Params.m_EnemyRespawnNumber >= 0
                ? m_DungeonWaves[waveNum - 1].m_Params.m_EnemyRespawnNumber
                : m_EnemyRespawnNumber;
        }

        public DungeonWave GetTheLastWave()
        {
            return m_DungeonWaves[m_DungeonWaves.Count - 1];
        }

        public int GetWavesCount()
        {
            return m_DungeonWaves.Count;
        }

        /// <summary>
        /// Levels are 1-based, so order 1 has no previous level and order k reads index k-2.
        /// </summary>
        public DungeonLevel GetPreviousLevel()
        {
            if (m_LevelOrder == 1)
                return null;
            return m_DungeonDifficulty.m_Levels[m_LevelOrder - 2];
        }

        public DungeonLevel GetNextLevel()
        {
            if (m_LevelOrder == m_DungeonDifficulty.m_Levels.Count)
                return null;
            return m_DungeonDifficulty.m_Levels[m_LevelOrder];
        }

        /// <summary>
        /// Rewrites each monster's grade and level in place. MonstersManager computes them from the
        /// current grade and level, the monster's natural grade and the scale. Every monster name
        /// must be known to MonstersManager.
        /// </summary>
        public void ScaleWaves(float scale)
        {
            for (int i = 0; i < m_DungeonWaves.Count; i++)
            {
                DungeonWave wav = m_DungeonWaves[i];
                for (int j = 0; j < wav.m_DungeonMonsters.Count; j++)
                {
                    DungeonMonster mon = wav.m_DungeonMonsters[j];
                    Monster mInfo = MonstersManager.GetMonsterByName(mon.m_Name);
                    MonstersManager.CalculateScaledMonsterParams(mon.m_Grade, mon.m_Level,
                        mInfo.m_Params.Params.m_NaturalGrade,
                        scale, out mon.m_Grade,
                        out mon.m_Level);
                }
            }
        }

        public void SetInfo(DungeonDifficulty dif, int number)
        {
            m_DungeonDifficulty = dif;
            m_LevelOrder = number;
        }

        /// <summary>
        /// Adds one drop into the shared m_LevelDrop and pays for it from the player's saved
        /// chances. The defeat flag changes only resource drops.
        /// </summary>
        private void AddDrop(DropInLevel.Drop d, SavedDropChances chances, int monstersCountInDrop, bool defeat = false)
        {
            switch (d.m_DropType)
            {
                case DropInLevel.DropType.Resource:
                    DropInLevel.DropResource resDrop = d as DropInLevel.DropResource;
                    if (defeat)
                    {
                        // On defeat the amount is a random int from m_Min up to but excluding
                        // m_Max, times m_DefeatExpScale, truncated. Saved chances are not read or
                        // changed.
                        int chance = (int) (UnityEngine.Random.Range(d.m_Min, d.m_Max) *
                                            BasicParams.m_GameConstants.m_DefeatExpScale);
                        if (chance > 0)
                            m_LevelDrop.m_Resources[(int) resDrop.m_ResourceType] += chance;
                    }
                    else
                    {
                        // The saved carry for this resource is added to the roll and the sum is
                        // clamped to the range. For example, min 10, max 20, roll 12 and carry 5
                        // give 17.
                        float chance = chances.GetDropChance(resDrop.m_ResourceType);
                        int val =
                            (int) Mathf.Clamp(UnityEngine.Random.Range(d.m_Min, d.m_Max) + chance, d.m_Min,
                                d.m_Max);
                        if (val > 0)
                        {
                            m_LevelDrop.m_Resources[(int) resDrop.m_ResourceType] += val;
                            // The granted amount is subtracted from the carry. In the example
                            // above the carry of 5 drops to -12, which makes later rolls for this
                            // resource smaller.
                            chances.AddResourcesChance(resDrop.m_ResourceType, -val);
                        }
                    }


                    break;
                case DropInLevel.DropType.Monster:
                    DropInLevel.DropMonster dropMonster = d as DropInLevel.DropMonster;
                    m_LevelDrop.m_Monster = dropMonster.m_MonsterName;
                    // Monster chance is shared by every monster drop, and each monster entry adds
                    // its chance divided by the count in SaveDropChances. Taking one back by
                    // 1/count balances that.
                    chances.AddMonsterChance(-1f / monstersCountInDrop);
                    break;
                case DropInLevel.DropType.Rune:
                    DropInLevel.DropRune runeDrop = d as DropInLevel.DropRune;
                    m_LevelDrop.m_Rune = runeDrop.DropRandomRune(this, chances);
                    // Each rune drop adds m_Chance to the rune carry per roll, so a granted rune
                    // removes one full unit.
                    chances.AddRuneChance(-1f);
                    break;
            }
        }

        /// <summary>
        /// Grants only the guaranteed entries (negative weight), with defeat scaling on resources.
        /// No weighted roll happens.
        /// </summary>
        public LevelDrop GiveSmallDropBecauseOfDefeat(PlayerInfo playerInfo)
        {
            m_LevelDrop.ClearDrop();
            // A level without its own table, or whose table has no items, uses the difficulty's
            // general drop.
            DropInLevel drop = m_Drop == null || m_Drop.m_AllDrop == null
                ? m_DungeonDifficulty.m_GeneralDrop
                : m_Drop;
            if (drop != null)
            {
                for (int i = 0; i < drop.m_AllDrop.Count; i++)
                {
                    DropInLevel.Drop d = drop.m_AllDrop[i];
                    if (d.m_Weight < 0f)
                    {
                        AddDrop(d, playerInfo.m_SavedDropChances, drop.m_MonstersCountInDrop, true);
                    }
                }
            }

            return m_LevelDrop;
        }

        /// <summary>
        /// Rolls a win in four passes that must stay in order. Saved chances are accumulated first,
        /// final chances are then computed and summed, guaranteed entries are granted, and one
        /// weighted entry is finally picked by roulette.
        /// </summary>
        public LevelDrop CalculateLevelDrop(PlayerInfo playerInfo)
        {
            m_LevelDrop.ClearDrop();

            DropInLevel drop = m_Drop == null || m_Drop.m_AllDrop == null
                ? m_DungeonDifficulty.m_GeneralDrop
                : m_Drop;
            if (drop != null)
            {
                float totalChance = 0f;
                // Every entry adds to the saved carry before any final chance is read, so the
                // current run's share already counts this time.
                for (int i = 0; i < drop.m_AllDrop.Count; i++)
                {
                    DropInLevel.Drop d = drop.m_AllDrop[i];
                    d.SaveDropChances(playerInfo.m_SavedDropChances, m_LevelOrder, drop.m_MonstersCountInDrop);
                }

                // Final chances are cached in m_FinalChanceWithSavedValues. The guaranteed grants
                // below change the saved values but not these cached numbers, which the roulette
                // uses. Entries with weight 0 are skipped both here and in the roulette.
                for (int i = 0; i < drop.m_AllDrop.Count; i++)
                {
                    DropInLevel.Drop d = drop.m_AllDrop[i];
                    float finalChance = d.CalculateFinalChance(playerInfo.m_SavedDropChances);
                    if (d.m_Weight > 0f)
                    {
                        totalChance += finalChance;
                    }
                }

                for (int i = 0; i < drop.m_AllDrop.Count; i++)
                {
                    DropInLevel.Drop d = drop.m_AllDrop[i];
                    if (d.m_Weight < 0f)
                    {
                        AddDrop(d, playerInfo.m_SavedDropChances, drop.m_MonstersCountInDrop);
                    }
                }

                // Roulette pick. With finals 0.3 and 0.5, the total is 0.8; a random 0.6 passes
                // the first entry, leaves 0.3, and selects the second.
                float finalRandom = UnityEngine.Random.value * totalChance;

                for (int i = 0; i < drop.m_AllDrop.Count; i++)
                {
                    DropInLevel.Drop d = drop.m_AllDrop[i];
                    if (d.m_Weight > 0f)
                    {
                        if (finalRandom <= d.m_FinalChanceWithSavedValues)
                        {
                            AddDrop(d, playerInfo.m_SavedDropChances, drop.m_MonstersCountInDrop);
                            break;
                        }
                        else
                        {
                            finalRandom -= d.m_FinalChanceWithSavedValues;
                        }
                    }
                }
            }

            return m_LevelDrop;
        }
    }

    [Serializable]
    public class DropInLevel
    {
        [Serializable]
        public abstract class Drop
        {
            [JsonProperty("dropType")] public DropType m_DropType;
            [JsonProperty("average")] public float m_Average;

            /// <summary>
            /// Defaults to -1, so an entry without "weight" counts as guaranteed.
            /// </summary>
            [JsonProperty("weight")] public float m_Weight = -1f;
            [JsonProperty("dropMin")] public int m_Min;
            [JsonProperty("dropMax")] public int m_Max;
            /// <summary>
            /// Set by DropInLevel.CalculateChances: the share of this entry among the weighted
            /// entries.
            /// </summary>
            [JsonIgnore] public float m_Chance;
            /// <summary>
            /// m_Chance plus what the saved carry contributes, cached for the roulette in
            /// CalculateLevelDrop.
            /// </summary>
            [JsonIgnore] public float m_FinalChanceWithSavedValues;

            public virtual void SaveDropChances(SavedDropChances chances, int levelNum, int monstersCount)
            {
            }

            public virtual bool CheckDropForError()
            {
                return true;
            }

            public virtual void Init()
            {
            }

            public virtual float CalculateFinalChance(SavedDropChances chances)
            {
                m_FinalChanceWithSavedValues = m_Chance;
                return m_FinalChanceWithSavedValues;
            }
        }

        [Serializable]
        public class DropResource : Drop
        {
            [JsonProperty("resourceType"), JsonConverter(typeof(StringEnumConverter))]
            public PlayerInfo.ResourceType m_ResourceType;

            [JsonProperty("perStageIncrease")] public float m_PerStageIncrease;


            public override void SaveDropChances(SavedDropChances chances, int levelNum, int monstersCount)
            {
                base.SaveDropChances(chances, levelNum, monstersCount);

                // Weighted entries add chance × average × stage factor; guaranteed ones use 1 in
                // place of the chance. For example, chance 0.25, average 100, level 3 and
                // per-stage increase 0.1 give 0.25 × 100 × 1.2 = 30.
                float raznost = ((m_Weight > 0f ? m_Chance : 1f) * m_Average *
                                 (1f + (levelNum - 1) * m_PerStageIncrease));
                chances.AddResourcesChance(m_ResourceType, raznost);
            }

            /// <summary>
            /// CalculateFinalChance divides by m_Average, so an average below float.Epsilon is
            /// logged and reported as an error.
            /// </summary>
            public override bool CheckDropForError()
            {
                if (m_Average < float.Epsilon)
                {
                    Debug.Log("ZERO DROP " + m_DropType + " ;m_Min = " + m_Min + " <>Max = " + m_Max +
                              " ;weight = " + m_Weight);
                    return false;
                }

                return true;
            }

            /// <summary>
            /// The carry is converted back into chance units by dividing by the average, and the
            /// result never goes below 0. For example, chance 0.25, carry 30 and average 100 give
            /// 0.55.
            /// </summary>
            public override float CalculateFinalChance(SavedDropChances chances)
            {
                m_FinalChanceWithSavedValues =
                    Mathf.Max(0f,
                        m_Chance + chances.GetDropChance(m_ResourceType) / m_Average);
                return m_FinalChanceWithSavedValues;
            }
        }

        [Serializable]
        public class DropMonster : Drop
        {
            [JsonProperty("name")] public string m_MonsterName;

            /// <summary>
            /// Spreads this entry's chance over all weighted monster entries (monstersCount from
            /// CalculateChances), because they share one monster carry.
            /// </summary>
            public override void SaveDropChances(SavedDropChances chances, int levelNum, int monstersCount)
            {
                base.SaveDropChances(chances, levelNum, monstersCount);
                chances.AddMonsterChance(m_Chance / monstersCount);
            }

            public override float CalculateFinalChance(SavedDropChances chances)
            {
                m_FinalChanceWithSavedValues =
                    Mathf.Max(0f,
                        m_Chance + chances.GetMonsterChance());
                return m_FinalChanceWithSavedValues;
            }
        }

        [Serializable]
        public class DropItem : Drop
        {
            
        }

        [Serializable]
        public class DropRune : Drop
        {
            [JsonProperty("runeType")] public RuneType m_RuneType;

            [JsonProperty("gradeProbability", DefaultValueHandling = DefaultValueHandling.Ignore),
             JsonConverter(typeof(StringToArrayConverter<float>), ','), DefaultValue(null)]
            public float[] m_GradeProbability;

            [JsonProperty("qualityProbability", DefaultValueHandling = DefaultValueHandling.Ignore),
             JsonConverter(typeof(StringToArrayConverter<float>), ','), DefaultValue(null)]
            public float[] m_QualityProbability;

            [JsonProperty("slot_per_level")]
            public int m_SlotPerLevel;
            
            /// <summary>
            /// Every rune entry feeds one shared rune carry, which DropRandomRune's grant reduces
            /// by 1.
            /// </summary>
            public override void SaveDropChances(SavedDropChances chances, int levelNum, int monstersCount)
            {
                base.SaveDropChances(chances, levelNum, monstersCount);
                chances.AddRuneChance(m_Chance);
            }

            public override float CalculateFinalChance(SavedDropChances chances)
            {
                m_FinalChanceWithSavedValues =
                    Mathf.Max(0f,
                        m_Chance + chances.GetRuneChance());
                return m_FinalChanceWithSavedValues;
            }

            /// <summary>
            /// Grade and quality are drawn by the saved-chance helpers from the probability arrays.
            /// </summary>
            public Rune DropRandomRune(DungeonLevel level, SavedDropChances chances)
            {
                int grade = chances.GetRandomRuneGrade(m_GradeProbability);
                int quality = chances.GetRandomRuneQuality(m_QualityProbability);
                // Unity's int Random.Range excludes the maximum, so this gives 1 to 6. The level
                // order is used only when it is below 7 and m_SlotPerLevel is nonzero.
                int levelOrder = level.m_LevelOrder >= 7 || m_SlotPerLevel == 0 ? UnityEngine.Random.Range(1, 7) : level.m_LevelOrder;
                // A rune type of 0 is replaced by a random value from 1 to 10.
                RuneType runeType = m_RuneType == 0 ? (RuneType) UnityEngine.Random.Range(1, 11) : m_RuneType;
                return Rune.GenerateRune((GeneralQuality) quality, grade, levelOrder, runeType);
            }

            /// <summary>
            /// When called, it replaces absent probability arrays with zero-filled arrays of 6
            /// grades and 5 qualities.
            /// </summary>
            public override void Init()
            {
                if (m_GradeProbability == null)
                {
                    m_GradeProbability = new float[6];
                    for (int i = 0; i < 6; i++)
                        m_GradeProbability[i] = 0f;
                }

                if (m_QualityProbability == null)
                {
                    int qualCount = 5;
                    m_QualityProbability = new float[qualCount];
                    for (int i = 0; i < qualCount; i++)
                        m_QualityProbability[i] = 0f;
                }
            }
        }

        public enum DropType
        {
            Resource,
            Monster,
            Item,
            Rune,
            Event
        }

        /// <summary>
        /// Parsed by DropConverter and defaults to an empty list when "items" is absent.
        /// </summary>
        [JsonProperty("items", DefaultValueHandling = DefaultValueHandling.Ignore),
         DefaultValue(typeof(List<Drop>), "[]"),
         JsonConverter(typeof(DropConverter))]
        public List<Drop> m_AllDrop;

        /// <summary>
        /// Number of monster entries with positive weight, recomputed by CalculateChances.
        /// </summary>
        public int m_MonstersCountInDrop;

        /// <summary>
        /// Turns weights into chances. If a default entry exists, weights are treated as
        /// percentages out of 100 and the default receives the remainder. Otherwise each chance is
        /// the weight divided by the sum of the positive weights.
        /// </summary>
        public void CalculateChances()
        {
            float sum = 0f;
            int defaultDrop = -1;
            m_MonstersCountInDrop = 0;
            for (int i = 0; i < m_AllDrop.Count; i++)
            {
                float weight = m_AllDrop[i].m_Weight;
                if (weight > 0f)
                {
                    sum += weight;
                    if (m_AllDrop[i] is DropMonster)
                        m_MonstersCountInDrop++;
                }
                else if (weight < -50f)
                    defaultDrop = i;
            }

            if (defaultDrop >= 0)
            {
                if (sum >= 100f)
                {
                    // The error is only logged. The default still receives 100 - sum, which is
                    // then 0 or less, so it drops out of the weighted set.
                    Debug.LogError("Drop error " + sum);
                }

                // Weights 30, 20 and -100 give a sum of 50, so the default gets 50 and the chances
                // become 0.3, 0.2 and 0.5. Entries between -50 and 0 keep weight and chance
                // unchanged and stay guaranteed.
                m_AllDrop[defaultDrop].m_Weight = 100f - sum;

                for (int i = 0; i < m_AllDrop.Count; i++)
                {
                    if (m_AllDrop[i].m_Weight > 0f)
                        m_AllDrop[i].m_Chance = m_AllDrop[i].m_Weight * 0.01f;
                }
            }
            else
            {
                // Here every entry is divided by the positive sum, so guaranteed entries get a
                // negative chance. Weights 1 and 3 give 0.25 and 0.75.
                for (int i = 0; i < m_AllDrop.Count; i++)
                {
                    m_AllDrop[i].m_Chance = m_AllDrop[i].m_Weight / sum;
                }
            }
        }
    }

    /// <summary>
    /// JSON root: the three dungeon lists that PrepareDungeons places by DungeonType.
    /// </summary>
    [Serializable]
    public class DungeonsMeta
    {
        [JsonProperty("dungeons")] public List<Dungeon> AllDungeons;
        [JsonProperty("story")] public List<Dungeon> Story;
        [JsonProperty("evee")] public List<Dungeon> Evee;
    }

    public enum DungeonType
    {
        Story = 0,
        Dungeon = 1,
        Evee = 2,
        Count,
    }

    /// <summary>
    /// Indexed by DungeonType value: Story 0, Dungeon 1, Evee 2. An entry is null when the meta has
    /// no list for it.
    /// </summary>
    public static List<Dungeon>[] m_AllDungeons;

    /// <summary>
    /// Found by name in the Evee list during PrepareDungeons; levels compare against it for free
    /// energy and IsTutorial.
    /// </summary>
    private static Dungeon m_Tutorial;

    /// <summary>
    /// Indexed by difficulty value minus one: Normal 10, Hard 15 and Hell 20 energy.
    /// </summary>
    private static BasicParams.Price[] m_PricePerDifficulty;

    /// <summary>
    /// Uses the first Evee dungeon's Normal levels and clamps the player level to 1 through the
    /// level count. With 30 levels, player level 0 picks the first level and 50 picks the last.
    /// </summary>
    public static DungeonLevel GetEveeByPlayerLevel(int playerLevel)
    {
        List<DungeonLevel> lvls = m_AllDungeons[(int) DungeonType.Evee][0]
            .GetDungeonByDifficulty(Difficulty.Normal).m_Levels;
        return lvls[Mathf.Clamp(playerLevel, 1, lvls.Count) - 1];
    }

    public static List<Dungeon> GetAllDungeonsByType(DungeonType type)
    {
        return m_AllDungeons[(int) type];
    }

    /// <summary>
    /// num is 1-based, matching m_DungeonOrder.
    /// </summary>
    public static Dungeon GetDungeonByNumber(DungeonType type, int num)
    {
        List<Dungeon> dungs = GetAllDungeonsByType(type);
        return dungs[num - 1];
    }

    /// <summary>
    /// Returns the first dungeon whose name matches by ordinal string equality, or null.
    /// </summary>
    public static Dungeon GetDungeonByName(DungeonType type, string name)
    {
        List<Dungeon> dungs = GetAllDungeonsByType(type);
        for (int i = 0; i < dungs.Count; i++)
        {
            if (string.Equals(name, dungs[i].m_DungeonName))
            {
                return dungs[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Writes the 1-based position and the type from the array slot into each dungeon. It must run
    /// before anything uses the previous or next lookups or GetAllDungeonsByType through a dungeon.
    /// </summary>
    private static void ApplyOrderAndTypeToDungeon()
    {
        for (int k = 0; k < m_AllDungeons.Length; k++)
        {
            List<Dungeon> dungs = m_AllDungeons[k];
            if (dungs != null)
            {
                DungeonType t = (DungeonType) k;
                for (int i = 0; i < dungs.Count; i++)
                {
                    dungs[i].m_DungeonOrder = i + 1;
                    dungs[i].m_DungeonType = t;
                }
            }
        }
    }

    public static Dungeon GetTutorialDungeon()
    {
        return m_Tutorial;
    }

    /// <summary>
    /// The order matters. Lists and ordering come before PrepareDungeon, and prices are fixed
    /// before any level's m_EnergyPrice is read.
    /// </summary>
    public static void PrepareDungeons(DungeonsMeta dm)
    {
        m_AllDungeons = new List<Dungeon>[(int) DungeonType.Count];
        m_AllDungeons[(int) DungeonType.Dungeon] = dm.AllDungeons;
        m_AllDungeons[(int) DungeonType.Story] = dm.Story;
        m_AllDungeons[(int) DungeonType.Evee] = dm.Evee;
        // Looked up before ordering, which is fine because the lookup is by name only.
        m_Tutorial = GetDungeonByName(DungeonType.Evee, "Tutorial");
        ApplyOrderAndTypeToDungeon();

        m_PricePerDifficulty = new BasicParams.Price[(int) Difficulty.Count - 1];
        m_PricePerDifficulty[(int) Difficulty.Normal - 1] =
            new BasicParams.Price(PlayerInfo.ResourceType.Energy, 10);
        m_PricePerDifficulty[(int) Difficulty.Hard - 1] =
            new BasicParams.Price(PlayerInfo.ResourceType.Energy, 15);
        m_PricePerDifficulty[(int) Difficulty.Hell - 1] =
            new BasicParams.Price(PlayerInfo.ResourceType.Energy, 20);

        // Null lists are skipped by the loop condition, so a meta missing a type still loads.
        for (int k = 0; k < m_AllDungeons.Length; k++)
        {
            for (int i = 0; m_AllDungeons[k] != null && i < m_AllDungeons[k].Count; i++)
            {
                m_AllDungeons[k][i].PrepareDungeon();
            }
        }
    }
}
