/*
 * Represents one monster during a battle: hit points, a bitmask of status effects, active buffs,
 * an attack timer and an energy bar that unlocks a super attack. The battle loop calls
 * UpdateMonster each tick, which ticks buffs, advances the attack timer and starts an auto attack
 * once it is full. Attacks run asynchronously through the monster's logic and finish in
 * AttackWasMade, which grants energy and steps buffs. A super attack takes two calls:
 * PerformSuperAttack marks the request and CheckForSuperAttackPerformance casts it. The class also
 * owns a pooled HP bar, which shows HP, energy, gesture, buff icons and floating text.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;
using static MonstersManager;
using Game.Main;
using UnityEngine.Events;
using FENNOVO;

public class MonsterOnTheField : ActiveMonster
{
    /// <summary>
    /// Each value is a bit position in m_State, so the masks below are built from these positions;
    /// Count sizes the per-state counter array.
    /// </summary>
    public enum States
    {
        Dead = 0,
        Stun,
        Sleep,
        Silence,
        ImmuneToDmg,
        ImmuneToDebuffs,
        ImmuneToBuffs,
        Unkillable,

        Count,
    };

    /// <summary>
    /// Indexes into m_AdditionalStats. ResetAddStats sets Speed and Energy to 1 because they act as
    /// multipliers, and the rest to 0 because they are added on.
    /// </summary>
    public enum AdditionalStats
    {
        Speed = 0,
        Energy,
        GlancingHit,
        CrushingHit,
        CritResist,

        Count,
    };

    /// <summary>
    /// Energy units per point of spell cooldown. A super with cooldown 3 needs 300 energy, and each
    /// normal attack adds 100 by default.
    /// </summary>
    private const int EnergyScaler = 100;   
    /// <summary>
    /// Pooled HP bar instance, created in MakeHPBar and returned to the pool in
    /// ClassWasDeactivated; null when none is attached.
    /// </summary>
    private PrefabManagerUI.PrefabInfoUIWithComponent<HPBar>  m_HPBar;

    protected int               m_Hitpoints;
    /// <summary>
    /// Energy collected toward the super attack, compared against GetSpellCooldown().
    /// </summary>
    int                         m_CurrentEnergyBar;

    /// <summary>
    /// Gesture assigned when the super is ready. None means not ready; Locked marks a ready enemy
    /// monster that holds no real gesture.
    /// </summary>
    GameGestures.GestureType    m_SuperAttack = GameGestures.GestureType.None;

    public int                  m_BattleLine;
    /// <summary>
    /// Buff modifiers per Characteristic, combined with base stats in GetFullCharacteristics.
    /// </summary>
    float[]                     m_BuffStats;

    /// <summary>
    /// Attack progress. Attack bar display and manual changes work on a 0..100 scale.
    /// </summary>
    float                       m_CurrentAttackTimer = 0;
    public int                  m_LastRestoreIndex;


    const int                   State_Default       = 0;
    const int                   State_Dead          = 1 << 0;
    /// <summary>
    /// Dead, Stun, Sleep and Silence bits: any of these prevents normal and super attacks.
    /// </summary>
    const int                   CantPerformAttack   = 1 << 3 | 1 << 2 | 1 << 1 | 1 << 0;
    /// <summary>
    /// Dead, Stun and Sleep bits: energy does not build under these, but Silence alone still allows
    /// it.
    /// </summary>
    const int                   CantRestoreEnergy   = 1 << 2 | 1 << 1 | 1 << 0;
    /// <summary>
    /// Sleep bit only.
    /// </summary>
    const int                   NoSenseToAttackHim  = 1 << 2;
    const int                   CantBeDamaged       = 1 << 4     ;  
    const int                   CantApplyBuffs      = 1 << 6;
    const int                   CantApplyDebuffs    = 1 << 5;
    const int                   CantBeKilled        = 1 << 7;

    /// <summary>
    /// Bitmask of active States, tested against the masks above.
    /// </summary>
    int                         m_State = State_Default;
    /// <summary>
    /// Number of active sources per state, so a state bit stays set until its last source is
    /// removed.
    /// </summary>
    byte[]                      m_StatesCounter = new byte[(int) States.Count];
    /// <summary>
    /// Provoke buffs in the order they were added; the last one wins in GetProvocation.
    /// </summary>
    List<BuffProvoke>           m_ProvokeBuff = new List<BuffProvoke>();

    public int                  m_TeamNumber;
    BattleManager               m_BattleManager;
    /// <summary>
    /// One-shot callback passed to PerformAttack, invoked and cleared in AttackWasMade.
    /// </summary>
    UnityAction                 m_AttackCallback = null;
    bool                        m_CounterAttacking = false;

    bool                        m_PerformingSuperAttack = false;
    bool                        m_WantToPerformSuperAttack = false;
    bool                        m_PerformingAttack = false;

    /// <summary>
    /// Per-monster stat modifiers indexed by AdditionalStats, changed by buffs and reset in
    /// ResetAddStats.
    /// </summary>
    float[]                     m_AdditionalStats = new float[(int) AdditionalStats.Count];

    public List<BuffBase>       m_AllBuffs = new List<BuffBase>();


    /// <summary>
    /// Level and experience captured by PreBattlePreparations before the fight.
    /// </summary>
    public int                  m_PreBattleLevel;
    public int                  m_PreBattleExperience;

    public float                m_RunningSpeed;


    public MonsterOnTheField()
    {
        m_BuffStats = new float[(int) Characteristic.Count];
    }

    public bool                 DoesMakeSenseToAttackHim()                  { return (m_State & NoSenseToAttackHim) == 0; }

    /// <summary>
    /// True while Dead, Stunned or Asleep.
    /// </summary>
    public bool                 IsRemovedFromBattle()                       { return (m_State & (1 << (int) States.Dead | 1 << (int) States.Stun | 1 << (int) States.Sleep)) != 0; }

    /// <summary>
    /// Counts the source before setting the bit, so two stuns need two RemoveState calls before the
    /// stun ends.
    /// </summary>
    public void                 AddState(States st)
    {
        m_StatesCounter[(int) st]++;
        m_State |= 1 << (int) st;
    }

    /// <summary>
    /// Clears the bit only once the counter reaches zero.
    /// </summary>
    public void                 RemoveState(States st)
    {
        m_StatesCounter[(int) st]--;
        if (m_StatesCounter[(int) st] <= 0)
        {
            m_State &= ~( 1 << (int) st);
        }
    }

    protected virtual HPBar     GetHPBar()                                  { return m_HPBar == null ? null : m_HPBar.m_Component; }

    public void                 AddState_Provoke(BuffProvoke buff)          { m_ProvokeBuff.Add(buff);  }
    public void                 RemoveState_Provoke(BuffProvoke buff)       { m_ProvokeBuff.Remove(buff); }

    public bool                 CanPerformAttack()                          { return (m_State & CantPerformAttack) == 0; }

    /// <summary>
    /// Reads the HP bar directly, so an HP bar must be attached.
    /// </summary>
    public GameObject           GetGestureObject()                          { return m_HPBar.m_Component.m_GestureObject; }

    /// <summary>
    /// Monsters without a super attack never gain energy. Otherwise Dead, Stun or Sleep blocks it.
    /// </summary>
    private bool                CanRestoreEnergy()
    {
        if (!m_MyMonster.m_Monster.HasSuperAttack())
            return false;
        
        return (m_State & CantRestoreEnergy) == 0;
    }

    private bool                CanPerformSuperAttack()                     { return CanPerformAttack(); }

    private bool                IsUnkillable()                              { return (m_State & CantBeKilled) != 0; }

    /// <summary>
    /// Returns the most recently added provoke buff, or null when none is active.
    /// </summary>
    public BuffProvoke          GetProvocation()
    {
        if (m_ProvokeBuff.Count == 0)
            return null;

        return m_ProvokeBuff[m_ProvokeBuff.Count - 1];
    }

    public bool                 CanMakeActions()                            { return !IsDead(); }
    public bool                 CanBeAttacked()                             { return !IsDead(); }
    public bool                 CanBeDamaged()                              { return !IsDead() && ((m_State & CantBeDamaged) == 0); }

    public bool                 IsDead()                                    { return (m_State & State_Dead) != 0; }

    private bool                CanApplyBuffs()                             { return (m_State & CantApplyBuffs) == 0; }
    private bool                CanApplyDebuffs()                           { return (m_State & CantApplyDebuffs) == 0; }

    /// <summary>
    /// An enemy source applies debuffs and is checked against debuff immunity; a friendly source is
    /// checked against buff immunity.
    /// </summary>
    public bool                 CanApplyBuffs(MonsterOnTheField mf)         { return BattleManager.AreEnemies(this, mf) ? CanApplyDebuffs() : CanApplyBuffs(); }

    /// <summary>
    /// Runs each passive's logic instantly on this monster, then applies passives from runes.
    /// </summary>
    public void                 ApplyPassives()
    {
        List<AttackLogic> passives = m_MyMonster.GetPassives();
        if (passives != null)
        {
            for (int i = 0; i < passives.Count; i++)
            {
                passives[i].PlayLogicInstantly(this, m_BattleManager, null);
            }
        }

        m_MyMonster.ApplyPassivesFromRunes(this);
    }

    private bool                HasDeathAnimation()                         { return m_MyMonster.IsBoss() && m_Animation.HasDeathAnimation; }

    public virtual bool         IsBossType()                                { return false; }

    /// <summary>
    /// Buffs are cleared and the Dead bit set before visuals change and the kill event fires, so
    /// listeners see a fully dead monster. Bosses with a death animation stay visible in a dead
    /// pose; other monsters are hidden and a death effect is spawned under their parent.
    /// </summary>
    public void                 KillMonster()
    {
        ClearAllBuffs();
        m_State |= State_Dead;
        ReleaseGesture();

        //hide - show
        if (HasVisualAssets())
        {
            ShowHPBar(false);

            if (HasDeathAnimation())
            {
                m_Animation.ChangeDeadState(true);
            }
            else
            {
                m_PrefabInfo.m_GameObject.SetActive(false);
                PrefabManager.GetDeathEffect(m_PrefabInfo.m_Transform.parent, this);
            }
        }

        m_BattleManager.GetEventManager().MonsterWasKilled(this);
    }

    public virtual void ShowHPBar(bool show)
    {
        if (m_HPBar != null)
            m_HPBar.m_GameObject.SetActive(show);
    }

    /// <summary>
    /// ResetParams runs ResetVisualStuff while the monster is still flagged dead, so a boss's death
    /// pose is cleared before ResetLogicStuff wipes the state bits. With a parent, revived HP comes
    /// from the damage calculator; without one, it is full HP.
    /// </summary>
    public void ReviveMonster(MonsterOnTheField parent, DamageCalculator dmgCalc, bool animated)
    {
        ResetParams();

        if (parent != null)
            m_Hitpoints = dmgCalc.GetDamage(parent, this);
        else
            m_Hitpoints = GetMaxHitpoints();

        UpdateHPBar();

        if (HasVisualAssets())
        {
            m_PrefabInfo.m_GameObject.SetActive(true);
            CheckAndApplyRunning();
            if (animated)
                PrefabManager.GetResurrectionEffect(m_PrefabInfo.m_Transform.parent, this);
        }
    }

    public Vector3 GetLocalPointForCast()                                   { return GetInitialPosition() + m_Animation.m_Transform.up * GetMobCastHeight(); }

    public Vector3 GetPointForHead()
    {
        if (HasVisualAssets())
            return GetInitialPosition() + m_Animation.m_Transform.up * GetMobHeight();

        return GetInitialPosition();
    }

    public Vector3 GetLocalPosition()                                       { return m_Animation.GetLocalPosition(); }
    public void SetPositionForAnimation(Vector3 v, Quaternion q)            { m_Animation.SetPositionForAnimation(v, q); }

    /// <summary>
    /// The HP bar is detached first so the base reload, which may replace the model, does not take
    /// the bar with it. It is then reattached to the new transform with identity rotation and unit
    /// scale.
    /// </summary>
    public override void ModelWasLoaded(PrefabManager.PrefabInfoWithComponentAdd<HeroAnimation> prefabInfo)
    {
        if (m_PrefabInfo != null && m_HPBar != null)
            m_HPBar.m_Transform.SetParent(null);
        
        base.ModelWasLoaded(prefabInfo);
        if (m_HPBar != null)
        {
            m_HPBar.m_Transform.SetParent(m_PrefabInfo.m_Transform);
            m_HPBar.m_Transform.localRotation = Quaternion.identity;
            m_HPBar.m_Transform.localScale = PrefabManager.Vector3One;

            UpdateBarHeight(true);
        }

        if (m_PrefabInfo != null)
        {
            m_PrefabInfo.m_Transform.localScale = PrefabManager.Vector3One * m_MyMonster.GetMonsterSizeScale();
            // Team 0 models are turned 180 degrees around Y to face the other side.
            if (m_TeamNumber == 0)
                m_PrefabInfo.m_Transform.localEulerAngles = new Vector3(0, 180, 0);
        }

        // A dead monster stays hidden after a reload; a living one gets its bars, HP, bar height
        // and idle run state refreshed.
        if (!IsDead())
        {
            ResetVisualStuff();
            UpdateHPBar();
            UpdateBarHeight();
            CheckAndApplyRunning();
        }
        else
            m_PrefabInfo.m_GameObject.SetActive(false);
    }

    /// <summary>
    /// Always zeroes the attack timer; energy is kept only when resetTimers is false.
    /// </summary>
    void                        SetDefaultTimers(bool resetTimers = true)   { m_CurrentAttackTimer = 0; if (resetTimers) m_CurrentEnergyBar = 0; }

    private void                ResetVisualStuff()
    {
        if (IsDead())
        {
            if (HasVisualAssets() && HasDeathAnimation())
                m_Animation.ChangeDeadState(false);
        }

        ShowHPBar(true);
        UpdateBars();
    }

    /// <summary>
    /// Also sets the state mask back to default, which clears Dead and every status bit at once.
    /// </summary>
    private void                ResetLogicStuff()
    {
        SetDefaultTimers();
        m_State = State_Default;
        ReleaseGesture();
        ClearAllBuffs();
        ResetAddStats();
    }

    private void                ResetParams()
    {
        ResetVisualStuff();
        ResetLogicStuff();
    }

    /// <summary>
    /// Returns the HP bar to the pool and unsubscribes from level and quality events before the
    /// base deactivation. The battle manager must still be set here.
    /// </summary>
    public override void        ClassWasDeactivated()
    {
        if (m_HPBar != null)
        {
            m_HPBar.ReturnPrefab(this);
            m_HPBar = null;
        }

        m_BattleManager.GetEventManager().RemoveMyMonsterLevelChangedListener(MyMonsterLevelChanged);
        m_BattleManager.GetEventManager().RemoveMyMonsterQualityChangedListener(MyMonsterQualityChanged);
        m_BattleManager = null;

        base.ClassWasDeactivated();
    }

    protected virtual void      MakeHPBar()
    {
        m_HPBar = PrefabManagerUI.GetInstantiatedPrefab(PrefabManagerUI.GUIPrefabs.HPBarPrefab, PrefabManagerUI.GetPrefabInfoUIWithComponent<HPBar>, null, this) as PrefabManagerUI.PrefabInfoUIWithComponent<HPBar>;
    }

    public override void        ClassWasActivated()
    {
        base.ClassWasActivated();
        MakeHPBar();
    }

    public BattleManager        GetBattleManager()                          { return m_BattleManager; }
    public GameManager          GetGameManager()                            { return m_BattleManager.m_GameManager; }

    /// <summary>
    /// Subscribes to level and quality changes so the HP bar badge follows the monster;
    /// ClassWasDeactivated removes these listeners. The HP fill color depends on whether the
    /// monster belongs to the player.
    /// </summary>
    public void                 Init(MyMonster monster, int team, Transform parent, BattleManager bm, bool running)
    {
        m_BattleManager = bm;
        Init(monster, parent);
        m_TeamNumber = team;
        bm.GetEventManager().AddMyMonsterLevelChangedListener(MyMonsterLevelChanged);
        bm.GetEventManager().AddMyMonsterQualityChangedListener(MyMonsterQualityChanged);
        if (m_HPBar != null)
        {
            ApplyMonsterToBadge(monster);
            m_HPBar.m_Component.m_ImageHP.color = BattleManager.IsMonsterMine(this) ? PrefabManager.m_FriendColor : PrefabManager.m_EnemyColor;
        }
    }

    private void                ApplyMonsterToBadge(MyMonster monster)
    {
        if (m_HPBar != null)
        {
            m_HPBar.m_Component.SetElementType(monster.GetElementType());
            m_HPBar.m_Component.SetLevel(monster.m_Level);
            m_HPBar.m_Component.SetQuality(monster.m_MonsterQuality);
        }
    }

    /// <summary>
    /// The event fires for any monster, so only changes to this monster's own MyMonster update the
    /// badge.
    /// </summary>
    private void                MyMonsterLevelChanged(MyMonster monster, int deltaLevel)
    {
        if (monster == m_MyMonster)
            m_HPBar.m_Component.SetLevel(monster.m_Level);
    }

    private void                MyMonsterQualityChanged(MyMonster monster)
    {
        if (monster == m_MyMonster)
            m_HPBar.m_Component.SetQuality(monster.m_MonsterQuality);
    }

    /// <summary>
    /// On a first assignment, HP is set to full. On a swap, the HP ratio is kept: 500 of 1000 HP,
    /// followed by a change to a 1200 max, gives 600. A previous max of 0 gives 0 HP.
    /// </summary>
    public override void        ChangeMonster(MyMonster monster)
    {
        if (m_MyMonster == null)
        {
            base.ChangeMonster(monster);
            m_Hitpoints = GetMaxHitpoints();
        }
        else
        {
            int maxHPWas = GetMaxHitpoints();
            base.ChangeMonster(monster);
            int maxHPNow = GetMaxHitpoints();

            m_Hitpoints = (maxHPWas == 0) ? maxHPWas : HelpMethods.Round((float) m_Hitpoints / (float) maxHPWas * maxHPNow); 
        }

        // A non-null monster also gets its badge refreshed and its timers, state, gesture, buffs
        // and added stats reset.
        if (monster != null)
        {
            ApplyMonsterToBadge(monster);
            ResetLogicStuff();
        }
    }

    public bool                 IsSuperPowerReady()                         { return m_SuperAttack != GameGestures.GestureType.None; }

    public int                  GetHitpoints()                              { return m_Hitpoints; }
    public float                GetHitpointsRatio()                         { return (float) m_Hitpoints / (float) GetMaxHitpoints(); }
    public float                GetAttackTimer()                            { return m_CurrentAttackTimer; }
    /// <summary>
    /// Remaining attack progress divided by attack speed: timer 40 and speed 120 give 60/120 = 0.5.
    /// </summary>
    public float                GetTimeToAttack()                           { return (100 - m_CurrentAttackTimer) / GetAttackSpeed(); }

    private void                ResetAddStats()
    {
        m_AdditionalStats[(int) AdditionalStats.Speed] = 1.0f;
        m_AdditionalStats[(int) AdditionalStats.Energy] = 1.0f;
        m_AdditionalStats[(int) AdditionalStats.GlancingHit] = 0.0f;
        m_AdditionalStats[(int) AdditionalStats.CrushingHit] = 0.0f;
        m_AdditionalStats[(int) AdditionalStats.CritResist] = 0.0f;
    }

    /// <summary>
    /// Crit resist is kept as a fraction and returned as a rounded percentage.
    /// </summary>
    public int                  GetCritResist()                             { return HelpMethods.RoundPercentage(GetAdditionalStat(AdditionalStats.CritResist)); }

    public void                 ChangeAdditionalStatFromBuff(AdditionalStats stat, float value)
    {
        m_AdditionalStats[(int) stat] += value;
    }

    public float                GetAdditionalStat(AdditionalStats stat)     { return m_AdditionalStats[(int) stat]; }

    /// <summary>
    /// Without visual assets, a fixed height of 3 is used.
    /// </summary>
    public float                GetMobHeight()                              { return HasVisualAssets() ? m_Animation.GetHPBarHeight() : 3.0f; }
    public float                GetMobCastHeight()                          { return 1.5f; }

    private void                UpdateBarHeight(bool force = false)
    {
        if (m_HPBar != null)
            m_HPBar.m_Component.SetMobHeight(GetMobHeight(), force);
    }


    public bool                 CanPlayAnimations()                         { return !IsDead() && HasVisualAssets(); }

    /// <summary>
    /// The speed multiplier is clamped to 0.1..10, so buffs cannot stop the timer or speed it up
    /// more than tenfold. Example: speed 120 and multiplier 1.5 give 180 per time unit.
    /// </summary>
    public float                GetAttackTimerSpeed()                       { return GetAttackSpeed() * Mathf.Clamp(GetAdditionalStat(AdditionalStats.Speed), 0.1f, 10.0f); }
    public float                GetEnergyTimerSpeed()                       { return GetEnergySpeed() * GetAdditionalStat(AdditionalStats.Energy); }

    /// <summary>
    /// Buffs are walked backwards so expired ones can be pooled and removed in place. Returns true
    /// only when an auto attack was started this tick.
    /// </summary>
    public bool                 UpdateMonster(float time, bool autoAttack)
    {
        for (int i = m_AllBuffs.Count - 1; i >= 0; i--)
        {
            if (m_AllBuffs[i].UpdateBuff(time))
            {
                m_AllBuffs[i].ReturnClass();
                m_AllBuffs.RemoveAt(i);
            }
        }

        // The attack timer does not advance while a super attack is running.
        if (m_PerformingSuperAttack)
        {
            Debug.LogError("Oops");
            return false;
        }

        m_CurrentAttackTimer += time * GetAttackTimerSpeed();
        CalculateAttackBar();

        if (!autoAttack)
            return false;

        // The attack fires once the timer reaches 100 times the global speed scale and no auto
        // attack is already in progress.
        if (m_CurrentAttackTimer >= 100 * BasicParams.m_GameConstants.m_SpeedScale && !m_PerformingAttack)
        {
            PerformAttack(m_BattleManager);
            return true;
        }

        return false;
    }

    /// <summary>
    /// An EnergyChange of 0 drains the energy bar completely; other values are a percentage of the
    /// spell cooldown, as in ChangeEnergyBar.
    /// </summary>
    public void                 ChangeAttackAndEnergyBar(int AttackChange, int EnergyChange)
    {
        if (EnergyChange == 0)
        {
            AddEnergyInt(-m_CurrentEnergyBar);
        }
        else
        {
            AddEnergyInt(HelpMethods.Round(GetSpellCooldown() * (float) EnergyChange / 100f));
        }

        ChangeAttackBar(AttackChange);
    }

    public void                 ChangeEnergyBar(int EnergyChange)
    {   
        // EnergyChange is a percentage of the cooldown: cooldown 3 gives 300, so +25 adds
        // round(300*25/100) = 75. Zero or negative changes show the decrease text.
        AddEnergyInt(HelpMethods.Round(GetSpellCooldown() * (float) EnergyChange / 100f));

        ShowText(EnergyChange > 0 ? ActionFlags.IncreaseAttackBar : ActionFlags.DecreaseAttackBar);
    }

    /// <summary>
    /// An AttackChange of 0 resets the bar to empty. Other values are added and clamped to 0..100:
    /// timer 90 plus 30 gives 100.
    /// </summary>
    public void                 ChangeAttackBar(int AttackChange)
    {
        if (AttackChange == 0)
        {
            m_CurrentAttackTimer = 0;    
        }
        else
        {
            m_CurrentAttackTimer = Mathf.Clamp(m_CurrentAttackTimer + AttackChange, 0, 100);
        }
        CalculateAttackBar();

        ShowText(AttackChange > 0 ? ActionFlags.IncreaseAttackBar : ActionFlags.DecreaseAttackBar);
    }

    /// <summary>
    /// Clears the gesture and buffs and zeroes the attack timer; energy survives when resetTimers
    /// is false.
    /// </summary>
    public void                 PrepareForReset(bool resetTimers = true)
    {
        ReleaseGesture();
        ClearAllBuffs();
        SetDefaultTimers(resetTimers);
        UpdateBars();
    }

    /// <summary>
    /// Stores the gesture and mirrors it on the HP bar when one exists.
    /// </summary>
    private void                SetGestureForSuperAttack(GameGestures.GestureType type)
    {
        m_SuperAttack = type;
        if (m_HPBar != null)
            m_HPBar.m_Component.SetGesture(type);
    }

    private void                UpdateBars()
    {
        CalculateAttackBar();
        CalculateEnergyBar();
    }

    /// <summary>
    /// Maps the 0..100 timer to a 0..1 bar value.
    /// </summary>
    private void                CalculateAttackBar()                        { SetAttackValueForAttack(m_CurrentAttackTimer / 100); }

    public void                 ChargeAttackBarFully()
    {
        m_CurrentAttackTimer = 100;
        CalculateAttackBar();
    }

    /// <summary>
    /// Energy as a fraction of the cooldown: 150 of 300 gives 0.5.
    /// </summary>
    private void                CalculateEnergyBar()                        { SetEnergyValueForSuperAttack(m_CurrentEnergyBar / (float) GetSpellCooldown()); }

    /// <summary>
    /// Empty here; derived classes can override it to display attack progress.
    /// </summary>
    protected virtual void      SetAttackValueForAttack(float value)        { }
    protected void              SetEnergyValueForSuperAttack(float value)   { var m_HBBar = GetHPBar(); if (m_HBBar != null) m_HBBar.SetEnergyValue(value); }

    /// <summary>
    /// Does nothing while a super is ready, so energy cannot build past a ready super. When the
    /// cooldown is reached, a player monster requests a gesture from the battle manager and raises
    /// the ready event, while an enemy is marked Locked. Below the threshold, a negative total is
    /// clamped to 0.
    /// </summary>
    private void                AddEnergyInt(int value)
    {
        if (IsSuperPowerReady())
            return;

        m_CurrentEnergyBar += value;

        if (m_CurrentEnergyBar >= GetSpellCooldown())
        {
            if (BattleManager.IsMonsterMine(this))
            {
                SetGestureForSuperAttack(BattleManager.RequestGesture(this));
                m_BattleManager.m_GameManager.GetEventManager().MonsterSuperAttackIsReady(this);}
            else
                m_SuperAttack = GameGestures.GestureType.Locked;

            SetEnergyValueForSuperAttack(1f);
        }
        else
        {
            if (m_CurrentEnergyBar < 0)
                m_CurrentEnergyBar = 0;
            CalculateEnergyBar();
        }
    }

    /// <summary>
    /// The default k of 1 adds 100, one cooldown unit, so a super with cooldown 3 is ready after
    /// three attacks. Nothing is added without a super attack or while Dead, Stunned or Asleep.
    /// </summary>
    public void                 AddEnergyBar(float k = 1.0f)
    {
        if (IsSuperPowerReady() || !CanRestoreEnergy())
            return;

        AddEnergyInt(HelpMethods.Round(100 * k));
    }

    /// <summary>
    /// Energy is granted only when an auto attack was actually in progress, not when PerformAttack
    /// skipped the attack. Buffs are stepped only while the class is activated, but the callback
    /// and the performed-attack event run in both cases.
    /// </summary>
    private void                AttackWasMade()
    {
        if (IsActivated())
        {
            if (m_PerformingAttack)   {   AddEnergyBar();     m_PerformingAttack = false; }

            for (int i = 0; i < m_AllBuffs.Count; i++)
            {
                m_AllBuffs[i].AttackStepWasMade();
            }
        }

        if (m_AttackCallback != null)
        {
            m_AttackCallback();
            m_AttackCallback = null;
        }

        if (m_BattleManager != null)
            m_BattleManager.GetEventManager().MonsterPerformedAttack(this);
    }

    /// <summary>
    /// Completion for counter attacks: clears both flags but grants no energy, steps no buffs and
    /// raises no event.
    /// </summary>
    private void                CounterAttackWasMade()  {   m_PerformingAttack = false; m_CounterAttacking = false; }

    public bool                 WasCounterAttacking()               { return m_CounterAttacking; }

    /// <summary>
    /// Counter attacks do not reset the attack timer or notify buffs that an attack is starting.
    /// </summary>
    public void                 PerformCounterAttack(BattleManager bm)
    {
        m_PerformingAttack = true;
        m_CounterAttacking = true;
        m_MyMonster.m_Monster.PerformAutoAttack(this, bm, CounterAttackWasMade);
    }

    //Perform auto attack
    public void                 PerformAttack(BattleManager bm, UnityAction callback = null)
    {
        // The timer is reset and buffs are told a step is starting even when the monster cannot
        // attack. In that case AttackWasMade runs at once, so the turn is still spent and the
        // callback still fires.
        m_CurrentAttackTimer = 0;
        CalculateAttackBar();

        for (int i = 0; i < m_AllBuffs.Count; i++)
        {
            m_AllBuffs[i].AttackStepStarting();
        }
        
        m_AttackCallback = callback;
        if (CanPerformAttack())
        {
            m_PerformingAttack = true;
            m_MyMonster.m_Monster.PerformAutoAttack(this, bm, AttackWasMade);
        }
        else
            AttackWasMade();
    }

    public bool                 DoIPerformAnyAction()                       { return m_PerformingAttack || m_PerformingSuperAttack; }
    public bool                 DoIPerformAutoAttack()                      { return m_PerformingAttack; }

    /// <summary>
    /// Clears the auto attack flag and invokes the optional callback.
    /// </summary>
    public void                 AttackWasCancelled(UnityAction doneCallback) {   m_PerformingAttack = false; if (doneCallback != null) doneCallback(); }

    private void                SuperAttackWasPerformed()           { m_PerformingSuperAttack = false; }

    /// <summary>
    /// Second step of the super attack: it runs only after PerformSuperAttack has set the request
    /// flag. It marks the super as running, which pauses UpdateMonster, and then casts it.
    /// </summary>
    public void                 CheckForSuperAttackPerformance(BattleManager bm)
    {
        if (m_WantToPerformSuperAttack)
        {
            m_WantToPerformSuperAttack = false;
            m_PerformingSuperAttack = true;
            m_MyMonster.m_Monster.PerformSuperAttack(this, bm, SuperAttackWasPerformed);
            m_BattleManager.m_GameManager.GetEventManager().MonsterSuperAttackWasCasted(this);
        }
    }

    public void                 ResetEnergyBar()
    {
        m_CurrentEnergyBar = 0;
        CalculateEnergyBar();
    }


    /// <summary>
    /// First step of the super attack: it frees the gesture, empties energy, flags the request and
    /// notifies the game manager; CheckForSuperAttackPerformance performs the cast. It fails under
    /// Dead, Stun, Sleep or Silence.
    /// </summary>
    public bool                 PerformSuperAttack(BattleManager bm)
    {
        if (CanPerformSuperAttack())
        {
            ReleaseGesture();
            
            m_CurrentEnergyBar = 0;
            SetEnergyValueForSuperAttack(0f);
            m_WantToPerformSuperAttack = true;

            m_BattleManager.m_GameManager.SuperAttackWasRequested(this);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Locked gestures were never taken from the battle manager, so only real gestures are handed
    /// back before the super is cleared.
    /// </summary>
    private void                ReleaseGesture()
    {
        if (IsSuperPowerReady())
        {
            if (m_SuperAttack != GameGestures.GestureType.Locked)
                BattleManager.ReleaseGesture(m_SuperAttack);
            SetGestureForSuperAttack(GameGestures.GestureType.None);
        }
    }

    /// <summary>
    /// Each buff may change the damage through ref in list order; the returned value ORs together
    /// the flags every buff reports.
    /// </summary>
    public int                  ApplyBuffsToOutgoingDamage(ref int damage, MonsterOnTheField target)
    {
        int flag = 0;
        for (int i = 0; i < m_AllBuffs.Count; i++)
        {
            flag |= m_AllBuffs[i].ApplyBuffsToOutgoingDamage(ref damage, target);
        }

        return flag;
    }

    /// <summary>
    /// Same pattern for damage received: buffs adjust it in order and their flags are ORed.
    /// </summary>
    public int                  ApplyBuffsToIncomingDamage(ref int damage, MonsterOnTheField parent, AttackLogic attackLogic)
    {
        int flag = 0;
        for (int i = 0; i < m_AllBuffs.Count; i++)
        {
            flag |= m_AllBuffs[i].ApplyBuffsToIncomingDamage(ref damage, parent, attackLogic);
        }
        
        return flag;
    }

    /// <summary>
    /// Same pattern for healing received.
    /// </summary>
    public int                  ApplyBuffsToIncomingHeal(ref int heal, MonsterOnTheField parent)
    {
        int flag = 0;
        for (int i = 0; i < m_AllBuffs.Count; i++)
        {
            flag |= m_AllBuffs[i].ApplyBuffsToIncomingHeal(ref heal, parent);
        }
        
        return flag;
    }

    /// <summary>
    /// A monster without a super is treated as having cooldown 1, which is 100 energy.
    /// </summary>
    public int                  GetSpellCooldown()
    {
        AttackLogic super = m_MyMonster.GetSuperAttack();
        return ((super == null ? 1 : super.m_SpellCooldown) * EnergyScaler);
    }

    /// <summary>
    /// Only nonzero values are shown, and only while the camera tracker is watching the game. The
    /// viewport x is clamped to 0.25..0.75 and y to 0..1 so the number stays on screen.
    /// </summary>
    void                        ShowNumber(int damage, bool heal)
    {
        if (damage != 0 && CameraTracker.IsWatchingForTheGame())
        {
            PrefabManager.PrefabInfoWithInitializer info = PrefabManager.GetGeneratedNumberInfo();
            GeneratedNumber number = info.m_Initializer as GeneratedNumber;
            number.SetNumber(damage, heal);
            Vector2 screenPosition = CameraTracker.m_Camera.WorldToViewportPoint(GetLocalPointForCast());
            screenPosition.x = Mathf.Clamp(screenPosition.x, 0.25f, 0.75f);
            screenPosition.y = Mathf.Clamp01(screenPosition.y);

            number.AnimateFromTheScreen(screenPosition, heal, GeneratedNumber.AnimationType.Fast, m_TeamNumber);
        }
    }

    /// <summary>
    /// Overhealing is trimmed and damage is rewritten to the HP actually restored: 900/1000 healed
    /// by 250 gives 1000 HP and reports 100. Dead monsters cannot be healed.
    /// </summary>
    public void                 MonsterWasHealed(ref int damage, bool showNumber = true)
    {
        if (IsDead())
            return;

        m_Hitpoints += damage;
        int maxHP = GetMaxHitpoints();
        if (m_Hitpoints > maxHP)
        {
            damage = damage - (m_Hitpoints - maxHP);
            m_Hitpoints = maxHP;
        }

        if (HasVisualAssets())
        {
            UpdateHPBar();
            if (showNumber)
                ShowNumber(damage, true);
        }
    }

    protected void              UpdateHPBar()
    {
        var m_HBBar = GetHPBar();
        if (m_HBBar != null)
            m_HBBar.SetHPValue((float) m_Hitpoints / (float) GetMaxHitpoints(), true);
    }

    public void                 ShowExpText(int exp)
    {
        if (m_HPBar != null)
            m_HPBar.m_Component.ShowExpText(exp);
    }

    /// <summary>
    /// Ignored when no HP bar is available.
    /// </summary>
    public void                 ShowText(ActionFlags flag)
    {
        var m_HBBar = GetHPBar();
        if (m_HBBar != null)
            m_HBBar.ShowText(flag);
    }

    /// <summary>
    /// Shows text for each set bit among bits 0..12, casting the bit index to ActionFlags.
    /// </summary>
    public void                 ShowTextForAllFlags(int flags)
    {
        if (flags != 0)
            for (int j = 0; j < 13; j++)
                if ((flags & (1 << j)) != 0)
                    ShowText((ActionFlags)j);
    }

    /// <summary>
    /// Damage is rewritten to the HP actually lost: 30 HP hit for 100 reports 30. An unkillable
    /// monster is left at 1 HP and reports 29. Returns whether the monster is now dead; dead
    /// monsters ignore damage and return false.
    /// </summary>
    public virtual bool         MonsterWasDamaged(ref int damage)
    {
        if (IsDead())
            return false;

        m_Hitpoints -= damage;

        if (m_Hitpoints <= 0)
        {
            damage = damage + m_Hitpoints;
            if (IsUnkillable())
            {
                m_Hitpoints = 1;
                damage = damage - 1;
                ShowText(ActionFlags.Unkillable);
            }
            else
            {
                m_Hitpoints = 0;
                KillMonster();
            }
            
        }
        else if (HasVisualAssets())
        {
            m_Animation.PlayTakeDamage();
            UpdateHPBar();
        }

        if (HasVisualAssets() && damage != 0)
            ShowNumber(damage, false);

        return IsDead();
    }

    public void                 BuffWasAdded(BuffBase buff)
    {
        HPBar m_HBar = GetHPBar();
        if (m_HBar != null)
            m_HBar.BuffWasAdded(buff);
    }

    public void                 UpdateBuff(BuffBase buff)
    {
        HPBar m_HBar = GetHPBar();
        if (m_HBar != null)
            m_HBar.UpdateBuff(buff);
    }

    public void                 BuffWasRemoved(BuffBase buff)
    {
        HPBar m_HBar = GetHPBar();
        if (m_HBar != null)
            m_HBar.BuffWasRemoved(buff);
    }

    /// <summary>
    /// Snapshot of level and experience taken before the battle.
    /// </summary>
    public void                 PreBattlePreparations()
    {
        m_PreBattleLevel = m_MyMonster.m_Level;
        m_PreBattleExperience = m_MyMonster.GetExperience();
    }

    /// <summary>
    /// A Hitpoints buff keeps the current HP ratio: a monster at 40% stays at 40% of the new max.
    /// </summary>
    public void                 AddBuffStat(MonstersManager.Characteristic  characteristics, float value)
    {
        if (characteristics == Characteristic.Hitpoints)
        {
            float ratioB4 = GetHitpointsRatio();

            m_BuffStats[(int) characteristics] += value;

            m_Hitpoints = HelpMethods.Round(ratioB4 * GetMaxHitpoints());
        }
        else
            m_BuffStats[(int) characteristics] += value;
    }

    /// <summary>
    /// Mirror of AddBuffStat: removing a Hitpoints buff also keeps the HP ratio.
    /// </summary>
    public void                 RemoveBuffStat(MonstersManager.Characteristic characteristics, float value)
    {
        if (characteristics == Characteristic.Hitpoints)
        {
            float ratioB4 = GetHitpointsRatio();

            m_BuffStats[(int) characteristics] -= value;

            m_Hitpoints = HelpMethods.Round(ratioB4 * GetMaxHitpoints());
        }
        else
            m_BuffStats[(int) characteristics] -= value;
    }

    /// <summary>
    /// Characteristics up to Defense in enum order treat the buff as a fractional multiplier: base
    /// 1000 with 0.25 gives 1250. Later ones add the buff through HelpMethods.RoundPercentage.
    /// Results are floored at 0, and a monster with no MyMonster reads 0.
    /// </summary>
    int                         GetFullCharacteristics(Characteristic characteristic)
    {
        if (m_MyMonster == null)
            return 0;

        if (characteristic <= Characteristic.Defense)   // for power
            return Mathf.Max(0, HelpMethods.Round(m_MyMonster.GetFullCharacteristics(characteristic) * (1 + m_BuffStats[(int) characteristic])));

        return Mathf.Max(0, HelpMethods.Round(m_MyMonster.GetFullCharacteristics(characteristic) + HelpMethods.RoundPercentage(m_BuffStats[(int) characteristic])));
    }

    public int                  GetAttackPower()                        { return GetFullCharacteristics(Characteristic.Attack); }
    public int                  GetMaxHitpoints()                       { return GetFullCharacteristics(Characteristic.Hitpoints); }
    public int                  GetAttackSpeed()                        { return GetFullCharacteristics(Characteristic.Speed); }
    public int                  GetEnergySpeed()                        { return GetFullCharacteristics(Characteristic.Energy); }
    public int                  GetDefense()                            { return GetFullCharacteristics(Characteristic.Defense); }
    public int                  GetCriticalRate()                       { return GetFullCharacteristics(Characteristic.CriticalRating); }
    public int                  GetCriticalDamage()                     { return GetFullCharacteristics(Characteristic.CriticalDamage); }
    public int                  GetEffectAccurancy()                    { return GetFullCharacteristics(Characteristic.EffectAccuracy); }
    public int                  GetEffectResistance()                   { return GetFullCharacteristics(Characteristic.EffectResistance); }

    /// <summary>
    /// Changes under 0.01 are ignored to avoid redundant animator writes; the animator is updated
    /// only when animations can play.
    /// </summary>
    public void                 SetRunningSpeed(float speed)
    {
        if (Mathf.Abs(speed - m_RunningSpeed) > 0.01f)
        {
            m_RunningSpeed = speed;
            if(CanPlayAnimations())
                m_Animation.SetFloat(AnimationsManager.Animation_Run, m_RunningSpeed);
        }
    }

    /// <summary>
    /// Sets the animator's run parameter to 0 without touching m_RunningSpeed.
    /// </summary>
    void                        CheckAndApplyRunning()
    {
        if (CanPlayAnimations())
            m_Animation.SetFloat(AnimationsManager.Animation_Run, 0.0f);
    }

    public void                 AddBuff(BuffBase instBuff)
    {
        m_AllBuffs.Add(instBuff);
    }

    protected void              ClearHPBArBuffs()
    {
        var m_HBBar = GetHPBar();
        if (m_HBBar != null)
            m_HBBar.ClearAllBuffs();
    }

    /// <summary>
    /// Each buff is returned to its pool before the list and the HP bar icons are cleared.
    /// </summary>
    void                        ClearAllBuffs()
    {
        for (int i = m_AllBuffs.Count - 1; i >= 0; i--)
        {
            m_AllBuffs[i].ReturnClass();
        }
        m_AllBuffs.Clear();
        ClearHPBArBuffs();
    }

    /// <summary>
    /// Stops only the first buff made by the given creator and reports whether one was found.
    /// </summary>
    public bool                 StopBuff(AttackLogic.ActionApplyBuff creator)
    {
        for (int i = 0; i < m_AllBuffs.Count; i++)
        {
            if (m_AllBuffs[i].m_Creator == creator)
            {
                m_AllBuffs[i].StopBuff();
                return true;
            }
        }

        return false;
    }

    public int                  GetPositiveEffectsCount()
    {
        int counter = 0;
        for (int i = 0; i < m_AllBuffs.Count; i++)
        {
            if (m_AllBuffs[i].IsPositive())
                counter++;
        }

        return counter;
    }

    public int                  GetNegativeEffectsCount()
    {
       int counter = 0;
        for (int i = 0; i < m_AllBuffs.Count; i++)
        {
            if (!m_AllBuffs[i].IsPositive())
                counter++;
        }

        return counter;
    }

    /// <summary>
    /// Each pass stops the first positive buff that is still active, up to count buffs; passes
    /// after the supply runs out do nothing.
    /// </summary>
    public void                 DispellPositiveEffects(int count)
    {
        for (int j = 0; j < count; j++)
        {
            for (int i = 0; i < m_AllBuffs.Count; i++)
            {
                if (m_AllBuffs[i].IsPositive() && m_AllBuffs[i].IsActive())
                {
                    m_AllBuffs[i].StopBuff();
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Same as DispellPositiveEffects, but for negative buffs.
    /// </summary>
    public void                 DispellNegativeEffects(int count)
    {
        for (int j = 0; j < count; j++)
        {
            for (int i = 0; i < m_AllBuffs.Count; i++)
            {
                if (!m_AllBuffs[i].IsPositive() && m_AllBuffs[i].IsActive())
                {
                    m_AllBuffs[i].StopBuff();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A friendly caster removes this monster's negative effects; an enemy caster removes its
    /// positive ones.
    /// </summary>
    public void                 DispellEffects(MonsterOnTheField parent, int count)
    {
        if (BattleManager.AreFriends(this, parent))
            DispellNegativeEffects(count);
        else
            DispellPositiveEffects(count);
    }

    /// <summary>
    /// Debug summary in the form "HP = cur/max; ATK = n; DEF = n".
    /// </summary>
    public string               GetMyStatsString()
    {
        return "HP = " + GetHitpoints() + "/" + GetMaxHitpoints() + "; ATK = " + GetAttackPower() + "; DEF = " + GetDefense();
            
    }
}
