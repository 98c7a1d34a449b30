/*
 * Represents a player-owned monster instance taken from a reuse pool: it binds a Monster template
 * to grade, level, experience, quality and six rune slots, and caches the stats these produce.
 * Grade, level, experience and quality are stored XORed with a random per-instance mask and
 * decoded by their properties. The static CreateMonster and SummonMonster factories take an
 * instance from PrefabManager, run Init, set progression and call UpdateAllStats; if Init fails
 * the instance goes back to the pool and null is returned. ChangeMonsterGrade, ChangeMonsterLevel,
 * ChangeQuality and the rune methods recompute base stats from the template, then rune bonuses,
 * and raise events through the owner's event manager when an owner is set.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Utils.Saves;
using Game.Utils.Types;
using Game.Main;
using System;

public class MyMonster : ReusableClass
{
    /// <summary>
    /// Callers number rune slots from 1 to RUNE_SLOTS; the slot methods subtract one to index
    /// m_ActiveRunes.
    /// </summary>
    public const int RUNE_SLOTS = 6;

    public Monster m_Monster;
    public int m_InstanceId;

    ProtectedInt[] m_BaseStats;
    ProtectedInt[] m_BonusStats;
    PlayerInfo m_MyPlayer;

    Rune[] m_ActiveRunes;

    /// <summary>
    /// Drawn once when the object is constructed, in the range 0 to 49. Example: grade 3 with mask
    /// 5 is stored as 6, and the getter returns 6 ^ 5 = 3.
    /// </summary>
    private int m_Multiple = UnityEngine.Random.Range(0, 50);
    private int _Grade;
    public int m_Grade
    {
        get { return (_Grade ^ m_Multiple); }
        // Compares the decoded value so that assigning the current value writes nothing.
        private set
        {
            int prevValue = (_Grade ^ m_Multiple);
            if (prevValue != value)
                _Grade = value ^ m_Multiple;
        }
    }

    public float m_BossScale;

    private int _Level;
    public int m_Level
    {
        get { return (_Level ^ m_Multiple); }
        private set
        {
            int prevValue = (_Level ^ m_Multiple);
            if (prevValue != value)
                _Level = value ^ m_Multiple;
        }
    }
    
    private int _Experience;
    private int m_Experience
    {
        get { return (_Experience ^ m_Multiple); }
        // Unlike the other masked properties, this setter always writes; a += reads the decoded
        // value, adds, then masks the sum again.
        set { _Experience = value ^ m_Multiple; }
    }

    public int m_PreviousLevel;

    private int _MonsterQuality;
    public GeneralQuality m_MonsterQuality
    {
        get { return (GeneralQuality)(_MonsterQuality ^ m_Multiple); }
        private set
        {
            if ((_MonsterQuality ^ m_Multiple) != (int)value)
                _MonsterQuality = (int)value ^ m_Multiple;
        }
    }

    /// <summary>
    /// Count of equipped runes per RuneType, indexed by (int)rune.RuneType and rebuilt in
    /// UpdateBonusStats; the rune-set loops start at index 1.
    /// </summary>
    public int[] m_RunesCountPerType = new int[11];

    /// <summary>
    /// Returns m_ExpScale from the first ActionMaterialPowerUp in the template's auto ability, or 1
    /// when there is no auto ability or no such action.
    /// </summary>
    public float GetMaterialScale()
    {
        AttackLogic mExpPowerUp = m_Monster.GetAutoAbility(false);
        if (mExpPowerUp != null)
        {
            List<AttackLogic.ActionBase> actions = mExpPowerUp.GetAllActions();
            for (int i = 0; i < actions.Count; i++)
            {
                if (actions[i] is AttackLogic.ActionMaterialPowerUp)
                    return (actions[i] as AttackLogic.ActionMaterialPowerUp).m_ExpScale;
            }
        }
        return 1;
    }

    public void ApplyPassivesFromRunes(MonsterOnTheField mf)
    {
        // Depends on m_RunesCountPerType being current. A buff set applies its buff once when the
        // count reaches m_RunesCount, however many full sets are equipped, with the monster as
        // both source and target.
        for (int i = 1; i < m_RunesCountPerType.Length; i++)
        {
            RuneSetBuff rune = Rune.m_RuneSets[i] as RuneSetBuff;
            if (rune != null && rune.m_RunesCount <= m_RunesCountPerType[i])
            {
                BuffBase buff = BuffBase.GetBuffFromRunes(rune.m_BuffType);
                buff.ApplyToMonster(mf, mf, mf.GetBattleManager());
            }
        }
    }

    public MyMonster()
    {
        // Runs when the pool creates an instance: level 1, grade 1, Common quality, nine zeroed
        // base and bonus slots indexed by Characteristic, and six empty rune slots.
        m_Level = 1;
        m_Grade = 1;
        m_MonsterQuality = GeneralQuality.Common;

        m_BaseStats = new ProtectedInt[9];
        for (int i = 0; i < 9; i++)
        {
            m_BaseStats[i] = new ProtectedInt(0);
        }

        m_BonusStats = new ProtectedInt[9];
        for (int i = 0; i < 9; i++)
        {
            m_BonusStats[i] = new ProtectedInt(0);
        }

        m_ActiveRunes = new Rune[RUNE_SLOTS];
    }

    MyMonster(Monster monster, int instanceId, PlayerInfo info)
    {
        Init(monster, instanceId, info);
    }

    public void ChangeMonsterGrade(int newGrade)
    {
        // The delta is taken before assigning, so listeners get the signed change (grade 2 to 4
        // reports +2); an equal grade skips the recompute and the event.
        int deltaGrade = newGrade - m_Grade;
        if (deltaGrade != 0)
        {
            m_Grade = newGrade;
            UpdateAllStats();
            if (m_MyPlayer != null && m_MyPlayer.GetEventManager() != null)
                m_MyPlayer.GetEventManager().MyMonsterGradeChanged(this, deltaGrade);
        }
    }

    public void SetLevel(int level)
    {
        // Unlike ChangeMonsterLevel, this neither recomputes stats nor raises an event.
        m_Level = level;
    }

    public void ChangeMonsterLevel(int newLevel)
    {
        int deltaLevel = newLevel - m_Level;
        if (deltaLevel != 0)
        {
            m_Level = newLevel;
            UpdateAllStats();

            if (m_MyPlayer != null && m_MyPlayer.GetEventManager() != null)
                m_MyPlayer.GetEventManager().MyMonsterLevelChanged(this, deltaLevel);
        }
    }

    public int GetExperience()
    {
        return m_Experience;
    }

    public void AddExperience(int deltaExp, bool sendEvent = true)
    {
        // Does nothing at max level or for a zero delta. Example with a threshold of 100 at every
        // level: 90 plus 250 gives 340, and the loop takes off 100 three times, leaving 40 after
        // three level-ups, each with its own recompute and level event. Reaching max level zeroes
        // experience and stops. A negative delta lowers experience without lowering the level.
        if (deltaExp != 0 && m_Level != GetMaxLevel())
        {
            m_Experience += deltaExp;
            // Records the level before this gain, so a caller can compare it with the new level.
            m_PreviousLevel = m_Level;
            while (m_Experience >= GetMaxExperience())
            {
                m_Experience -= GetMaxExperience();
                
                ChangeMonsterLevel(m_Level + 1);

                if (m_Level == GetMaxLevel())
                {
                    m_Experience = 0;
                    break;
                }
            }

            // The event reports the requested delta, not the amount kept after reaching max level.
            if (sendEvent && m_MyPlayer != null && m_MyPlayer.GetEventManager() != null)
                m_MyPlayer.GetEventManager().MyMonsterExpChanged(this, deltaExp);
        }
    }

    public int GetMonsterBasePower()
    {
        // The HP scale divides hitpoints down before summing with defense and attack; rune bonuses
        // are not included.
        int hitpoints = GetBaseCharacteristics(MonstersManager.Characteristic.Hitpoints) / MonstersManager.GetHPKoeff();
        return hitpoints + GetBaseCharacteristics(MonstersManager.Characteristic.Defense) + GetBaseCharacteristics(MonstersManager.Characteristic.Attack);
    }

    public bool IsReadyForEvolution()
    {
        // Grade 6 is treated as final; below it, the monster is ready once its level reaches the
        // cap for its grade.
        return m_Grade != 6 && m_Level >= GetMaxLevel();
    }

    public void Evolve()
    {
        // Grade is raised first so that the level reset and the stats that follow use the new
        // grade. Unlike the Change methods, this and AwakeMonsterConfirmed dereference m_MyPlayer
        // without a null check, so an owner must be set.
        ChangeMonsterGrade(m_Grade + 1);
        ChangeMonsterLevel(1);
        m_MyPlayer.GetEventManager().MonsterEvolved(this);
    }

    public int GetMaxExperience()
    {
        // The threshold depends on both grade and level, so it is read again after each level-up.
        return MonstersManager.GetExpForTheNextLevel(m_Grade, m_Level);
    }

    public void ChangeQuality(GeneralQuality quality)
    {
        if (m_MonsterQuality != quality)
        {
            m_MonsterQuality = quality;
            UpdateAllStats();
            if (m_MyPlayer != null && m_MyPlayer.GetEventManager() != null)
                m_MyPlayer.GetEventManager().MyMonsterQualityChanged(this);
        }
    }

    public bool IsAwakened()
    {
        // Any quality other than Common counts as awakened, and this picks the awakened ability
        // sets in GetAbilities, GetPassives and GetSuperAttack.
        return m_MonsterQuality != GeneralQuality.Common;
    }

    public void AwakeMonsterConfirmed()
    {
        ChangeQuality(GeneralQuality.Epic);
        m_MyPlayer.GetEventManager().MonsterAwakened(this);
    }

    public AttackLogic[] GetAbilities()
    {
        return m_Monster.GetAbilities(IsAwakened());
    }

    public List<AttackLogic> GetPassives()
    {
        return m_Monster.GetPassiveAbilities(IsAwakened());
    }

    public PlayerInfo GetPlayerInfo()
    {
        return m_MyPlayer;
    }

    public void SetData(SaveData.MonsterSaveData data)
    {
        // Values go straight through the masked setters with no stat recompute; InitWithData
        // recomputes afterwards.
        m_Level = data.Level;
        m_Grade = data.Grade;
        m_MonsterQuality = data.MonsterQuality;
        m_Experience = data.Experience;
        // Shares the save data's array reference; a null array is replaced by six empty slots.
        m_ActiveRunes = data.ActiveRunes;

        if (m_ActiveRunes == null)
        {
            m_ActiveRunes = new Rune[RUNE_SLOTS];
        }
    }

    /// <summary>
    /// Binds template, id and owner only; it succeeds when the template is non-null and leaves
    /// stats and runes alone.
    /// </summary>
    bool Init(Monster monster, int instanceId, PlayerInfo info)
    {
        m_InstanceId = instanceId;
        m_MyPlayer = info;

        m_Monster = monster;

        return m_Monster != null;
    }

    public static MyMonster CreateMonster(Monster monster, int grade, int level, GeneralQuality quality = GeneralQuality.Common, int instanceId = 0, PlayerInfo info = null)
    {
        MyMonster newMonster = PrefabManager.GetReusableClass<MyMonster>();

        // On failure the instance is returned to the pool, so the caller gets null and no
        // half-built object.
        if (newMonster.InitWithData(monster, grade, level, quality, instanceId, info) == false)
        {
            newMonster.ReturnClass();
            return null;
        }
        return newMonster;
    }

    public static MyMonster CreateMonster(string name, int grade, int level, GeneralQuality quality, int instanceId = 0, PlayerInfo info = null)
    {
        MyMonster newMonster = PrefabManager.GetReusableClass<MyMonster>();

        if (newMonster.InitWithData(name, grade, level, quality, instanceId, info) == false)
        {
            newMonster.ReturnClass();
            return null;
        }
        return newMonster;
    }

    public static MyMonster SummonMonster(Monster monster, int instanceId, GeneralQuality quality, PlayerInfo info)
    {
        MyMonster reusableMonster = PrefabManager.GetReusableClass<MyMonster>();

        if (reusableMonster.Init(monster, instanceId, info))
        {
            reusableMonster.m_Grade = monster.m_Params.Params.m_NaturalGrade;
            // Starts at the template's natural grade, at level 1 or at that grade's level cap when
            // the template is flagged as born at max level.
            reusableMonster.m_Level = monster.m_Params.Params.IsBorthAtMaxLevel() ? 
                                                            MonstersManager.GetMaxLevelForGrade(reusableMonster.m_Grade) : 1;
            reusableMonster.m_MonsterQuality = quality;
            reusableMonster.UpdateAllStats();
            return reusableMonster;
        }
        reusableMonster.ReturnClass();
        Debug.LogError("Monster Wasn't Summoned " + monster.m_Params.Params.Name);
        return null;
    }

    public static MyMonster CreateMonster(SaveData.MonsterSaveData data, PlayerInfo info)
    {
        MyMonster newMonster = PrefabManager.GetReusableClass<MyMonster>();

        // The result is not checked: an unknown saved name logs an error, and the instance is
        // still returned with no template.
        newMonster.InitWithData(data, info);
        return newMonster;
    }

    public void InitWithData(SaveData.MonsterSaveData data, PlayerInfo info)
    {
        Monster monster = MonstersManager.GetMonsterByName(data.m_Name);

        if (!Init(monster, data.InstanceId, info))
        {
            Debug.LogError("Monster Wasn't found " + data.m_Name);
            return;
        }

        SetData(data);
        // Recomputes with notify false, so loading raises no stats-changed event.
        UpdateAllStats(false);
    }

    public bool InitWithData(Monster monster, int grade, int level, GeneralQuality quality, int instanceId = 0, PlayerInfo info = null)
    {
        if (!Init(monster, instanceId, info))
        {
            Debug.LogError("Monster Wasn't found> ");
            return false;
        }

        m_Grade = grade;
        m_Level = level;
        m_MonsterQuality = quality;

        // A fresh rune array drops any runes left in the reused instance.
        m_ActiveRunes = new Rune[RUNE_SLOTS];

        UpdateAllStats();
        return true;
    }

    public bool InitWithData(string name, int grade, int level, GeneralQuality quality, int instanceId = 0, PlayerInfo info = null)
    {
        Monster monster = MonstersManager.GetMonsterByName(name);
        return InitWithData(monster, grade, level, quality, instanceId, info);
    }

    public void MonsterRuneWasUpgraded()
    {
        UpdateAllStats();
    }
    
    void UpdateAllStats(bool notify = true)
    {
        // Base values are filled first because rune bonuses are computed from them.
        if (m_BaseStats == null)
            return;

        for(int index = 0; index < m_BaseStats.Length; ++index)
        {
            m_BaseStats[index].Value = CalculateCharacteristics((MonstersManager.Characteristic)index);
        }
        UpdateBonusStats(notify);
    }

    private bool IsAbsoluteValue(MonstersManager.Characteristic characteristic)
    {
        // These four characteristics take a set's value as a flat amount; the others take it as a
        // percentage of the base value.
        switch (characteristic)
        {
            case MonstersManager.Characteristic.CriticalRating:
            case MonstersManager.Characteristic.CriticalDamage:
            case MonstersManager.Characteristic.EffectResistance:
            case MonstersManager.Characteristic.EffectAccuracy:
                return true;
        }
        return false;
    }

    void UpdateBonusStats(bool notify = true)
    {
        // Counts are rebuilt first because the set bonuses below read them.
        for (int i = 0; i < m_RunesCountPerType.Length; i++)
            m_RunesCountPerType[i] = 0;

        for (int i = 0; i < m_ActiveRunes.Length; i++)
        {
            var rune = m_ActiveRunes[i];
            if (rune != null)
            {
                m_RunesCountPerType[(int)rune.RuneType]++;
            }
        }

        for (int index = 0; index < m_BonusStats.Length; ++index)
        {
            int bonusValue = 0;
            int baseValue = m_BaseStats[index].Value;
            for (int i = 0; i < m_ActiveRunes.Length; i++)
            {
                var rune = m_ActiveRunes[i];
                if(rune == null)
                    continue;

                bonusValue += rune.GetBonusValue((MonstersManager.Characteristic)index, baseValue);
            }

            //RuneSets
            for (int i = 1; i < m_RunesCountPerType.Length; i++)
            {
                RuneSetCharacteristic set = Rune.m_RuneSets[i] as RuneSetCharacteristic;
                if (set != null && (int)set.m_Characteristic == index && set.m_RunesCount <= m_RunesCountPerType[i])
                {
                    // Integer division counts complete sets. Example: a 2-rune set worth 10 with 5
                    // such runes equipped gives 5 / 2 = 2 sets, so 20; if it is a percentage stat
                    // with base 300, 20 * 300 / 100 = 60.
                    int value = m_RunesCountPerType[i] / set.m_RunesCount * set.m_Value;
                    if (!IsAbsoluteValue(set.m_Characteristic))
                        value = value * baseValue / 100;
                    bonusValue += value;
                }
            }

            m_BonusStats[index].Value = bonusValue;
        }
        // The stats event is raised only when an owner is set and notify is true.
        if(m_MyPlayer != null && notify)
            m_MyPlayer.GetEventManager().MyMonsterStatsChanged(this);
    }

    public int CalculateCharacteristics(MonstersManager.Characteristic characteristics)
    {
        // With no template every characteristic is 0.
        return m_Monster == null 
                                ? 
                        0 
                                : 
                        m_Monster.GetCharacteristics(characteristics, m_Grade, m_Level, m_MonsterQuality);
    }
    
    public int GetFullCharacteristics(MonstersManager.Characteristic characteristics)
    {
        int id = (int)characteristics;
        // Reads the cached values as of the last UpdateAllStats, not a fresh calculation.
        return m_BaseStats[id].Value + m_BonusStats[id].Value;
    }

    public int GetBaseCharacteristics(MonstersManager.Characteristic characteristics)
    {
        return m_BaseStats[(int)characteristics].Value;
    }

    public int GetBonusCharacteristics(MonstersManager.Characteristic characteristics)
    {
        return m_BonusStats[(int)characteristics].Value;
    }

    public ElementType GetElementType()
    {
        return m_Monster.m_Params.Params.ElementType;
    }

    public Rune[] GetActiveRunes()
    {
        return m_ActiveRunes;
    }

    public MonstersManager.MobType GetMonsterType()
    {
        return m_Monster.m_Params.Params.MobType;
    }

    public string GetName()
    {
        return m_Monster.m_Params.Params.Name;
    }

    public string GetNameForLocalization()
    {
        return m_Monster.GetNameForLocalization();
    }

    public float GetMonsterSizeScale()
    {
        return m_Monster.m_Params.Params.m_Scale;
    }

    public bool IsMaxLevel()
    {
        return m_Level == GetMaxLevel();
    }

    public int GetMaxLevel()
    {
        return MonstersManager.GetMaxLevelForGrade(m_Grade);
    }

    public AttackLogic GetSuperAttack()
    {
        return m_Monster.GetSuperAbility(IsAwakened());
    }

    public Rune TakeOffRune(int slot)
    {
        // Converts the 1-based slot to an index (slot 1 reads index 0); there is no range or null
        // check here, CanTakeOffRune(int) checks for an empty slot.
        slot--;
        Rune rune = m_ActiveRunes[slot];
        m_ActiveRunes[slot] = null;

        UpdateAllStats();
        return rune;
    }

    public void PutOnRune(Rune rune, bool updateStats = true)
    {
        // Uses the rune's own 1-based Slot and replaces whatever is there; CanPutOnRune reports an
        // occupied slot. Passing false for updateStats leaves the cached stats stale until a later
        // recompute.
        m_ActiveRunes[rune.Slot - 1] = rune;

        if(updateStats)
            UpdateAllStats();
    }

    public IxvotraErrors CanPutOnRune(Rune rune)
    {
        Rune curRune = m_ActiveRunes[rune.Slot - 1];
        if(curRune != null)
            return IxvotraErrors.AlreadyHasRuneInThisSlot;
        return IxvotraErrors.NoError;
    }

    public IxvotraErrors CanTakeOffRune(int slot)
    {
        slot--;
        Rune rune = m_ActiveRunes[slot];
        if (rune == null)
            return IxvotraErrors.NoRuneInThisSlot;
        return IxvotraErrors.NoError;
    }

    public Rune GetRune(int slot)
    {
        slot--;
        return m_ActiveRunes[slot];
    }

    public int GetRuneSlot(Rune rune)
    {
        // Returns a 0-based index, unlike the 1-based slot parameters elsewhere, or -1 when the
        // rune is not equipped.
        for (int i = 0; i < m_ActiveRunes.Length; i++)
        {
            if (m_ActiveRunes[i] == rune)
                return i;
        }

        return -1;
    }

    public IxvotraErrors CanTakeOffRune(Rune rune)
    {
        int slot = GetRuneSlot(rune);

        if (slot == -1)
            return IxvotraErrors.ThisRuneIsNotActive;
        else
            return IxvotraErrors.NoError;
    }

    public bool IsBoss()
    {
        // Either the template's type or a boss scale above 1 marks a boss; activation resets the
        // scale to 0.
        return GetMonsterType() == MonstersManager.MobType.Boss || m_BossScale > 1f;
    }

    public override void ClassWasActivated()
    {
        base.ClassWasActivated();
        // Resets experience and boss scale on each activation; grade, level and quality are set by
        // the factories instead.
        m_Experience = 0;
        m_BossScale = 0;
    }

    public override void ClassWasDeactivated()
    {
        base.ClassWasDeactivated();
        // Drops the template and owner references and empties the slots, keeping the rune array
        // for the next use.
        m_Monster = null;
        m_MyPlayer = null;
        for(int i = 0; i < m_ActiveRunes.Length; i++)
        {
            m_ActiveRunes[i] = null;
        }
    }
}
