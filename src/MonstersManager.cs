/*
 * Builds the monster balance tables from loaded metadata and answers queries on them. The tables
 * cover stat curves per grade, natural grade, mob type and characteristic, plus experience and
 * magic rewards and evolve, power-up and awake prices. The class also keeps registries of monsters
 * and attack logics. Grades holds one GradeParams per grade, each GradeParams one GradeStats per
 * natural grade up to its own grade, each GradeStats one BasicCharacteristics per mob type, and
 * each of those one OneCharacteristic per Characteristic. Stats and reward experience run linearly
 * from a level-1 value to a max-level value, while experience needed for the next level follows an
 * exponential curve. PrepareGrades must run before PrepareMonsters and before any static getter,
 * because all of them read the single Grades instance that it creates.
 */
using Game.Models;
using System.Collections.Generic;
using UnityEngine;

public class MonstersManager
{
    /// <summary>
    /// One characteristic's curve over the levels of a grade, stored as its level-1 value, its
    /// max-level value and the max level.
    /// </summary>
    public class OneCharacteristic
    {
        public float m_ValueLevel1;
        public float m_ValueLevelMax;
        public int m_MaxLevel;

        public OneCharacteristic() {}

        /// <summary>
        /// Replaces all three values at once; Grades.Update calls it again on every metadata
        /// reload, so the same object is reused.
        /// </summary>
        public void Update(float level1, float levelMax, int maxLevel)
        {
            m_ValueLevel1 = level1;
            m_ValueLevelMax = levelMax;
            m_MaxLevel = maxLevel;
        }

        /// <summary>
        /// Linear interpolation: level 1 gives m_ValueLevel1 and level m_MaxLevel gives
        /// m_ValueLevelMax. With 100 and 300 over 5 levels, level 3 gives 100 + 200/4*2 = 200. The
        /// step divides by m_MaxLevel - 1, so m_MaxLevel must be above 1. Levels beyond that range
        /// extrapolate along the same line rather than clamping.
        /// </summary>
        public float GetFinalValue(int level)
        {
            return m_ValueLevel1 + (m_ValueLevelMax - m_ValueLevel1) / (m_MaxLevel - 1) * (level - 1);
        }

        /// <summary>
        /// Debug text in a JSON-like shape, used only by the Print methods.
        /// </summary>
        public string MyToString()
        {
            return "{\"1\": " + m_ValueLevel1 +
                   ", \"max\":" + m_ValueLevelMax +
                   ", \"lvl\":" + m_MaxLevel + " }";
        }
    }


    /// <summary>
    /// Per-mob-type set of characteristic curves, indexed by the Characteristic value cast to int.
    /// </summary>
    public class BasicCharacteristics
    {
        public OneCharacteristic[] m_AllCharacteristics;

        /// <summary>
        /// Every slot gets an empty OneCharacteristic, so the Update calls in Grades.Update can
        /// write to any index without null checks.
        /// </summary>
        public BasicCharacteristics()
        {
            m_AllCharacteristics = new OneCharacteristic[(int)Characteristic.Count];
            for (int i = 0; i < m_AllCharacteristics.Length; i++)
            {
                m_AllCharacteristics[i] = new OneCharacteristic();
            }
        }

        public float GetCharacteristics(Characteristic characteristics, int level)
        {
            return m_AllCharacteristics[(int)characteristics].GetFinalValue(level);
        }

        /// <summary>
        /// Same lookup as GetCharacteristics, passed through HelpMethods.Round for whole-number
        /// display or combat values.
        /// </summary>
        public float GetRoundCharacteristics(Characteristic characteristics, int level)
        {
            return HelpMethods.Round(m_AllCharacteristics[(int)characteristics].GetFinalValue(level));
        }

        public void Print()
        {
            for (int i = 0; i < m_AllCharacteristics.Length; i++)
            {
                if (m_AllCharacteristics[i] != null)
                {
                    Debug.Log("m_AllCharacteristics[" + (Characteristic)i + "]: " + m_AllCharacteristics[i].MyToString());
                }
            }
        }

    }

    /// <summary>
    /// Stats of one natural grade inside one grade. It holds a characteristic set per mob type and
    /// the score range that maps the grade's levels to a power score.
    /// </summary>
    public class GradeStats
    {
        public BasicCharacteristics[] m_CharacteristicsForMobType;
        /// <summary>
        /// Power score at this grade's max level; CalculateScaledMonsterParamsPrivate compares
        /// scaled scores against it to choose the target grade.
        /// </summary>
        public int m_MaxScores;
        public int m_MinScores;
        
        public GradeStats()
        {
            // Index 0 (MobType.None) is left null. Everything that walks this array starts at 1 or
            // checks for null.
            m_CharacteristicsForMobType = new BasicCharacteristics[(int)MobType.Count];
            for (int i = 1; i < (int)MobType.Count; i++)
            {
                m_CharacteristicsForMobType[i] = new BasicCharacteristics();
            }
        }

        /// <summary>
        /// Same linear interpolation as OneCharacteristic, but from m_MinScores to m_MaxScores and
        /// rounded. With min 100, max 300 and maxLevel 5, level 3 gives 100 + 200/4*2 = 200.
        /// maxLevel must be above 1.
        /// </summary>
        public int GetFinalScores(int level, int maxLevel)
        {
            return HelpMethods.Round(m_MinScores + (float)(m_MaxScores - m_MinScores) / (float)(maxLevel - 1) * (level - 1));
        }

        public void Print()
        {
            Debug.Log("=====");
            for (int i = 0; i < m_CharacteristicsForMobType.Length; i++)
            {
                Debug.Log("m_CharacteristicsForMobType[" + (MobType)i + "]");
                if (m_CharacteristicsForMobType[i] != null)
                    m_CharacteristicsForMobType[i].Print();
            }
            Debug.Log("=====");
        }
    }

    //Содержит характеристики монстров для разных Grade,  считает опыт
    //Параметры зависят от текущего грейда Монстра, с максимальным уровнем и апгрейдом
    public class GradeParams
    {
        /// <summary>
        /// Highest level in this grade; it is also the level count used by every interpolation in
        /// this grade.
        /// </summary>
        public int m_MaxLevel;
        public int m_AmountOfMonsterToEvolve;// Количество монстров, необходимых для эволюции
        /// <summary>
        /// Keyed 1..grade by the constructor, so a grade only has stats for natural grades not
        /// above itself. Looking up a higher natural grade throws KeyNotFoundException.
        /// </summary>
        public Dictionary<int, GradeStats> m_StatsDependingOnNaturalGrade;
        /// <summary>
        /// Pool of monsters whose natural grade is this grade, filled by AddMonster and used for
        /// random picks.
        /// </summary>
        public List<Monster> m_MonsterWithCurrentNaturalGrade;
        public Dictionary<ElementType, List<Monster>> m_MonsterWithCurrentNaturalGradeByType;

