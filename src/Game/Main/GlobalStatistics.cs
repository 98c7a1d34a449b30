/*
 * Counts gameplay statistics in one JSON object, which LoadStatistics replaces and GetSaveData
 * exposes. The constructor builds the shared per-element and per-grade key tables once and
 * subscribes handlers to the event manager; those handlers turn kills, summons, evolutions,
 * power-ups, resource changes, purchases, name changes and match results into counter increments.
 * Long statistic names are translated to short JSON keys through LongToShortIds before storage,
 * while match-result keys are built per arena, practice or dungeon level and written directly.
 * Every increment reports its new value through OnStatChanged, and shop code uses per-bundle
 * purchase counters to enforce time-windowed buy limits.
 */
using System;
using static BasicParams;
using Game.Utils.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Game.Main
{
    public class GlobalStatistics
    {
        /// <summary>
        /// Top-level counters hold ints; grouped ones such as Buy, Limits and LimitsPT hold an
        /// object keyed by bundle id.
        /// </summary>
        private JObject m_Stat;
        // ReSharper disable once InconsistentNaming
        private EventManager m_EventManager;

        /// <summary>
        /// OnArenaOver keeps the arena streak within -10..10.
        /// </summary>
        private const int MaxStreak = 10;
        
        /// <summary>
        /// These long names are used in code; storage uses their LongToShortIds values.
        /// </summary>
        private const string KilledMonsters = "KilledMonsters";
        private const string ArenaStreak = "ArenaStreak";
        private const string SummonedMonsters = "SummonedMonsters";
        private const string EvolvedMonsters = "EvolvedMonsters";
        private const string MonsterAwakened = "MonsterAwakened";
        private const string PowerUps = "PowerUps";
        private const string SpendEnergy = "SpendEnergy";
        private const string EarnMagic = "EarnMagic";
        private const string IdleKills = "IdleKills";
        private const string Buy = "Buy";
        private const string Limits = "Limits";
        private const string LimitsPurchaseTime = "LimitsPT";

        /// <summary>
        /// SubscribeForEvents also stores the event manager that every increment notifies, so
        /// increments only work after it has run.
        /// </summary>
        public GlobalStatistics(EventManager ev)
        {
            m_Stat = new JObject();
            // The key tables are static, so only the first instance builds them and later
            // instances reuse them.
            if (KilledMonstersByType == null) PrepareKeys();
            SubscribeForEvents(ev);
        }

        public void LoadStatistics(JObject stat = null)
        {
            // Replaces the whole statistics object; a null argument starts from empty counters.
            m_Stat = stat ?? new JObject();
        }

        public JObject GetSaveData()
        {
            // Returns the live object, not a copy, so later increments show up in it.
            return m_Stat;
        }

        /// <summary>
        /// A missing key starts at 0, then the sum is written back and announced; with no "km" key,
        /// value 1 yields 1 and the manager receives ("km", 1).
        /// </summary>
        private int IncParameterPrivate(string name, int value = 1)
        {
            if (m_Stat[name] == null)
            {
                m_Stat.Add(name, 0);
            }

            int newValue = m_Stat[name].Get<int>() + value;
            m_Stat[name] = newValue;
            
            m_EventManager.OnStatChanged(name, newValue);

            return newValue;
        }
        
        /// <summary>
        /// Two-level variant: creates the outer object and the inner counter as needed, so name
        /// "buy" and bundle id X become {"buy":{"X":n}}.
        /// </summary>
        private int IncParameterPrivate(string name, string secondName, int value = 1)
        {
            if (m_Stat[name] == null)
            {
                m_Stat[name] = new JObject{{secondName, 0}};
            }
            if (m_Stat[name][secondName] == null)
            {
                m_Stat[name][secondName] = 0;
            }
            
            int newValue = m_Stat[name][secondName].Get<int>() + value;
            m_Stat[name][secondName] = newValue;
            
            m_EventManager.OnStatChanged(name, secondName, newValue);

            return newValue;
        }

        /// <summary>
        /// Every branch stores newValue and returns it; unlike the increment methods, it raises no
        /// OnStatChanged.
        /// </summary>
        private int SetParameterPrivate(string name, string secondName, int newValue)
        {
            if (m_Stat[name] == null)
            {
                m_Stat[name] = new JObject{{secondName, newValue}};
                return newValue;
            }
            if (m_Stat[name][secondName] == null)
            {
                m_Stat[name][secondName] = newValue;
                return newValue;
            }

            int finalValue = newValue;
            m_Stat[name][secondName] = finalValue;
            return finalValue;
        }

        /// <summary>
        /// Same as SetParameterPrivate but for long values such as purchase timestamps, with no
        /// return value and no notification.
        /// </summary>
        private void SetParameterPrivateLong(string name, string secondName, long newValue)
        {
            if (m_Stat[name] == null)
            {
                m_Stat[name] = new JObject{{secondName, newValue}};
                return;
            }
            if (m_Stat[name][secondName] == null)
            {
                m_Stat[name][secondName] = newValue;
                return;
            }

            m_Stat[name][secondName] = newValue;
        }

        /// <summary>
        /// Reads a top-level counter by its stored key; defValue covers an absent key.
        /// </summary>
        private int GetParameterPrivate(string name, int defValue = 0)
        {
            if (m_Stat[name] == null)
            {
                return defValue;
            }
            return m_Stat[name].Get<int>();
        }
        
        private int GetParameterPrivate(string name, string secondName, int defValue = 0)
        {
            if (m_Stat[name] == null)
            {
                return defValue;
            }
            if (m_Stat[name][secondName] == null)
            {
                return defValue;
            }
            return m_Stat[name][secondName].Get<int>();
        }

        /// <summary>
        /// Reads a long so stored timestamps come back at full width; an absent entry gives 0.
        /// </summary>
        private long GetParameterPrivateLong(string name, string secondName, long defValue = 0)
        {
            if (m_Stat[name] == null)
            {
                return defValue;
            }
            if (m_Stat[name][secondName] == null)
            {
                return defValue;
            }
            return m_Stat[name][secondName].Get<long>();
        }
        
        /// <summary>
        /// Code-side names go through LongToShortIds; a name with no entry logs an error, returns 0
        /// and changes nothing.
        /// </summary>
        private int IncParameter(string name, int value = 1)
        {
            if (LongToShortIds.TryGetValue(name, out string shortName))
            {
                return IncParameterPrivate(shortName, value);
            }
            UnityEngine.Debug.LogError("IncParameter> Key wasn't found: " + name);
            return 0;
        }
        
        private int IncParameter(string name, string secondName, int value = 1)
        {
            if (LongToShortIds.TryGetValue(name, out string shortName))
            {
                return IncParameterPrivate(shortName, secondName, value);
            }
            UnityEngine.Debug.LogError("IncParameter> Key wasn't found: " + name);
            return 0;
        }
        
        /// <summary>
        /// An unmapped name returns 0 even when defValue differs.
        /// </summary>
        private int GetParameter(string name, int defValue = 0)
        {
            if (LongToShortIds.TryGetValue(name, out string shortName))
            {
                return GetParameterPrivate(shortName, defValue);
            }
            UnityEngine.Debug.LogError("GetParameter> Key wasn't found: " + name);
            return 0;
        }
        
        private int GetParameter(string name, string secondName, int defValue = 0)
        {
            if (LongToShortIds.TryGetValue(name, out string shortName))
            {
                return GetParameterPrivate(shortName, secondName, defValue);
            }
            UnityEngine.Debug.LogError("GetParameter> Key wasn't found: " + name);
            return 0;
        }

        /// <summary>
        /// Stored keys for practice and arena results, indexed by victoryTeam, which must therefore
        /// be 0 or 1; they are written directly, bypassing LongToShortIds.
        /// </summary>
        private static string[] IdleVictories = new string[] {"iv>0", "iv>1"};
        private static string[] ArenaVictories = new string[] {"ar>0", "ar>1"};

        /// <summary>
        /// Filled by PrepareKeys; null means the tables are not yet built.
        /// </summary>
        private static string[] KilledMonstersByType = null;
        private static string[] SummonedMonstersByGrade = null;
        private static string[] EvolvedMonstersByGrade = null;

        private void PrepareKeys()
        {
            // Index i is cast to ElementType and its enum name appended, so each entry resolves
            // only if the resulting name matches a LongToShortIds key.
            KilledMonstersByType = new string[6];
            for (int i = 0; i < KilledMonstersByType.Length; i++)
            {
                KilledMonstersByType[i] = KilledMonsters + "_" + (ElementType) i;
            }

            SummonedMonstersByGrade = new string[6];
            EvolvedMonstersByGrade = new string[6];
            // Grades 1 to 6 map to indexes 0 to 5: grade 1 gives "SummonedMonsters_1" at index 0.
            for (int i = 1; i <= 6; i++)
            {
                SummonedMonstersByGrade[i - 1] = SummonedMonsters + "_" + i;
                EvolvedMonstersByGrade[i - 1] = EvolvedMonsters + "_" + i;
            }
        }
        
        /// <summary>
        /// Maps long names to the short keys actually stored in the JSON, so "KilledMonsters_Fire"
        /// is stored as "kmf".
        /// </summary>
        private static Dictionary<string, string> LongToShortIds = new Dictionary<string, string>
        {
            {IdleKills, "ikm"},
            {KilledMonsters, "km"},
            {ArenaStreak, "as"},
            {"KilledMonsters_Fire", "kmf"}, 
            {"KilledMonsters_Water", "kmw"}, 
            {"KilledMonsters_Air", "kma"}, 
            {"KilledMonsters_Earth", "kme"}, 
            {"KilledMonsters_Light", "kml"}, 
            {"KilledMonsters_Dark", "kmd"},
            {"SummonedMonsters", "sm"},
            {"SummonedMonsters_1", "sm1"},
            {"SummonedMonsters_2", "sm2"},
            {"SummonedMonsters_3", "sm3"},
            {"SummonedMonsters_4", "sm4"},
            {"SummonedMonsters_5", "sm5"},
            {PowerUps, "pup"},
            {"EvolvedMonsters", "em"},
            {"EvolvedMonsters_2", "em2"},
            {"EvolvedMonsters_3", "em3"},
            {"EvolvedMonsters_4", "em4"},
            {"EvolvedMonsters_5", "em5"},
            {"EvolvedMonsters_6", "em6"},
            {SpendEnergy, "spe"},
            {EarnMagic, "erm"},
            {MonsterAwakened, "am"},
            {"changeName", "cnm"},
            {Buy, "buy"},
            {Limits, "lmt"},
            {LimitsPurchaseTime, "lmtpt"},
            
            {"monthDay", "md"},
        };

        // ReSharper disable once InconsistentNaming
        private void SubscribeForEvents(EventManager ev)
        {
            // Stored first so that increments triggered by any listener can report through it.
            m_EventManager = ev;
            ev.AddMonsterWasKilledListener(MonsterWasKilled);
            ev.AddNewScrollMonsterWasSummonedListener(MonsterWasSummoned);
            ev.AddMonsterEvolvedListener(MonsterWasEvolved);
            ev.AddMonsterPowerUpListener(MonsterWasPoweredUp);
            ev.AddResourcesChangedListener(ResourcesChanged);
            ev.AddMatchOverListener(OnMatchOver);
            ev.AddArenaOverListener(OnArenaOver);
            ev.AddPlayerNameChangedListener(PlayerNameChanged);
            // Both purchase events route to the same handler, so each one counts a purchase.
            ev.AddProductWasBoughtListener(ProductWasBought);
            ev.AddProductWasBought2Listener(ProductWasBought);
        }

        /// <summary>
        /// Limits work per time window: the window stamp is kept under the LimitsPT key and the
        /// count under the Limits key, both keyed by bundle id. When the bundle reports that the
        /// window changed since the stamp, the stamp becomes now and the count drops to 0. A bundle
        /// never bought reads a stamp of 0. These writes raise no OnStatChanged.
        /// </summary>
        public void CheckLimitsDay(ShopParameters.Bundle bundle)
        {
            if (bundle.m_ProductLimits.AreAnyLimits())
            {
                string limits = LongToShortIds[Limits];
                string limitsTime = LongToShortIds[LimitsPurchaseTime];
                long lastPurchaseTime = GetParameterPrivateLong(limitsTime, bundle.m_ProductBundleId);
                if (bundle.m_ProductLimits.WasTimeRangeChanged(lastPurchaseTime))
                {
                    long now = IxvotraTime.GetUTCTime();
                    SetParameterPrivateLong(limitsTime, bundle.m_ProductBundleId, now);
                    SetParameterPrivate(limits, bundle.m_ProductBundleId, 0);
                }
            }
        }

        public bool CanBuyMoreBundles(ShopParameters.Bundle bundle)
        {
            // Resets a stale window before comparing, so a count from an earlier window does not
            // block buying; bundles without limits always allow a purchase.
            if (bundle.m_ProductLimits.AreAnyLimits())
            {
                CheckLimitsDay(bundle);
                return bundle.m_ProductLimits.CanBuyMore(GetParameter(Limits, bundle.m_ProductBundleId, 0));
            }
            return true;
        }

        public void ProductWasBought(ShopParameters.Bundle bundle, PlayerInfo info)
        {
            // Lifetime purchase count, which CheckLimitsDay does not reset.
            IncParameter(Buy, bundle.m_ProductBundleId);
            // The window reset must come before the limited increment; in the other order, a
            // purchase that opens a new window would be wiped back to 0.
            CheckLimitsDay(bundle);
            IncParameter(Limits, bundle.m_ProductBundleId);
        }
        
        /// <summary>
        /// Reads the stored count without checking the window, so it can still show the previous
        /// window's count until CheckLimitsDay or CanBuyMoreBundles runs.
        /// </summary>
        public int GetPurchasesCountLimited(ShopParameters.Bundle bundle)
        {
            return GetParameter(Limits, bundle.m_ProductBundleId, 0);
        }

        private void PlayerNameChanged(PlayerInfo pInfo)
        {
            IncParameter("changeName");
        }

        private void MonsterWasKilled(MonsterOnTheField monster)
        {
            // Monsters for which IsMonsterMine is true are not counted.
            if (BattleManager.IsMonsterMine(monster))
            {
                return;
            }

            // Idle-mode kills go to a separate counter and are not split by element.
            if (monster.GetGameManager().IsIdleMode())
            {
                IncParameter(IdleKills);
            }
            else
            {
                IncParameter(KilledMonsters);
                // The element value indexes the six-entry key table, so it must be in 0..5.
                IncParameter(KilledMonstersByType[(int) monster.m_MyMonster.GetElementType()]);
            }
        }
        
        private void MonsterWasSummoned(List<MyMonster> monsters, SummonClass.Summon summon)
        {
            // The total rises by the batch size, then each monster adds one to its grade; grades
            // 1, 1, 4 give +3 total, +2 to grade 1 and +1 to grade 4. Grades must be in 1..6.
            IncParameter(SummonedMonsters, monsters.Count);
            for (int i = 0; i < monsters.Count; i++)
            {
                IncParameter(SummonedMonstersByGrade[monsters[i].m_Grade - 1]);
            }
        }

        private void MonsterWasEvolved(MyMonster monster)
        {
            IncParameter(EvolvedMonsters);
            // The grade must be in 1..6 to index the table.
            IncParameter(EvolvedMonstersByGrade[monster.m_Grade - 1]);
        }

        private void MonsterWasPoweredUp(MyMonster monster)
        {
            IncParameter(PowerUps);
        }
        
        private void MonsterWasAwakened(MyMonster monster)
        {
            IncParameter(MonsterAwakened);
        }

        private void ResourcesChanged(PlayerInfo.ResourceType type, PlayerInfo pInfo, int deltaValue)
        {
            // Only energy spent and magic earned are tracked: a delta of -5 energy adds 5 to
            // SpendEnergy, while energy gains, magic losses and other resources are ignored.
            switch (type)
            {
                case PlayerInfo.ResourceType.Energy:
                    if (deltaValue < 0)
                    {
                        IncParameter(SpendEnergy, -deltaValue);
                    }

                    break;
                case PlayerInfo.ResourceType.Magic:
                    if (deltaValue > 0)
                    {
                        IncParameter(EarnMagic, deltaValue);
                    }

                    break;
            }
        }

        private string GetDungeonKey(DungeonsManager.DungeonLevel level, int victoryTeam = 0)
        {
            // Builds "<dungeon name>:<difficulty as int>:<level order>><victoryTeam>", so each
            // level and outcome gets its own counter, stored under that key without
            // LongToShortIds.
            return $"{level.m_DungeonDifficulty.m_Dungeon.m_DungeonName}:{(int) level.m_DungeonDifficulty.m_Difficulty}:{level.m_LevelOrder}>{victoryTeam}";
        }

        private string GetArenaKey(int victoryTeam)
        { 
            return ArenaVictories[victoryTeam];
        }

        private string GetIdleKey(int victoryTeam)
        {
            return IdleVictories[victoryTeam];
        }

        /// <summary>
        /// Returns how many matches on this level were recorded with victoryTeam 0; the method
        /// below reads team 1.
        /// </summary>
        public int GetDungeonCompeletionTime(DungeonsManager.DungeonLevel level)
        {
            return GetParameterPrivate(GetDungeonKey(level, 0));
        }

        public int GetDungeonLoseTime(DungeonsManager.DungeonLevel level)
        {
            return GetParameterPrivate(GetDungeonKey(level, 1));
        }

        public void OnArenaOver(int victoryTeam, PlayerInfo info, bool gaveUp, int duration, int currXSpeed)
        {
            // Counts the outcome under the raw arena key, then moves the streak.
            IncParameterPrivate(GetArenaKey(victoryTeam));
            // The streak moves by one per match and is clamped. With victoryTeam 0, a streak of 10
            // stays 10 and a streak of -3 becomes -2. With any other team, a streak of -10 stays
            // -10.
            int currentArenaStreak = GetParameter(ArenaStreak);
            if (victoryTeam == 0)
            {
                if (currentArenaStreak < MaxStreak)
                {
                    IncParameter(ArenaStreak);
                }
            }
            else
            {
                if (currentArenaStreak > -MaxStreak)
                {
                    IncParameter(ArenaStreak, -1);
                }
            }
        }

        public void OnMatchOver(int victoryTeam, int myteam, GameManager.GameMode mode, DungeonsManager.DungeonLevel level,
            PlayerInfo info, DungeonsManager.DungeonLevel.LevelDrop drop, int gesturesDrawn, int duration, bool gaveUp, int currXSpeed)
        {
            //Statistics
            switch (mode)
            {
                // Practice results use the idle keys, so victoryTeam must be 0 or 1 here.
                case GameManager.GameMode.Practice:
                    IncParameterPrivate(GetIdleKey(victoryTeam));
                    break;
                case GameManager.GameMode.BossFight:
                {
                    // Tutorial levels are not counted.
                    if (!level.IsTutorial())
                    {
                        IncParameterPrivate(GetDungeonKey(level, victoryTeam));
                    }
                    break;
                }
                default:
                    UnityEngine.Debug.LogError("Something went wrong in OnMatchOver: " + mode);
                    break;
            }
        }

        public int GetKilledMonsters(ElementType elementType)
        {
            // None selects the total across all elements; any other value indexes the per-element
            // key table.
            return elementType != ElementType.None ? GetParameter(KilledMonstersByType[(int) elementType]) : GetParameter(KilledMonsters);
        }

        public int GetNameChangeTimes() => GetParameter("changeName");

        public int GetArenaStreak() => GetParameter(ArenaStreak);
    }
}
