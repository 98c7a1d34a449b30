/*
 * Models a rune as a main stat, an optional prefix stat and a list of substats, and creates runes
 * at random from the BasicParams tables. Each stat's value comes from a grade-specific range read
 * at a small hidden index, or from a stored absolute number. Leveling goes through LevelUp, which
 * rolls the chance in SavedDropChances and then calls LevelUpRuneConfirmed to raise the level,
 * rarity and main stat and sometimes add a substat. For JSON, RuneConverter turns each rune into
 * two packed integers with Pack and rebuilds it with Unpack, which recomputes every value from the
 * current tables. A static RuneSet table holds the set bonuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Game.Main;
using Game.Utils;

namespace Game.Main
{
    /// <summary>
    /// Json.NET converter that writes a Rune as its PackedRune and reads it back through Unpack, so
    /// a rune is stored as the "ri"/"rl" pair rather than as its individual properties.
    /// </summary>
    public class RuneConverter : JsonConverter {
        public RuneConverter() {
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            // A null rune is written as JSON null; otherwise only the packed int/long pair is
            // serialized.
            serializer.Serialize(writer, (value != null) ? ((Rune)value).Pack() : null);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            // A JSON null gives a null PackedRune, which turns into a null Rune below.
            Rune.PackedRune pr = serializer.Deserialize<Rune.PackedRune>(reader);

            return (pr != null) ? pr.Unpack() : null;
        }

        public override bool CanConvert(Type objectType)
        {
            // Matches Rune and any type derived from it.
            return typeof(Rune).IsAssignableFrom(objectType);
        }
    }

    /// <summary>
    /// Base for a rune set bonus; m_RunesCount keeps the count given to the constructor, and the
    /// base description is null, so only the subclasses produce text.
    /// </summary>
    public class RuneSet
    {
        public int m_RunesCount;

        public RuneSet(int count)
        {
            m_RunesCount = count;
        }

        public virtual string GetRuneDesc()
        {
            return null;
        }
    }

    public class RuneSetCharacteristic : RuneSet
    {
        public MonstersManager.Characteristic m_Characteristic;
        public int m_Value;

        public RuneSetCharacteristic(MonstersManager.Characteristic c, int value, int count) : base(count)
        {
            m_Characteristic = c;
            m_Value = value;
        }

        /// <summary>
        /// Builds the localized characteristic name followed by the percent; for example Hitpoints
        /// with value 15 gives the localized name followed by " +15%".
        /// </summary>
        public override string GetRuneDesc()
        {
            return String.Format("{0} +{1}%", LocalizeHelper.LocalizeCharacteristics(m_Characteristic), m_Value);
        }
    }

    public class RuneSetBuff : RuneSet
    {
        public BuffType m_BuffType;

        public RuneSetBuff(BuffType type, int count) : base(count)
        {
            m_BuffType = type;
        }

        /// <summary>
        /// Percent values are fixed per buff type in this switch rather than stored in the set; a
        /// buff type that is not listed falls through to the default branch.
        /// </summary>
        public override string GetRuneDesc()
        {
            int value;

            switch (m_BuffType)
            {
                case BuffType.RuneSetBuffStun:
                    value = 25;
                    break;
                case BuffType.RuneSetBuffVengeance:
                    value = 15;
                    break;
                case BuffType.RuneSetBuffVampire:
                    value = 35;
                    break;
                default:
                    value = -99;
                    break;
            }

            return String.Format("{0} +{1}%", LocalizeHelper.LocalizeString(m_BuffType.ToString()), value);
        }
    }

    /// <summary>
    /// Because the class carries the converter attribute, Json.NET routes every Rune through
    /// RuneConverter, so the JsonProperty names on its members do not shape the stored form of a
    /// rune.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(RuneConverter))]
    public class Rune
    {
        /// <summary>
        /// Count is not a characteristic but the number of real entries (11); loops use it as the
        /// exclusive upper bound, and Pack stores these values in 4 bits.
        /// </summary>
        public enum RuneCharacteristic
        {
            HPPlus,
            HPPercent,
            ATKPlus,
            ATKPercent,
            DEFPlus,
            DEFPercent,
            SPDPlus,
            CritRatePercent,
            CritDmgPercent,
            EffectRESPercent,
            EffectACCPercent,
            Count
        }

        /// <summary>
        /// Compact form of a rune: m_Int holds slot, rarity, level, grade, type, main
        /// characteristic and prefix stat, and m_Long holds up to eight substats at one byte each.
        /// </summary>
        [Serializable]
        public class PackedRune {
            [JsonProperty("ri")]
            public int m_Int;

            [JsonProperty("rl")]
            public long m_Long;

            public PackedRune() {
            }

            public Rune Unpack() {
                return Rune.Unpack(this);
            }
        }
        
        /// <summary>
        /// One rune stat. When m_RuneStats is set, Value reads that range at the hidden value; when
        /// it is null, Value is the rounded absolute number held in _AbsoluteStat.
        /// </summary>
        public class RuneStat
        {
            [JsonProperty("characteristic"), JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
            public RuneCharacteristic Characteristic;
            BasicParams.RunesInfo.RuneCharacteristicExtraBonusRange m_RuneStats; //base values for this stat depending on rune's grade
            [JsonProperty("hiddenValue")]
            public Game.Utils.Types.ProtectedInt m_HiddenValue; //offset in this stat's range (from min to max)
            Game.Utils.Types.ProtectedInt _AbsoluteStat = new Game.Utils.Types.ProtectedInt(0); //if m_RuneStats is null

            /// <summary>
            /// Copy constructor: the hidden and absolute values get new ProtectedInt instances,
            /// while the range object is shared with the source stat.
            /// </summary>
            public RuneStat(RuneStat stat)
            {
                m_HiddenValue = new Game.Utils.Types.ProtectedInt(stat.HiddenValue);
                m_RuneStats = stat.m_RuneStats;
                Characteristic = stat.Characteristic;
                _AbsoluteStat.Value = stat._AbsoluteStat.Value;
            }

            /// <summary>
            /// Json.NET calls this constructor when it builds a RuneStat directly; _AbsoluteStat
            /// keeps its initial 0 here.
            /// </summary>
            [JsonConstructor]
            public RuneStat(RuneCharacteristic characteristic, BasicParams.RunesInfo.RuneCharacteristicExtraBonusRange value, int hiddenValue)
            {
                m_HiddenValue = new Game.Utils.Types.ProtectedInt(hiddenValue);
                m_RuneStats = value;
                Characteristic = characteristic;
            }

            /// <summary>
            /// Stat with no range and a fixed value; Unpack and GenerateRune use it for the main
            /// stat, whose value comes from grade and level rather than from a hidden value.
            /// </summary>
            public RuneStat(RuneCharacteristic ch, float value)
                :this (ch, null, 0)
            {
                _AbsoluteStat.Value = HelpMethods.Round(value);
            }

            public float Value
            {
                get
                { 
                    if (m_RuneStats != null)
                        return m_RuneStats.GetRealValueForHiddenValue(m_HiddenValue.Value);
                    return _AbsoluteStat.Value;
                }
            }
            [JsonIgnore]
            public int HiddenValue
            {
                get
                {
                    return m_HiddenValue.Value;
                }

            }

            /// <summary>
            /// GetBonusValue uses this answer to choose between the percentage sum and the flat
            /// sum.
            /// </summary>
            public bool IsPercentageCharacteristic()
            {
                return Game.Utils.RuneCharacteristicHelper.IsPercentageCharacteristic(Characteristic);
            }

            /// <summary>
            /// Maps a monster characteristic to the rune characteristics that affect it: hitpoints,
            /// attack and defense match both the flat and the percent variant, the others match one
            /// variant, and any other monster characteristic returns false.
            /// </summary>
            public bool IsSameCharacteristic(MonstersManager.Characteristic ch)
            {
                switch ( ch ) {
                    case MonstersManager.Characteristic.Hitpoints:
                        if (Characteristic == RuneCharacteristic.HPPlus || Characteristic == RuneCharacteristic.HPPercent)
                            return true;
                        break;
                    case MonstersManager.Characteristic.Attack:
                        if (Characteristic == RuneCharacteristic.ATKPlus || Characteristic == RuneCharacteristic.ATKPercent)
                            return true;
                        break;
                    case MonstersManager.Characteristic.Defense:
                        if (Characteristic == RuneCharacteristic.DEFPlus || Characteristic == RuneCharacteristic.DEFPercent)
                            return true;
                        break;
                    case MonstersManager.Characteristic.Speed:
                        if (Characteristic == RuneCharacteristic.SPDPlus)
                            return true;
                        break;
                    case MonstersManager.Characteristic.CriticalRating:
                        if (Characteristic == RuneCharacteristic.CritRatePercent)
                            return true;
                        break;
                    case MonstersManager.Characteristic.CriticalDamage:
                        if (Characteristic == RuneCharacteristic.CritDmgPercent)
                            return true;
                        break;
                    case MonstersManager.Characteristic.EffectResistance:
                        if (Characteristic == RuneCharacteristic.EffectRESPercent)
                            return true;
                        break;
                    case MonstersManager.Characteristic.EffectAccuracy:
                        if (Characteristic == RuneCharacteristic.EffectACCPercent)
                            return true;
                        break;
                }
                return false;
            }

            /// <summary>
            /// Replaces the absolute value after rounding; this only shows in Value when the stat
            /// has no range, as with the main stat.
            /// </summary>
            public void LevelUp(float value)
            {
                _AbsoluteStat.Value = HelpMethods.Round(value);
            }

            public override bool Equals(object obj)
            {
                RuneStat other = obj as RuneStat;
                if (other == null)
                    return false;

                return Equals(other);
            }

            /// <summary>
            /// Values are compared within 0.0001 because Value is a float that comes either from
            /// the range or from the rounded absolute value.
            /// </summary>
            public bool Equals(RuneStat obj)
            {
                return Characteristic == obj.Characteristic && HiddenValue == obj.HiddenValue && Math.Abs(Value - obj.Value) < 0.0001f;
            }
        }

        /// <summary>
        /// These backing fields hold grade, level and rarity XORed with m_Multiple; only the
        /// properties give back the plain numbers.
        /// </summary>
        private int _Grade;
        private int _Level;
        private int _MonsterQuality;

        [JsonProperty("slot")]
        public int Slot { get; private set; }
        /// <summary>
        /// Random per instance in 0..49, with the upper bound exclusive; as a field initializer it
        /// is set before any constructor body runs, so the property setters in the constructors
        /// already see it.
        /// </summary>
        private int m_Multiple = UnityEngine.Random.Range(0, 50);
        [JsonProperty("rarity"), JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public GeneralQuality Rarity
        {
            get
            {
                // XOR with the same mask undoes the stored form; for example mask 5 and raw 7 give
                // rarity 2.
                return (GeneralQuality)(_MonsterQuality ^ m_Multiple);
            }

            private set
            {
                // Writes only when the decoded value differs; Grade and Level follow the same
                // pattern.
                if ((_MonsterQuality ^ m_Multiple) != (int)value)
                    _MonsterQuality = (int)value ^ m_Multiple;
            }
        }
        [JsonProperty("mainStat")]
        public RuneStat MainStat { get; private set; }
        [JsonProperty("prefixStat")]
        public RuneStat PrefixStat { get; private set; } //optional
        [JsonProperty("substats")]
        public List<RuneStat> Substats { get; private set; }
        [JsonProperty("runeType"), JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public RuneType RuneType { get; private set; }
        /// <summary>
        /// Grade picks the bonus and range tables in BasicParams for every stat of this rune.
        /// </summary>
        [JsonProperty("grade")] //references for rune stats
        public int Grade
        {
            get
            {
                return (_Grade^m_Multiple);
            }
            private set
            {
                int grade = _Grade^m_Multiple;
                if (grade != value)
                {
                    _Grade = value^m_Multiple;
                }
            }
        }

        [JsonProperty("level")]
        public int Level
        {
            get
            {
                return (_Level^m_Multiple);
            }
            private set
            {
                int level = _Level^m_Multiple;
                if (level != value)
                {
                    _Level = value^m_Multiple;
                }
            }
        }

        /// <summary>
        /// Private; reached only through Unpack and GenerateRune, which pass in stats that are
        /// already built.
        /// </summary>
        Rune (int grade, GeneralQuality quality, int slot, int level, RuneType type, RuneStat mainStat, RuneStat prefixStat, List<RuneStat> subStats) {
            Grade = grade;
            Level = level;
            Rarity = quality;
            Slot = slot;
            MainStat = mainStat;
            PrefixStat = prefixStat;
            Substats = subStats;
            RuneType = type;
        }

        //making clone
        public Rune(Rune rune)
        {
            Grade = rune.Grade;
            Level = rune.Level;
            Rarity = rune.Rarity;
            Slot = rune.Slot;
            // Every stat is copied, so leveling the clone changes neither the source's main stat
            // nor its substat list.
            MainStat = new RuneStat(rune.MainStat);
            PrefixStat = rune.PrefixStat == null ? null : new RuneStat(rune.PrefixStat);

            Substats = new List<RuneStat>();
            for (int i = 0; i < rune.Substats.Count; ++i) {
                Substats.Add(new RuneStat(rune.Substats[i]));
            }
            RuneType = rune.RuneType;
        }

        public bool HasPrefixStat()
        {
            return !(PrefixStat == null);
        }

        /// <summary>
        /// Previews the main stat after one more level with the same formula as
        /// LevelUpRuneConfirmed: m_Max when the next level is the maximum, otherwise m_Base +
        /// m_EachLevel * (Level + 1); for example base 5 and each 2 at level 3 give 13.
        /// </summary>
        public float GetNextLevelMainPropertyValue()
        {
            BasicParams.RunesInfo runesInfo = BasicParams.GetRunesInfo();
            int maxLevel = runesInfo.GetLevelUpsInfo().GetMaxLevel();

            BasicParams.RunesInfo.RuneCharacteristicBonusInfo bonusInfo = runesInfo.GetBonusInfo(Grade, MainStat.Characteristic);
            if (maxLevel == Level + 1)
                return bonusInfo.m_Max;

            return bonusInfo.m_Base + bonusInfo.m_EachLevel * (Level + 1);
        }

        /// <summary>
        /// Splits each matching stat into a percentage sum and a flat sum across the main stat, the
        /// prefix and all substats, then applies the percentages to baseValue.
        /// </summary>
        public int GetBonusValue(MonstersManager.Characteristic ch, int baseValue)
        {
            float valueToAdd = 0;
            float PercentageMultiplier = 0.0f;
            if (MainStat.IsSameCharacteristic(ch)) {
                if (MainStat.IsPercentageCharacteristic())
                    PercentageMultiplier += MainStat.Value;
                else
                    valueToAdd += MainStat.Value;
            }

            if (HasPrefixStat() && PrefixStat.IsSameCharacteristic(ch))
            {
                if(PrefixStat.IsPercentageCharacteristic())
                    PercentageMultiplier += PrefixStat.Value;
                else
                    valueToAdd += PrefixStat.Value;
            }
            for (int i = 0; i < Substats.Count; i++)
            {
                if (Substats[i].IsSameCharacteristic(ch))
                {
                    if (Substats[i].IsPercentageCharacteristic())
                        PercentageMultiplier += Substats[i].Value;
                    else
                        valueToAdd += Substats[i].Value;
                }
            }
            // For example, baseValue 1000 with a 10 percent main stat and a flat 20 substat gives
            // ceil(1000 * 10 / 100 + 20) = 120; the result is only the bonus, not baseValue plus
            // the bonus.
            return (UnityEngine.Mathf.CeilToInt(baseValue * PercentageMultiplier / 100 + valueToAdd));
        }

        /// <summary>
        /// Level-ups can append a characteristic that the rune already has, so this set of distinct
        /// characteristics can be smaller than Substats.
        /// </summary>
        HashSet<int> GetDifSubstats()
        {
            HashSet<int> difSubstats = new HashSet<int>();
            for (int i = 0; i < Substats.Count; i++) {
                difSubstats.Add((int)Substats[i].Characteristic);
            }
            return difSubstats;
        }

        /// <summary>
        /// Applies a level-up without a chance check; LevelUp calls it once the check passes. The
        /// level is raised first, so rarity, main stat and the new substat all come from the table
        /// entry for the new level.
        /// </summary>
        public void LevelUpRuneConfirmed()
        {
            BasicParams.RunesInfo runesInfo = BasicParams.GetRunesInfo();
            int maxLevel = runesInfo.GetLevelUpsInfo().GetMaxLevel();
            // Entry for the level being left, compared below with the new level's entry to find
            // out whether rarity stepped up.
            BasicParams.RunesInfo.LevelUpsInfo.LevelUpInfo prev = runesInfo.GetLevelUpsInfo().GetLevelUpInfo(Level);

            ++Level;//actual LevelUp

            BasicParams.RunesInfo.LevelUpsInfo.LevelUpInfo current = runesInfo.GetLevelUpsInfo().GetLevelUpInfo(Level);

            GeneralQuality prevQuality = Rarity;
            //have stars appeared after last LevelUp?
            if (current != null && current.Rarity > prevQuality)
            {
                //if yes, then we need to change rarity
                Rarity = current.Rarity;
            }

            //Main stat upgrade
            BasicParams.RunesInfo.RuneCharacteristicBonusInfo bonusInfo = runesInfo.GetBonusInfo(Grade, MainStat.Characteristic);
            // At max level the main stat jumps to m_Max; otherwise it is m_Base + m_EachLevel *
            // Level, using the level already raised.
            MainStat.LevelUp(maxLevel == Level ? bonusInfo.m_Max : (bonusInfo.m_Base + bonusInfo.m_EachLevel * Level)); //increase stat

            // A substat is granted only on a level whose table rarity differs from the previous
            // level's rarity.
            if (current != null && prev.Rarity != current.Rarity)
            {
                int NumberOfExtraBonuses = runesInfo.GetExtraBonusesNumber(Rarity);
                HashSet<int> difSubstats = GetDifSubstats();
                // If the rarity allows more distinct substats than the rune has, a new
                // characteristic is added; otherwise an existing one is picked again and appended
                // as another entry with a fresh hidden value.
                bool needToAdd = NumberOfExtraBonuses - difSubstats.Count > 0;
                RuneStat newSubstat = null;
                if (needToAdd)
                {
                    int numberOfCharacteristics = (int)RuneCharacteristic.Count;
                    List<RuneCharacteristic> toChooseFrom = new List<RuneCharacteristic>(numberOfCharacteristics - 1 - difSubstats.Count);

                    // Candidates leave out the main characteristic, the prefix characteristic and
                    // every characteristic already among the substats.
                    for (int i = 0; i < numberOfCharacteristics; i++)
                    {
                        if (i == (int)MainStat.Characteristic)
                            continue;
                        if (HasPrefixStat() && i == (int)PrefixStat.Characteristic)
                            continue;
                        bool add = true;
                        foreach (int val in difSubstats)
                            if (i == val)
                            {
                                add = false;
                                break;
                            }
                        if (add)
                            toChooseFrom.Add((RuneCharacteristic)i);
                    }

                    // GetNextStat returns a stat without a range, so the range for this grade is
                    // looked up and attached here.
                    RuneStat stat = GetNextStat(Grade, Slot, toChooseFrom);
                    BasicParams.RunesInfo.RuneCharacteristicExtraBonusRange range = runesInfo.GetExtraBonusRange(Grade, stat.Characteristic);
                    newSubstat = new RuneStat(stat.Characteristic, range, stat.HiddenValue);
                }
                else 
                {
                    if (difSubstats.Count == 0)
                    {
                        UnityEngine.Debug.LogError("LevelUp: difSubstats.Count == 0, ask Alex about it");
                    }
                    else
                    {
                        RuneCharacteristic inCh = (RuneCharacteristic)difSubstats.ElementAt(UnityEngine.Random.Range(0, difSubstats.Count));
                        // Hidden values are 0..15, with the upper bound exclusive, which fits the
                        // 4 bits that Pack keeps for them.
                        int hiddenValue = UnityEngine.Random.Range(0, 16);
                        BasicParams.RunesInfo.RuneCharacteristicExtraBonusRange range = runesInfo.GetExtraBonusRange(Grade, inCh);
                        newSubstat = new RuneStat(inCh, range, hiddenValue);
                    }
                }
                if (newSubstat != null)
                {
                    Substats.Add(newSubstat);
                }
            }
        }

        /// <summary>
        /// Returns MaxRuneLevel at the cap and ChanceCheckFailed when the roll fails, leaving the
        /// rune unchanged in both cases; the chance comes from the current level's table entry, and
        /// the accumulated roll state is kept per grade in SavedDropChances.
        /// </summary>
        public IxvotraErrors LevelUp(SavedDropChances chances)
        {
            BasicParams.RunesInfo runesInfo = BasicParams.GetRunesInfo();
            BasicParams.RunesInfo.LevelUpsInfo.LevelUpInfo current = runesInfo.GetLevelUpsInfo().GetLevelUpInfo(Level);
            int maxLevel = runesInfo.GetLevelUpsInfo().GetMaxLevel();

            if (maxLevel == Level)
            {
                return IxvotraErrors.MaxRuneLevel;
            }

            bool chanceCheckResult = chances.IsRuneUpgradeSucceeded(current.Chance, Grade);

            if (!chanceCheckResult)
            {
                return IxvotraErrors.ChanceCheckFailed;
            }

            LevelUpRuneConfirmed();

            return IxvotraErrors.NoError;
        }

        /// <summary>
        /// Layout of m_Int from the low end: slot 3 bits, rarity 3, level 4, grade 3, rune type 5,
        /// main characteristic 4, then at bit 22 a flag bit above 4 bits of prefix characteristic
        /// and 4 bits of hidden value. Values are ORed in without masking, so each one has to fit
        /// its width.
        /// </summary>
        public PackedRune Pack() {
            long packedLong = 0;
            int packedInt = 0;
            // The local named grade holds Slot; Unpack reads these bits back into the slot
            // argument.
            int grade = Slot; // 3b
            int rarity = ((int)Rarity) << 3; // 3b
            int level = Level << 6; // 4b
            int dropWave = Grade << 10; // 3b
            int type = ((int)RuneType) << 13; // 5b
            int mainStat = ((int)MainStat.Characteristic) << 18; // 4b
            int storage = 0;
            //prefix
            if (HasPrefixStat()) {
                // The flag bit (1 << 8) keeps the prefix block non-zero even when characteristic
                // and hidden value are both 0, which is how Unpack tells a prefix from none; for
                // example characteristic 3 with hidden 9 gives (256 | 48 | 9) << 22.
                storage = (1 << 8 | ((int)PrefixStat.Characteristic) << 4 | PrefixStat.HiddenValue) << 22; // 1b set + 4b + 4b
            }
            packedInt = grade | rarity | level | dropWave | type | mainStat | storage;
            //substat
            for (int i = 0; i < Substats.Count; ++i) {
                RuneStat stat = Substats[i];
                // Each substat takes byte i: characteristic + 1 in the high nibble and the hidden
                // value in the low one. The +1 keeps a real stat non-zero, so a zero byte means no
                // substat; for example ATKPercent (3) with hidden 9 at i = 1 puts 0x49 into bits
                // 8..15.
                long substat = ((long)((((int)stat.Characteristic) + 1) << 4 | stat.HiddenValue)) << 8*i;
                packedLong |= substat;
            }

            return new PackedRune { m_Int = packedInt, m_Long = packedLong };
        }

        /// <summary>
        /// Only hidden values are stored, so every stat value is rebuilt from the current
        /// BasicParams tables, and the main stat is recomputed from grade and level.
        /// </summary>
        public static Rune Unpack(PackedRune rune) {
            BasicParams.RunesInfo runesInfo = BasicParams.GetRunesInfo();
            int maxLevel = runesInfo.GetLevelUpsInfo().GetMaxLevel();
            int packedInt = rune.m_Int;
            long packedLong = rune.m_Long;
			             
            // The local grade is the slot field and dropWave is the rune's grade; the constructor
            // call at the end passes them in that order.
            int grade = packedInt & 7; // 3b
            GeneralQuality rarity = (GeneralQuality) (((packedInt >> 3) & 7)); // 3b
            int level = (packedInt >> 6) & 15; // 4b
            int dropWave = (packedInt >> 10) & 7; // 3b
            RuneType type = (RuneType)((packedInt >> 13) & 0x1F); // 5b
            RuneCharacteristic mainStatCh = (RuneCharacteristic)((packedInt >> 18) & 15); // 4b
            BasicParams.RunesInfo.RuneCharacteristicBonusInfo bonus = runesInfo.GetBonusInfo(dropWave, mainStatCh);
            // Same main stat formula as LevelUpRuneConfirmed; at level 0 it gives m_Base, matching
            // a freshly generated rune unless 0 is the max level.
            float mainStatVal = maxLevel == level ? bonus.m_Max : (bonus.m_Base + bonus.m_EachLevel * level);
            RuneStat mainStat = new RuneStat(mainStatCh, mainStatVal);
            int prestorage = packedInt >> 22;
            RuneStat preStat = null;
            // Any non-zero block means a prefix, because of the flag bit that Pack sets.
            if (prestorage != 0) {
                RuneCharacteristic preStatCh = (RuneCharacteristic)((prestorage >> 4) & 15); // 4b
                int hiddenValue = (prestorage) & 15;
                BasicParams.RunesInfo.RuneCharacteristicExtraBonusRange range = runesInfo.GetExtraBonusRange(dropWave, preStatCh);
                preStat = new RuneStat(preStatCh, range, hiddenValue);
            }
            List<RuneStat> stats = new List<RuneStat>();
            // All eight bytes are scanned and zero bytes are skipped, so substats come back in
            // byte order.
            for (int i = 0; i < 8; ++i) {
                long stat = ((packedLong >> (8*i)) & 255);
                if (stat == 0)
                    continue;
                // Subtracting 1 undoes the offset that Pack added.
                RuneCharacteristic ch = (RuneCharacteristic)((((stat >> 4) & 15)-1)); // 4b
                int val = System.Convert.ToInt32(stat & 15);
                BasicParams.RunesInfo.RuneCharacteristicExtraBonusRange range = runesInfo.GetExtraBonusRange(dropWave, ch);
                stats.Add(new RuneStat(ch, range, val));
            }
            return new Rune(dropWave, rarity, grade, level, type, mainStat, preStat, stats);
        }

        /// <summary>
        /// Indexed by RuneSetID; it stays unset until PrepareRuneSets runs, and any ID that method
        /// does not assign stays null.
        /// </summary>
        public static RuneSet[] m_RuneSets;

        /// <summary>
        /// Each call replaces the whole array with new entries built from the values and counts
        /// passed to the set constructors.
        /// </summary>
        public static void PrepareRuneSets()
        {
            m_RuneSets = new RuneSet[(int) RuneSetID.Count];

            m_RuneSets[ ( int ) RuneSetID.HealthUp]             = new RuneSetCharacteristic(MonstersManager.Characteristic.Hitpoints, 15, 2);
            m_RuneSets[ ( int ) RuneSetID.CriticalRatingUp]     = new RuneSetCharacteristic(MonstersManager.Characteristic.CriticalRating, 12, 2);
            m_RuneSets[ ( int ) RuneSetID.DefenceUp]            = new RuneSetCharacteristic(MonstersManager.Characteristic.Defense, 15, 2);
            m_RuneSets[ ( int ) RuneSetID.AttackUp]             = new RuneSetCharacteristic ( MonstersManager.Characteristic.Attack, 35, 4 );
            m_RuneSets[ ( int ) RuneSetID.EffectResistanceUp]   = new RuneSetCharacteristic(MonstersManager.Characteristic.EffectAccuracy, 10, 2);
            m_RuneSets[ ( int ) RuneSetID.EffectAccuracyUp]     = new RuneSetCharacteristic(MonstersManager.Characteristic.EffectResistance, 20, 2);
            m_RuneSets[ ( int ) RuneSetID.VampirePassive]       = new RuneSetBuff(BuffType.RuneSetBuffVampire, 4);
            m_RuneSets[ ( int ) RuneSetID.StunByHit]            = new RuneSetBuff(BuffType.RuneSetBuffStun, 4);
            m_RuneSets[ ( int ) RuneSetID.VengeanceByHpDrop]    = new RuneSetBuff(BuffType.RuneSetBuffVengeance, 2);
            m_RuneSets[ ( int ) RuneSetID.SpeedUp]              = new RuneSetCharacteristic ( MonstersManager.Characteristic.Speed, 25, 4);
        }

        public int GetSellingPrice()
        {
            BasicParams.RunesInfo.RunesBasicInfo basicInfo = BasicParams.GetRunesInfo().GetRunesBasicInfo();
            // Price = base * (stat count * stats koef + 1) * ((Grade - 1) * stars koef + 1) *
            // ((type - 1) * type koef + 1), truncated to int; for example base 100, three substats
            // plus a prefix, stats koef 0.1, grade 1 and type 1 give 100 * 1.4 * 1 * 1 = 140.
            return (int) (basicInfo.m_SellingRuneBasePrice * ((Substats.Count + (HasPrefixStat() ? 1 : 0)) * basicInfo.m_SellingRuneStatskoef + 1) * ((Grade - 1) * basicInfo.m_SellingRuneStarskoef + 1) * (((int)RuneType - 1) * basicInfo.m_SellingRuneTypekoef + 1));
        }

        /// <summary>
        /// Builds a level-0 rune: the main characteristic is drawn from the slot's list, then an
        /// optional prefix and a quality-dependent number of substats are drawn from the rest; any
        /// missing config entry logs an error and returns null.
        /// </summary>
        public static Rune GenerateRune(GeneralQuality quality, int grade, int slot, RuneType runeType)
        {
            int numberOfCharacteristics = (int)RuneCharacteristic.Count;
            BasicParams.RunesInfo runesInfo = BasicParams.GetRunesInfo();//cache
            List<RuneCharacteristic> mainStatsCharacteristics = runesInfo.GetCharacteristics(slot);

            if (mainStatsCharacteristics == null || mainStatsCharacteristics.Count == 0)
            {
                UnityEngine.Debug.LogErrorFormat("GenerateRune: no characteristics for {0} grade {1} slot with rune type {2} and quality {3}", grade, slot, runeType.ToStringCached(), quality.ToStringCached());
                return null;
            }
            RuneCharacteristic mainStat = mainStatsCharacteristics[UnityEngine.Random.Range(0, mainStatsCharacteristics.Count)];
            BasicParams.RunesInfo.RuneCharacteristicBonusInfo BaseInfo = runesInfo.GetBonusInfo(grade, mainStat);

            if (BaseInfo == null) {
                UnityEngine.Debug.LogErrorFormat("GenerateRune: no base info for {0} grade {1} slot with rune type {2} and quality {3}", grade, slot, runeType.ToStringCached(), quality.ToStringCached());
                return null;
            }

            float value = BaseInfo.m_Base;
            // Pool shared by the prefix and the substats; GetNextStat removes each pick, so no
            // characteristic is used twice and none equals the main one.
            List<RuneCharacteristic> allCharacteristics = new List<RuneCharacteristic>(numberOfCharacteristics - 1);
            for (int i = 0; i < numberOfCharacteristics; i++) {
                if (i != (int)mainStat)
                    allCharacteristics.Add((RuneCharacteristic)i);
            }

            RuneStat prefixStat = null;
            BasicParams.RunesInfo.RunesBasicInfo basicInfo = runesInfo.GetRunesBasicInfo();
            if (basicInfo == null) {
                UnityEngine.Debug.LogErrorFormat("GenerateRune: no basic info for {0} grade {1} slot with rune type {2} and quality {3}", grade, slot, runeType.ToStringCached(), quality.ToStringCached());
                return null;
            }
            // A prefix appears with probability m_RunePrefixChance; for example 0.3 gives one on
            // about three runes in ten.
            bool hasPrefixStat = UnityEngine.Random.Range(0f, 1f) < basicInfo.m_RunePrefixChance;
            if (hasPrefixStat)
            {
                
                RuneStat preStat = GetNextStat(grade, slot, allCharacteristics);
                BasicParams.RunesInfo.RuneCharacteristicExtraBonusRange prestatRange = runesInfo.GetExtraBonusRange(grade, preStat.Characteristic);
                if (prestatRange == null) {
                    UnityEngine.Debug.LogErrorFormat("GenerateRune: no pref stat info for {0} grade {1} slot with rune type {2} and quality {3}, characteristic: {4}", grade, slot, runeType.ToStringCached(), quality.ToStringCached(), preStat.Characteristic.ToStringCached());
                    return null;
                }
                prefixStat = new RuneStat(preStat.Characteristic, prestatRange, preStat.HiddenValue);
            }

            List<RuneStat> subStats = new List<RuneStat>();
            // The post-decrement loop runs exactly substatsCount times; zero or less adds no
            // substats.
            int substatsCount = runesInfo.GetExtraBonusesNumber(quality);
            while (substatsCount-- > 0)
            {
                RuneStat val = GetNextStat(grade, slot, allCharacteristics);
                BasicParams.RunesInfo.RuneCharacteristicExtraBonusRange extraStatRange = runesInfo.GetExtraBonusRange(grade, val.Characteristic);
                if (extraStatRange == null) {
                    UnityEngine.Debug.LogErrorFormat("GenerateRune: no extra bonus info info for {0} grade {1} slot with rune type {2} and quality {3}, characteristic: {4}", grade, slot, runeType.ToStringCached(), quality.ToStringCached(), val.Characteristic.ToStringCached());
                    return null;
                }
                subStats.Add(new RuneStat(val.Characteristic, extraStatRange, val.HiddenValue));
            }
            // The main stat starts at m_Base as an absolute value.
            return new Rune(grade, quality, slot, 0, runeType, new RuneStat(mainStat, value), prefixStat, subStats);
        }

        /// <summary>
        /// Picks a random characteristic, removes it from the caller's list so that list shrinks
        /// with each call, and returns it with a random hidden value of 0..15 and no range; callers
        /// attach the grade's range themselves.
        /// </summary>
        static RuneStat GetNextStat(int grade, int slot, List<RuneCharacteristic> stats)
        {
            RuneCharacteristic ch = stats[UnityEngine.Random.Range(0, stats.Count)];

            for (int i = 0; i < stats.Count; ++i)
            {
                if (stats[i] == ch)
                {
                    stats.RemoveAt(i);
                    break;
                }
            }

            int hiddenValue = UnityEngine.Random.Range(0, 16);
            return new RuneStat(ch, null, hiddenValue);
        }
    }
}