        private float m_Exp_A; //Параметры, рассчитанные на нужный объем опыта
        private float m_Exp_B;
        private float m_Exp_C;
        private int Exp_For_PowerUp_Level_1; //Опыт, который получает монстр при прокачке монстра (использовании как материал), уровень 1
        private int Exp_For_PowerUp_Level_Max; //Опыт, который получает монстр при прокачке монстра (использовании как материал), макс.уровень
        private int Exp_For_Kill_Level_1; //Опыт, который получает игрок за убийство монстра (если убит монстр), уровень 1
        private int Exp_For_Kill_Level_Max; //Опыт, который получает игрок за убийство монстра (если убит монстр), макс.уровень

        private BasicParams.Price m_EvolvePrice;
        private BasicParams.Price[] m_PowerUpPrice; //Цена за power up. Количество элемента = уровень комусора монстра (т.е. сколько монстру предстоит прокачаться до следующего грейда)
        private BasicParams.Price[][] m_AwakePrice; //Цена за Awake. Название грейда в осколках

        //Объекты каждого грейда
        public GradeParams(int level)
        {
            //Массив объектов, отвечающих за конкретный Грейд
            m_StatsDependingOnNaturalGrade = new Dictionary<int, GradeStats>();
            // Keys run from 1 to the grade number inclusive, matching the gradeIterator >=
            // naturalGrade bound in Grades.Update.
            for (int i = 1; i <= level; i++)
            {
                m_StatsDependingOnNaturalGrade.Add(i, new GradeStats());
            }

            m_MonsterWithCurrentNaturalGrade = new List<Monster>();
            m_MonsterWithCurrentNaturalGradeByType = new Dictionary<ElementType, List<Monster>>();

            // One price array per element type, with six elements assumed by the loops in Update.
            // The inner arrays are created lazily in Update because their length comes from the
            // metadata.
            m_AwakePrice = new BasicParams.Price[6][]; //По элементу

            // One entry per possible target grade, filled in Update and read with targetGrade - 1.
            m_PowerUpPrice = new BasicParams.Price[MaxGrades]; //По Грейду

        }

        /// <summary>Цена за эволюцию</summary>
        public BasicParams.Price GetEvolvePricePrivate()
        {
            return m_EvolvePrice;
        }

        /// <summary>
        /// Цена за power up
        /// количество элемента = уровень комусора монстра (т.е. сколько монстру предстоит прокачаться до следующего грейда)
        /// </summary>
        public BasicParams.Price GetPowerUpPricePrivate(int targetGrade)
        {
            // targetGrade is 1-based, so grade 1 reads index 0. Valid values are 1..MaxGrades.
            return m_PowerUpPrice[targetGrade - 1];
        }

        /// <summary>
        /// Copies one grade's metadata and rebuilds its prices. Grades.Update calls this for every
        /// grade before filling stats, because that fill reads m_MaxLevel.
        /// </summary>
        public void Update(GradeLevelInfo pms)
        {
            m_MaxLevel = pms.MaxLevel;
            m_AmountOfMonsterToEvolve = pms.MonstersToEvolve;
            m_Exp_A = pms.Exp_A;
            m_Exp_B = pms.Exp_B;
            m_Exp_C = pms.Exp_C;

            Exp_For_PowerUp_Level_1 = pms.Exp_For_PowerUp_Level_1;
            Exp_For_PowerUp_Level_Max = pms.Exp_For_PowerUp_Level_Max;

            Exp_For_Kill_Level_1 = pms.Exp_For_Kill_Level_1;
            Exp_For_Kill_Level_Max = pms.Exp_For_Kill_Level_Max;

            m_EvolvePrice = new BasicParams.Price(PlayerInfo.ResourceType.Magic, pms.Price_Evolve);

            for (int i = 0; i < m_PowerUpPrice.Length; i++)
            {
                // The price grows linearly with the target grade. With Price_PowerUp = 100, target
                // grade 3 (index 2) costs 300 Magic.
                m_PowerUpPrice[i] = new BasicParams.Price(PlayerInfo.ResourceType.Magic, pms.Price_PowerUp * (i + 1));
            }

            // Without awake data, the previous awake prices are left as they were.
            if (pms.Awake != null && pms.Awake.Length != 0)
            {
                // Element arrays are reallocated only when the number of awake steps changes.
                // Otherwise they are reused and their entries overwritten below.
                if (m_AwakePrice[0] == null || m_AwakePrice[0].Length != pms.Awake.Length)
                {
                    for (int elementType = 0; elementType < 6; elementType++)
                    {
                        m_AwakePrice[elementType] = new BasicParams.Price[pms.Awake.Length];
                    }
                }

                //Элементы
                for (int elementType = 0; elementType < 6; elementType++)
                {
                    BasicParams.Price[] prices = m_AwakePrice[elementType];

                    //Осколки за каждый из наборов способностей
                    for (int j = 0; j < pms.Awake.Length; j++)
                    {
                        // Each entry is rebuilt from scratch, so resources from an earlier load do
                        // not pile up. If both stone amounts are zero, the price holds no
                        // resources.
                        prices[j] = new BasicParams.Price();

                        if (pms.Awake[j].PriceStoneElement != 0)
                        {
                            // The element stone resource depends on the element slot, while the
                            // magic stone resource is the same for all elements.
                            PlayerInfo.ResourceType type = BasicParams.GetResourceForElement((ElementType)elementType);
                            prices[j].m_Resourses.Add(new BasicParams.Price.OneResource(type, pms.Awake[j].PriceStoneElement));
                        }

                        if (pms.Awake[j].PriceStoneMagic != 0)
                        {
                            PlayerInfo.ResourceType res = PlayerInfo.ResourceType.Elem_Magic;
                            prices[j].m_Resourses.Add(new BasicParams.Price.OneResource(res, pms.Awake[j].PriceStoneMagic));
                        }
                    }
                }
            }
        }

        //Цена за Awake. Название грейда в осколках
        public BasicParams.Price GetAwakePricePrivate(Monster monster)
        {
            // m_AwakePriceNumber is 1-based, so step 1 reads index 0. It must not exceed the Awake
            // length of the last loaded metadata.
            return m_AwakePrice[(int)monster.m_Params.Params.ElementType][monster.m_Params.Params.m_AwakePriceNumber - 1];
        }

        //Опыт, который получает монстр при прокачке монстра (использовании как материал)
        public float GetExpForMonsterAsMaterialPrivate(int level)
        {
            // Linear from the level-1 amount to the max-level amount. With 100 and 500 over 5
            // levels, level 3 gives 100 + 2/4*400 = 300. m_MaxLevel must be above 1.
            return (Exp_For_PowerUp_Level_1 + (float)(level - 1) / (m_MaxLevel - 1) * (Exp_For_PowerUp_Level_Max - Exp_For_PowerUp_Level_1));
        }

        //Опыт, который получает игрок за убийство монстра (если убит монстр)
        public float GetExpForKilledMonsterPrivate(int level)
        {
            // Same interpolation as GetExpForMonsterAsMaterialPrivate, using the kill amounts.
            // Grades scales the result by kill mode or boss.
            return (Exp_For_Kill_Level_1 + (float)(level - 1) / (m_MaxLevel - 1) * (Exp_For_Kill_Level_Max - Exp_For_Kill_Level_1));
        }

        //Опыт, необходимый для получения следующего уровня
        public float GetExpForNextLevel(int level)
        {
            // Exponential curve exp((level + A) / B) * C in double precision, cast to float. With
            // A = 0, B = 10, C = 100, level 10 needs about 271.8 before Grades applies the global
            // scale.
            return (float)(System.Math.Exp((level + m_Exp_A) / m_Exp_B) * m_Exp_C);
        }

        //Добавить монстра с таким же Grade
        public void AddMonster(Monster m)
        {
            // Each monster goes into both the flat pool and its element pool, so the two stay in
            // step. Adding the same monster twice puts it in both pools twice.
            m_MonsterWithCurrentNaturalGrade.Add(m);
            ElementType type = m.m_Params.Params.ElementType;
            if (m_MonsterWithCurrentNaturalGradeByType.ContainsKey(type))
                m_MonsterWithCurrentNaturalGradeByType[type].Add(m);
            else
            {
                // The first monster of an element creates that element's list.
                List<Monster> mlist = new List<Monster> {m};
                m_MonsterWithCurrentNaturalGradeByType.Add(type, mlist);
            }
        }

        /// <summary>
        /// type is read as a per-element mask indexed by ElementType, where a positive byte selects
        /// that element. The result is uniform over all monsters of the selected elements. A null
        /// mask, or one that matches no monster, falls back to the whole grade pool. If the grade
        /// has no monsters at all, it logs an error and returns null.
        /// </summary>
        public Monster GetRandomMonsterPrivate(byte[] type)
        {
            if (type != null)
            {
                List<Monster> monsters;

                int monstersCount = 0;
                // First pass counts candidates so a single random index can cover all selected
                // lists as if they were joined.
                for (int i = 0; i < type.Length; i++)
                {
                    if (type[i] > 0
                        && m_MonsterWithCurrentNaturalGradeByType.TryGetValue((ElementType)i, out monsters))
                    {
                        monstersCount += monsters.Count;
                    }
                }

                if (monstersCount > 0)
                {
                    // Unity's integer Random.Range excludes the upper bound, so index is in
                    // 0..monstersCount-1.
                    int index = Random.Range(0, monstersCount);
                    for (int i = 0; i < type.Length; i++)
                    {
                        if (type[i] > 0
                            && m_MonsterWithCurrentNaturalGradeByType.TryGetValue((ElementType)i, out monsters))
                        {
                            // Walks the lists in element order and subtracts each list's size
                            // until the index falls inside one. With sizes 3 and 2 and index 4,
                            // the first list is skipped, index becomes 1, and the second list's
                            // entry 1 is returned.
                            if (index < monsters.Count)
                            {
                                return monsters[index];
                            }

                            index -= monsters.Count;
                        }
                    }
                }

            }
            List<Monster> list = m_MonsterWithCurrentNaturalGrade;
            if (list.Count != 0)
                return list[Random.Range(0, list.Count)];

            // Reached only when this grade has no registered monsters.
            Debug.LogError("No monsters of type " + type + "; maxlvl = " + m_MaxLevel);
            return null;
        }

        public void Print()
        {
            Debug.Log("m_MaxLevel: " + m_MaxLevel);
            Debug.Log("m_AmountOfMonsterToEvolve: " + m_AmountOfMonsterToEvolve);
            foreach (KeyValuePair<int, GradeStats> pair in m_StatsDependingOnNaturalGrade)
            {
                Debug.Log("Stats for Grade: " + pair.Key);
                pair.Value.Print();
            }
        }
    }

    //Grade 1-6: 
    // 1 grade – Grade “E”; 
    // 2 grade – Grade “D”; 
    // 3 grade – Grade “C”; 
    // 4 grade – Grade “B”; 
    // 5 grade – Grade “A”; 
    // 6 grade – Grade “S”.

    //Содержит информацию о Грейдах (о характеристиках монстров)
    public class Grades
    {
        /// <summary>
        /// Reward multipliers indexed by KillMode, sized by KillMode.Count.
        /// </summary>
        public float[] ExperienceScale { get; private set; }
        public float ExperienceScale_Global { get; private set; }//Глобальный скейл для опыта
        public float ExperienceScale_Player { get; private set; }
        public float ExperienceScale_PowerUp { get; private set; }
        public float ExperienceScale_Story { get; private set; }
        public float Exp_A { get; private set; }//Данные для ExperienceScale_Global
        public float Exp_B { get; private set; }//Данные для ExperienceScale_Global
        public float Exp_C { get; private set; }//Данные для ExperienceScale_Global
        

        /// <summary>
        /// Grade number to its parameters, filled by Update from the metadata keys. Lookups assume
        /// keys 1..MaxGrades are present.
        /// </summary>
        private Dictionary<int, GradeParams> m_Grades;
        /// <summary>
        /// Indexed by MobType. It holds monsters with a drop place and natural grade above 1,
        /// including bosses and materials, which are left out of the grade pools.
        /// </summary>
        public List<Monster>[] m_MonstersByType;
        public Vector2 MagicRandomRange;//Параметры для того, чтобы сделать дропа магии слегка более рандомным
        public int m_HPKoeff;
        private int m_MaxOfflineMatches;
        private int m_OfflineMatchDuration;

        public Grades()
        {
            m_Grades = new Dictionary<int, GradeParams>();
            ExperienceScale = new float[(int)KillMode.Count];
            m_MonstersByType = new List<Monster>[(int)MobType.Count];
            for (int i = 0; i < m_MonstersByType.Length; i++)
            {
                m_MonstersByType[i] = new List<Monster>();
            }
        }

        public int GetGradesCount()
        {
            return m_Grades.Count;
        }

        /// <summary>Цена за эволюцию</summary>
        public BasicParams.Price GetEvolvePricePrivate(int targetGrade)
        {
            return m_Grades[targetGrade].GetEvolvePricePrivate();
        }

        /// <summary>
        /// Цена за power up
        /// количество элемента = уровень комусора монстра (т.е. сколько монстру предстоит прокачаться до следующего грейда)
        /// </summary>
        public BasicParams.Price GetPowerUpPricePrivate(int targetGrade, int materialGrade)
        {
            // The price table belongs to the material's grade and is indexed by the target grade.
            return m_Grades[materialGrade].GetPowerUpPricePrivate(targetGrade);
        }

        public List<Monster> GetAllMonstersWithGradePrivate(int grade)
        {
            return m_Grades[grade].m_MonsterWithCurrentNaturalGrade;
        }

        public List<Monster> GetAllMonstersWithGradePrivate(int grade, ElementType elementType)
        {
            // The indexer throws KeyNotFoundException when no monster of that element has been
            // added to the grade.
            return m_Grades[grade].m_MonsterWithCurrentNaturalGradeByType[elementType];
        }

        //Цена за Awake. Название грейда в осколках
        public BasicParams.Price GetAwakePricePrivate(Monster monster)
        {
            // The natural grade chooses the GradeParams, and the monster's element and awake step
            // choose the entry inside it.
            return m_Grades[monster.m_Params.Params.m_NaturalGrade].GetAwakePricePrivate(monster);
        }

        //Количество монстров, необходимых для эволюции
        public int GetAmountOfMonstersToEvolvePrivate(int grade)
        {
            return m_Grades[grade].m_AmountOfMonsterToEvolve;
        }

        //Добавить монстра в соответствующий грейд
        public void AddMonster(Monster m)
        {
            // Throws KeyNotFoundException if the monster's natural grade has no GradeParams, so
            // grades must be loaded first.
            m_Grades[m.m_Params.Params.m_NaturalGrade].AddMonster(m);
        }

        public Monster GetRandomMonsterPrivate(int naturalGrade, byte[] type)
        {
            return m_Grades[naturalGrade].GetRandomMonsterPrivate(type);
        }

        /// <summary> Учитывает deltaGrade, naturalGrade и новый level</summary>
        public void CalculateScaledMonsterParamsPrivate(int grade, int level, int naturalGrade, float scale, 
            out int finalGrade, out int finalLevel)
        {
            var gradeParams = m_Grades[grade];
            // naturalGrade must not exceed grade, because lower grades have no stats for higher
            // natural grades.
            var statsForMonsterSchool = gradeParams.m_StatsDependingOnNaturalGrade[naturalGrade];
            int scores = statsForMonsterSchool.GetFinalScores(level, gradeParams.m_MaxLevel);

            int scaledScores = HelpMethods.Round(scores * scale);

            // The loop covers grade up to MaxGrades - 1. Grade MaxGrades is handled after it as
            // the catch-all.
            for (int i = grade; i < MaxGrades; i++)
            {
                var nextGrade = m_Grades[i];
                var nextStatsForMonsterSchool = nextGrade.m_StatsDependingOnNaturalGrade[naturalGrade];

                if (nextStatsForMonsterSchool.m_MaxScores >= scaledScores)
                {
                    finalGrade = i;
                    finalLevel = HelpMethods.Round((scaledScores - (float)nextStatsForMonsterSchool.m_MinScores) * (nextGrade.m_MaxLevel - 1) /
                                (nextStatsForMonsterSchool.m_MaxScores - nextStatsForMonsterSchool.m_MinScores) + 1);
                    return;
                }
            }

            // When no lower grade can hold the score, the top grade takes it. A score above its
            // maximum then gives a level beyond m_MaxLevel.
            var lastGrade = m_Grades[MaxGrades];
            var lastStatsForMonsterSchool = lastGrade.m_StatsDependingOnNaturalGrade[naturalGrade];

            finalGrade = MaxGrades;
            finalLevel = HelpMethods.Round((scaledScores - (float)lastStatsForMonsterSchool.m_MinScores) * (lastGrade.m_MaxLevel - 1) /
                        (lastStatsForMonsterSchool.m_MaxScores - lastStatsForMonsterSchool.m_MinScores) + 1);
        }

        /// <summary>
        /// Loads global scales, creates or updates a GradeParams per metadata grade, and derives
        /// every natural grade's stats. Stats are derived from the top grade downward. The
        /// GradeParams loop must come first, because the stat fill reads each grade's m_MaxLevel,
        /// and it must produce every grade 1..MaxGrades.
        /// </summary>
        public void Update(GradesMeta meta)
        {
            ExperienceScale[(int)KillMode.Default] = meta.GeneralInfo.ExperienceScale_Default;
            ExperienceScale[(int)KillMode.Idle] = meta.GeneralInfo.ExperienceScale_Idle;
            ExperienceScale[(int)KillMode.Offline] = meta.GeneralInfo.ExperienceScale_Offline;
            ExperienceScale[(int)KillMode.Boss] = meta.GeneralInfo.ExperienceScale_Boss;

            ExperienceScale_Global = meta.GeneralInfo.ExperienceScale_Global;
            ExperienceScale_Player = meta.GeneralInfo.ExperienceScale_Player;
            ExperienceScale_PowerUp = meta.GeneralInfo.ExperienceScale_PowerUp;
            ExperienceScale_Story = meta.GeneralInfo.ExperienceScale_Story;

            Exp_A = meta.GeneralInfo.Exp_A;
            Exp_B = meta.GeneralInfo.Exp_B;
            Exp_C = meta.GeneralInfo.Exp_C;

            MagicRandomRange = new Vector2(meta.GeneralInfo.Magic_Min, meta.GeneralInfo.Magic_Max);

            m_MaxOfflineMatches = meta.GeneralInfo.MaxOfflineMatches;
            m_OfflineMatchDuration = meta.GeneralInfo.OfflineMatchDuration;

            foreach (KeyValuePair<int, GradeLevelInfo> pair in meta.LevelsInfo.Levels)
            {
                GradeParams gradeParams;
                // Existing GradeParams are updated in place, which keeps the monster pools already
                // filed into them.
                if (!m_Grades.TryGetValue(pair.Key, out gradeParams))
                {
                    gradeParams = new GradeParams(pair.Key);
                    m_Grades.Add(pair.Key, gradeParams);
                }
                gradeParams.Update(pair.Value);
            }

            m_HPKoeff = meta.GeneralInfo.HpKoef;

            //Заполнение всех стат для каждого грейда
            for (int naturalGrade = 1; naturalGrade <= MaxGrades; naturalGrade++)
            {
                // Each natural grade starts at the top grade and works down to its own grade,
                // because each lower grade is derived from the one above.
                int gradeIterator = MaxGrades;
                // Top-grade max score grows by TotalNatGrade per natural grade. With TotalBase
                // 1000 and TotalNatGrade 100, natural grade 2 gives 1200.
                int maxScores = meta.GeneralInfo.TotalBase + naturalGrade * meta.GeneralInfo.TotalNatGrade;

                var gradeParamsCurrent = m_Grades[gradeIterator];
                var statsForMonsterCurrent = gradeParamsCurrent.m_StatsDependingOnNaturalGrade[naturalGrade];
                GradeLevelInfo levelInfoCurrent = meta.LevelsInfo.Levels[gradeIterator];

                //1. Count scores
                statsForMonsterCurrent.m_MaxScores = maxScores;
                // MaxMin is the ratio of max-level to level-1 value; with MaxMin 2, 1200 gives a
                // minimum of 600.
                statsForMonsterCurrent.m_MinScores = HelpMethods.Round(statsForMonsterCurrent.m_MaxScores / levelInfoCurrent.MaxMin);

                //2. Update characteristics
                for (int mobTypeNum = 1; mobTypeNum < (int)MobType.Count; mobTypeNum++)
                {
                    GradeMobTypeKoeffsInfo mobKoeffs = meta.KoeffsInfo.MobTypes[mobTypeNum];

                    var allCharacteristics = statsForMonsterCurrent.m_CharacteristicsForMobType[mobTypeNum].m_AllCharacteristics;

                    //1) Hitpoints
                    int hitpointsIndex = (int)Characteristic.Hitpoints;
                    // Hitpoints alone also use the global HpKoef. With maxScores 1200, koeff 30
                    // and HpKoef 10: 1200*30*10*0.01/3 = 1200 at max level, and 600 at level 1
                    // when MaxMin is 2.
                    float hitpointsLevelN = maxScores * mobKoeffs.Koeffs[hitpointsIndex] * 
                        meta.GeneralInfo.HpKoef * 0.01f / 3;
                    float hitpointsLevel1 = hitpointsLevelN / levelInfoCurrent.MaxMin;
                    allCharacteristics[hitpointsIndex].Update(hitpointsLevel1, hitpointsLevelN, gradeParamsCurrent.m_MaxLevel);

                    //2) AttackDefence
                    for (int i = (int)Characteristic.Attack; i <= (int)Characteristic.Defense; i++)
                    {
                        float levelNValue = maxScores * mobKoeffs.Koeffs[i] * 0.01f / 3;
                        float level1Value = levelNValue / levelInfoCurrent.MaxMin;
                        allCharacteristics[i].Update(level1Value, levelNValue, gradeParamsCurrent.m_MaxLevel);
                    }
                    //3) OtherCharacteristics
                    for (int i = (int)Characteristic.Speed; i < (int)Characteristic.Count; i++)
                    {
                        int koeff = mobKoeffs.Koeffs[i];
                        allCharacteristics[i].Update(koeff, koeff, gradeParamsCurrent.m_MaxLevel);
                    }
                }

                //Counting others for less grades
                gradeIterator--;
                // Stops at the natural grade, since lower grades hold no stats for it.
                for (; gradeIterator >= naturalGrade; gradeIterator--)
                {
                    gradeParamsCurrent = m_Grades[gradeIterator];
                    var statsForMonsterPrev = statsForMonsterCurrent;
                    statsForMonsterCurrent = gradeParamsCurrent.m_StatsDependingOnNaturalGrade[naturalGrade];
                    levelInfoCurrent = meta.LevelsInfo.Levels[gradeIterator];

                    // Each lower grade's max is the grade above's max divided by that lower
                    // grade's NextPrev. With 1200 and NextPrev 1.5, grade 5 gets 800.
                    statsForMonsterCurrent.m_MaxScores = HelpMethods.Round(statsForMonsterPrev.m_MaxScores / levelInfoCurrent.NextPrev);
                    statsForMonsterCurrent.m_MinScores = HelpMethods.Round(statsForMonsterCurrent.m_MaxScores / levelInfoCurrent.MaxMin);

                    for (int mobTypeNum = 1; mobTypeNum < (int)MobType.Count; mobTypeNum++)
                    {
                        GradeMobTypeKoeffsInfo mobKoeffs = meta.KoeffsInfo.MobTypes[mobTypeNum];

                        var allCharacteristicsCurrent = statsForMonsterCurrent.m_CharacteristicsForMobType[mobTypeNum].m_AllCharacteristics;
                        var allCharacteristicsPrev = statsForMonsterPrev.m_CharacteristicsForMobType[mobTypeNum].m_AllCharacteristics;

                        //2) AttackDefence
                        for (int i = (int)Characteristic.Hitpoints; i <= (int)Characteristic.Defense; i++)
                        {
                            float levelNValue = allCharacteristicsPrev[i].m_ValueLevelMax / levelInfoCurrent.NextPrev;
                            float level1Value = levelNValue / levelInfoCurrent.MaxMin;
                            allCharacteristicsCurrent[i].Update(level1Value, levelNValue, gradeParamsCurrent.m_MaxLevel);
                        }
                        //3) OtherCharacteristics
                        for (int i = (int)Characteristic.Speed; i < (int)Characteristic.Count; i++)
                        {
                            int koeff = mobKoeffs.Koeffs[i];
                            allCharacteristicsCurrent[i].Update(koeff, koeff, gradeParamsCurrent.m_MaxLevel);
                        }

                    }
                }
            }
        }

        //Получить текущее значение характеристики монстра по особенностям грейда, типу, уровню и грейду
        public float GetCharacteristics(Characteristic characteristics, MobType type, int grade, int level, int naturalGrade)
        {
            // Throws KeyNotFoundException if naturalGrade exceeds grade or either grade is
            // unknown. type must not be MobType.None, whose slot is null.
            return m_Grades[grade].m_StatsDependingOnNaturalGrade[naturalGrade].m_CharacteristicsForMobType[(int)type].GetCharacteristics(characteristics, level);
        }

        //Опыт, необходимый для получения следующего уровня
        public int GetExpForTheNextLevelPrivate(int grade, int level)
        {
            // The grade's exponential curve times the global experience scale, rounded.
            return HelpMethods.Round(ExperienceScale_Global * m_Grades[grade].GetExpForNextLevel(level)); 
        }

        //Опыт, который получает монстр при прокачке монстра (использовании как материал)
        public int GetExpForMonsterAsMaterialPrivate(int grade, int level)
        {
            return HelpMethods.Round(ExperienceScale_PowerUp * m_Grades[grade].GetExpForMonsterAsMaterialPrivate(level));
        }

        //Опыт, который получает игрок за убийство монстра (если убит монстр)
        public int GetExpForMonstersWavePrivate(DungeonsManager.DungeonWave wave, KillMode mode)
        {
            // Sums unscaled kill experience over every monster in the wave, then applies the kill
            // mode's scale once before rounding.
            float res = 0;
            for (int i = 0; i < wave.m_DungeonMonsters.Count; i++)
            {
                DungeonsManager.DungeonMonster dm = wave.m_DungeonMonsters[i];
                float exp = m_Grades[dm.m_Grade].GetExpForKilledMonsterPrivate(dm.m_Level);
                res += exp;
            }
            return HelpMethods.Round(res * ExperienceScale[(int)mode]);
        }

        //Получить количество магии за одного убитого монстра
        public int GetMagicForMonsterPrivate(MyMonster monster, KillMode mode, float timeScale)
        {
            // Magic comes from the kill experience curve. It is scaled first by the Boss or
            // Default factor depending on mob type, then by the factor of the given mode, then by
            // timeScale, then by a random factor from MagicRandomRange.
            float value = m_Grades[monster.m_Grade].GetExpForKilledMonsterPrivate(monster.m_Level);
            value *= (monster.GetMonsterType() == MobType.Boss) ? ExperienceScale[(int)KillMode.Boss] : ExperienceScale[(int)KillMode.Default];
            // The float overload of Random.Range is inclusive of both ends, so the factor lies
            // between Magic_Min and Magic_Max.
            float rand = Random.Range(MagicRandomRange.x, MagicRandomRange.y);
            
            return HelpMethods.Round(value * ExperienceScale[(int)mode] * timeScale * rand);
        }

        //Опыт за время, проведенное в оффлайне
        public int GetExpForOfflinePrivate(long duration, out int killedMonsters)
        {
            // Integer division counts only whole matches; with duration 600 and a match duration
            // of 60 this gives 10. m_OfflineMatchDuration must be nonzero or the division throws.
            int numBattles = (int)(duration / m_OfflineMatchDuration);

            // Random.value is in 0..1, so each battle counts for 3 to 4 kills, truncated: 10
            // battles give 30 to 40.
            killedMonsters = (int)((Random.value + 3) * numBattles);

            // Experience per battle comes from tutorial data, and the battle count is capped by
            // m_MaxOfflineMatches. With a cap of 8, 10 battles pay for 8.
            return BasicParams.m_TutorialData.m_ExperienceForBattles * Mathf.Min(m_MaxOfflineMatches, numBattles);
        }

        //Максимально возможный уровень монстра
        public int GetMaxLevelForGradePrivate(int grade)
        {
            return m_Grades[grade].m_MaxLevel;
        }
    }

    /// <summary>
    /// Highest grade number, used as the top grade key and as the size of per-grade arrays.
    /// </summary>
    public const int MaxGrades = 6;
    /// <summary>
    /// Created by PrepareGrades; every static getter below dereferences it.
    /// </summary>
    private static Grades m_AllGrades;

    public const int AttackTime = 100; //Количество обновлений шкалы (= 1 * Speed => 1 мечепад)
    public const string TestHero = "Fire";

    public static BasicParams.Price GetEvolvePrice(int targetGrade)
    {
        return m_AllGrades.GetEvolvePricePrivate(targetGrade);
    }

    public static BasicParams.Price GetPowerUpPrice(int targetGrade, int materialGrade)
    {
        return m_AllGrades.GetPowerUpPricePrivate(targetGrade, materialGrade);
    }

    public static void CalculateScaledMonsterParams(int grade, int level, int naturalGrade, float scale, 
        out int finalGrade, out int finalLevel)
    {
        m_AllGrades.CalculateScaledMonsterParamsPrivate(grade, level, naturalGrade, scale, out finalGrade, out finalLevel);
    }

    public static int GetExpForOffline(long duration, out int killedMonsters)
    {
        return m_AllGrades.GetExpForOfflinePrivate(duration, out killedMonsters);
    }

    public static float GetExpScaleForStory()
    {
        return m_AllGrades.ExperienceScale_Story;
    }

    public static int GetHPKoeff()
    {
        return m_AllGrades.m_HPKoeff;
    }

    public static BasicParams.Price GetAwakePrice(Monster monster)
    {
        return m_AllGrades.GetAwakePricePrivate(monster);
    }

    public static float GetMonsterCharacteristics(Characteristic characteristics, MobType type, int grade, int level, int naturalGrade)
    {
        return m_AllGrades.GetCharacteristics(characteristics, type, grade, level, naturalGrade);
    }

    public static int GetMaxLevelForGrade(int grade)
    {
        return m_AllGrades.GetMaxLevelForGradePrivate(grade);
    }

    public static int GetExpForTheNextLevel(int grade, int level)
    {
        return m_AllGrades.GetExpForTheNextLevelPrivate(grade, level);
    }

    public static int GetExpForThePlayerNextLevel(int level)
    {
        // Same exponential form as GradeParams.GetExpForNextLevel, but with the global Exp_A/B/C,
        // the global scale and the player scale.
        return HelpMethods.Round(m_AllGrades.ExperienceScale_Global * 
            (Mathf.Exp((level + m_AllGrades.Exp_A) / m_AllGrades.Exp_B) * m_AllGrades.Exp_C) * GetPlayerExpScale());
    }

    //Опыт, который получает монстр при прокачке монстра (использовании как материал)
    public static int GetExpForMonsterAsMaterial(MyMonster monster)
    {
        // The base amount is rounded first; Material monsters then get their own multiplier and a
        // second rounding.
        int gotEXP = GetExpForMonsterAsMaterial(monster.m_Grade, monster.m_Level);
        if (monster.GetMonsterType() == MobType.Material)
        {
            gotEXP = HelpMethods.Round(gotEXP * monster.GetMaterialScale());
        }

        return gotEXP;
    }

    //Опыт, который получает монстр при прокачке монстра (использовании как материал)
    private static int GetExpForMonsterAsMaterial(int grade, int level)
    {
        return m_AllGrades.GetExpForMonsterAsMaterialPrivate(grade, level);
    }

    //Опыт, который получает игрок за убийство монстра (если убит монстр)
    public static int GetExpForMonstersWave(DungeonsManager.DungeonWave wave, KillMode mode)
    {
        return m_AllGrades.GetExpForMonstersWavePrivate(wave, mode);
    }

    //Получить количество магии за одного убитого монстра
    public static int GetMagicForMonster(MyMonster monster, KillMode mode, float timeScale = 1)
    {
        return m_AllGrades.GetMagicForMonsterPrivate(monster, mode, timeScale);
    }

    public static float GetPlayerExpScale()
    {
        return m_AllGrades.ExperienceScale_Player;
    }

    //Funcs to level up monsters
    public static void ShareExpAmongMonsters(MyMonster[] activatedMonsters, int exp, int[] outExp)
    {
        int activeMonsters = 0;
        for (int i = 0; i < activatedMonsters.Length; i++)
        {
            if (activatedMonsters[i] != null)
                activeMonsters++;
        }

        // Nothing is handed out and outExp is left unchanged when no slot is filled.
        if (activeMonsters == 0)
            return;

        int partOfExp = HelpMethods.Round((float)exp / (float)activeMonsters);

        for (int i = 0; i < activatedMonsters.Length; i++)
        {
            if (activatedMonsters[i] != null)
            {
                // Whatever rounding took or added is put back on the first monster, keeping the
                // total equal to exp.
                int expForFirstMonster = exp - partOfExp * (activeMonsters - 1);
                activatedMonsters[i].AddExperience(expForFirstMonster, false);

                if (outExp != null)
                    outExp[i] = expForFirstMonster;

                for (int j = i + 1; j < activatedMonsters.Length; j++)
                {
                    if (activatedMonsters[j] != null)
                    {
                        activatedMonsters[j].AddExperience(partOfExp, false);
                        if (outExp != null)
                            outExp[j] = partOfExp;
                    }
                }

                // All monsters were handled by the inner loop, so the outer loop stops after the
                // first non-null slot.
                break;
            }
        }
    }

    public static int GetAmountOfMonstersToEvolve(int grade)
    {
        return m_AllGrades.GetAmountOfMonstersToEvolvePrivate(grade);
    }

    /// <summary>
    /// The first call adopts the given dictionary. Later calls update existing logics in place, so
    /// references held elsewhere stay valid, and add new ones. Every entry gets its key as m_Name.
    /// After each call every action points back to its owning logic.
    /// </summary>
    public static void PrepareAttackLogics(Dictionary<string, AttackLogic> obj)
    {
        if (m_AllAttackLogics == null)
        {
            m_AllAttackLogics = obj;
            foreach (KeyValuePair<string, AttackLogic> pair in obj)
            {
                pair.Value.m_Name = pair.Key;
            }
        }
        else
        {
            foreach (KeyValuePair<string, AttackLogic> pair in obj)
            {
                if (m_AllAttackLogics.ContainsKey(pair.Key))
                    m_AllAttackLogics[pair.Key].Update(pair.Value);
                else
                {
                    pair.Value.m_Name = pair.Key;
                    m_AllAttackLogics.Add(pair.Key, pair.Value);
                }
            }
        }

        // Runs over all logics, not just new ones, so actions added by an Update are linked too.
        foreach (KeyValuePair<string, AttackLogic> pair in m_AllAttackLogics)
        {
            List<AttackLogic.ActionBase> actions = pair.Value.GetAllActions();
            for (int i = 0; i < actions.Count; i++)
            {
                actions[i].m_AttackLogic = pair.Value;
            }
        }
    }

    public static void PrepareGrades(GradesMeta meta)
    {
        if (m_AllGrades == null)
        {
            m_AllGrades = new Grades();
        }

        // A single Grades instance is reused across loads, which keeps monsters already filed into
        // its pools.
        m_AllGrades.Update(meta);
    }

    /// <summary>
    /// Registers a monster by name. Dictionary.Add throws on a duplicate name. Monsters with a
    /// negative drop place are registered by name only and join no random pools.
    /// </summary>
    private static void AddOneMonster(Monster m)
    {
        m_AllMonsters.Add(m.m_Params.Params.Name, m);
        if (m.m_Params.Params.m_DropPlace >= 0)
        {
            // Bosses and materials stay out of the per-grade pools used by
            // GetRandomMonsterPrivate.
            if (m.m_Params.Params.MobType != MobType.Boss && m.m_Params.Params.MobType != MobType.Material)
                m_AllGrades.AddMonster(m);

            // The by-type pools feed the front and back line picks and skip natural grade 1.
            if (m.m_Params.Params.m_NaturalGrade > 1)
            {
                m_AllGrades.m_MonstersByType[(int)m.m_Params.Params.MobType].Add(m);
            }
        }
    }

    /// <summary>
    /// The first call builds the registry; later calls update known names in place and add new ones
    /// through AddOneMonster. Updated monsters keep the pool membership they got when first added.
    /// Needs PrepareGrades to have run first.
    /// </summary>
    public static void PrepareMonsters(List<MonsterMeta> obj)
    {
        if (m_AllMonsters == null)
        {
            m_AllMonsters = new Dictionary<string, Monster>();

            for (int i = 0; i < obj.Count; i++)
            {
                AddOneMonster(new Monster(obj[i]));
            }
        }
        else
        {
            for (int i = 0; i < obj.Count; i++)
            {
                if (m_AllMonsters.ContainsKey(obj[i].Params.Name))
                {
                    m_AllMonsters[obj[i].Params.Name].Update(obj[i]);
                }
                else
                {
                    AddOneMonster(new Monster(obj[i]));
                }
            }
        }
    }

    /// <summary>
    /// Maps a variant name to its Fire variant by replacing the part after the last underscore.
    /// "Wolf_Water" becomes "Wolf_Fire", while names containing "_Fire" or "_Tut" pass through. A
    /// name without an underscore makes Remove throw ArgumentOutOfRangeException.
    /// </summary>
    public static string ReplaceNameWithFire(string name)
    {
        if (name.Contains("_Fire") || name.Contains("_Tut"))
            return name;

        return string.Format("{0}_Fire", name.Remove(name.LastIndexOf("_", System.StringComparison.Ordinal)));
    }

    public static Monster GetMonsterByName(string name)
    {
        // Lookups always go through the Fire variant, so any element variant of a name resolves to
        // the same registered monster.
        name = ReplaceNameWithFire(name);
        Monster monster;
        if (m_AllMonsters.TryGetValue(name, out monster))
        {
            return monster;
        }

        return null;
    }

    /// <summary>
    /// Выдает список монстров с определенным грейдом
    /// </summary>
    public static List<Monster> GetAllMonstersWithGrade(int grade)
    {
        return m_AllGrades.GetAllMonstersWithGradePrivate(grade);
    }

    public static List<Monster> GetAllMonstersWithGrade(int grade, ElementType elementType)
    {
        return m_AllGrades.GetAllMonstersWithGradePrivate(grade, elementType);
    }

    //Проверяет, является ли грейд монстра близким к текущему
    private static bool IsCloseGrade(int monsterGrade, int grade)
    {
        // True for the grade itself and the two below it; grade 4 accepts 2, 3 and 4.
        return monsterGrade <= grade && monsterGrade >= grade - 2;
    }

    /// <summary>
    /// Picks uniformly among monsters of both lists whose natural grade is close to grade, checking
    /// hp first and then defense. If none is close, it picks uniformly from both lists whole.
    /// </summary>
    private static Monster GetRandomMonsterFrom2Lists(List<Monster> hp, List<Monster> defense, int grade)
    {
        int hpnum = 0;
        for (int i = 0; i < hp.Count; i++)
        {
            if (IsCloseGrade(hp[i].m_Params.Params.m_NaturalGrade, grade)) hpnum++;
        }

        int defnum = 0;
        for (int i = 0; i < defense.Count; i++)
        {
            if (IsCloseGrade(defense[i].m_Params.Params.m_NaturalGrade, grade)) defnum++;
        }

        int allnum = hpnum + defnum;
        if (allnum == 0)
        {
            // Fallback index across the two lists joined: values below hp.Count pick from hp, the
            // rest from defense after subtracting hp.Count.
            allnum = hp.Count + defense.Count;
            int allrnd = UnityEngine.Random.Range(0, allnum);
            if (allrnd >= hp.Count)
            {
                allrnd -= hp.Count;
                return defense[allrnd];
            }

            return hp[allrnd];
        }

        // Second pass counts down num over close monsters only, in the same order as the counting
        // pass, so each close monster has equal odds.
        int num = UnityEngine.Random.Range(0, allnum);

        for (int i = 0; i < hp.Count; i++)
        {
            if (IsCloseGrade(hp[i].m_Params.Params.m_NaturalGrade, grade))
            {
                if (num == 0)
                {
                    return hp[i];
                }
                num--;
            }
        }
        for (int i = 0; i < defense.Count; i++)
        {
            if (IsCloseGrade(defense[i].m_Params.Params.m_NaturalGrade, grade))
            {
                if (num == 0)
                {
                    return defense[i];
                }
                num--;
            }
        }

        return null;
    }

    public static Monster GetRandomMonsterForTheFrontLine(int grade)
    {
        return GetRandomMonsterFrom2Lists(m_AllGrades.m_MonstersByType[(int)MobType.HP],
            m_AllGrades.m_MonstersByType[(int)MobType.Defense], grade);
    }

    public static Monster GetRandomMonsterForTheBackLine(int grade)
    {
        return GetRandomMonsterFrom2Lists(m_AllGrades.m_MonstersByType[(int)MobType.Attack],
            m_AllGrades.m_MonstersByType[(int)MobType.Support], grade);
    }

    public static Monster GetRandomMonster(int num, int grade)
    {
        // Slots 0 and 1 are front line (HP or Defense); slot 2 and above are back line (Attack or
        // Support).
        return (num < 2) ? GetRandomMonsterForTheFrontLine(grade) : GetRandomMonsterForTheBackLine(grade);
    }

    public static Monster GetRandomMonster(int naturalGrade, byte[] type)
    {
        return m_AllGrades.GetRandomMonsterPrivate(naturalGrade, type);
    }

    public static AttackLogic GetAttackLogc(string name)
    {
        AttackLogic logic;
        // Returns null both before PrepareAttackLogics has run and for unknown names.
        if (m_AllAttackLogics != null && m_AllAttackLogics.TryGetValue(name, out logic))
        {
            return logic;
        }

        return null;
    }

    /// <summary>
    /// Order matters: Grades.Update treats Hitpoints through Defense as score-scaled stats and
    /// Speed onward as constant. Count sizes BasicCharacteristics arrays.
    /// </summary>
    public enum Characteristic
    {
        Hitpoints,
        Attack,
        Defense,
        Speed,
        CriticalRating,
        CriticalDamage,
        EffectResistance,
        EffectAccuracy,
        Energy,
        Count
    }

    /// <summary>
    /// Indexes ExperienceScale; Count sizes it.
    /// </summary>
    public enum KillMode
    {
        Default,//Рассчитывается опыт без дополнительного скейла
        Idle,
        Offline,
        Boss,
        Count
    }

    /// <summary>
    /// None at 0 has no stats slot and is skipped by the stat loops; Count sizes the per-type
    /// arrays.
    /// </summary>
    public enum MobType
    {
        None,
        Attack,
        Defense,
        HP,
        Support,
        Material,
        Boss,
        Count
    }

    /// <summary>
    /// Registry keyed by monster name, created by the first PrepareMonsters call.
    /// </summary>
    public static Dictionary<string, Monster> m_AllMonsters;
    private static Dictionary<string, AttackLogic> m_AllAttackLogics;
}
