using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using Game.Utils;
using Game.Utils.Json.Converters;

//! one ability from the attack logics list: actions played in time on the battle field
public class AttackLogic
{
    public enum AttackType
    {
        AutoAttack,
        Passive,
        SuperAttack,
    }

    //! whom an action works on
    public enum TargetType
    {
        Target,             // the enemy the ability attacks (the provoker while provoked)
        AllEnemies,
        RandomEnemies,      // m_TargetsCount random enemies
        Self,
        Ally,               // the living ally with the lowest HP ratio
        AllAllies,
        DeadAlly,           // one dead ally
        DeadAllies,
    }

    [JsonIgnore]
    public string m_Name;

    [JsonProperty("attackType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public AttackType m_AttackType;

    [JsonProperty("spellCooldown")]
    public int m_SpellCooldown;

    //! used instead of the ability of the same type once the monster is awakened
    [JsonProperty("awakened")]
    public bool m_Awakened;

    [JsonProperty("actions")]
    [JsonConverter(typeof(ActionsConverter))]
    public List<ActionBase> m_Actions = new List<ActionBase>();

    //! index of the current execution (damage counts energy once per execution)
    [JsonIgnore]
    public int m_AttackIndex;

    private static int m_AttackCounter;

    public List<ActionBase> GetAllActions()
    {
        return m_Actions;
    }

    public void Update(AttackLogic logic)
    {
        m_AttackType = logic.m_AttackType;
        m_SpellCooldown = logic.m_SpellCooldown;
        m_Awakened = logic.m_Awakened;
        m_Actions = logic.m_Actions;
    }

    private bool HasActionOnTarget()
    {
        for (int i = 0; i < m_Actions.Count; i++)
            if (m_Actions[i].GetAction().m_Target == TargetType.Target)
                return true;
        return false;
    }

    //! plays the actions in their time (all at once in the fast mode) and calls back when all are done
    public void PlayLogicInstantly(MonsterOnTheField monster, BattleManager bm, UnityAction callback)
    {
        Execution execution = new Execution(this, monster, bm, callback);
        if (execution.CanShowEffects() && m_AttackType != AttackType.Passive)
            AnimationsManager.m_Instance.StartCoroutine(execution.Play());
        else
            execution.PlayAll();
    }

    #region Execution

    //! one playing of the ability by one monster
    public class Execution
    {
        private struct Step
        {
            public float m_Time;
            public int m_Order;
            public ActionBase m_Action;
            public bool m_Cancel;
        }

        public AttackLogic m_Logic;
        public MonsterOnTheField m_Attacker;
        public BattleManager m_BattleManager;

        private UnityAction m_Callback;
        private int m_Index;
        private MonsterOnTheField m_MainTarget;
        private List<Step> m_Steps = new List<Step>();
        private ActionBase m_CurrentStep;
        private Dictionary<MonsterOnTheField, int> m_Flags = new Dictionary<MonsterOnTheField, int>();
        private Dictionary<ActionBase, List<MonsterOnTheField>> m_Targets = new Dictionary<ActionBase, List<MonsterOnTheField>>();
        private Dictionary<ActionBase, object> m_Data = new Dictionary<ActionBase, object>();
        public bool m_Jumped;

        public Execution(AttackLogic logic, MonsterOnTheField attacker, BattleManager bm, UnityAction callback)
        {
            m_Logic = logic;
            m_Attacker = attacker;
            m_BattleManager = bm;
            m_Callback = callback;

            List<ActionBase> actions = logic.GetAllActions();
            for (int i = 0; i < actions.Count; i++)
            {
                ActionBase action = actions[i];
                m_Steps.Add(new Step { m_Time = action.m_Delay, m_Order = m_Steps.Count, m_Action = action });
                if (action.HasCancel())
                    m_Steps.Add(new Step { m_Time = action.m_CancelDelay, m_Order = m_Steps.Count, m_Action = action, m_Cancel = true });
            }
            m_Steps.Sort((Step x, Step y) => { int c = x.m_Time.CompareTo(y.m_Time); return c != 0 ? c : x.m_Order.CompareTo(y.m_Order); });
        }

        public bool CanShowEffects()
        {
            return !m_BattleManager.CanPlayInstantly() && AnimationsManager.m_Instance != null;
        }

        public int GetFlag(MonsterOnTheField target)
        {
            int flag;
            return m_Flags.TryGetValue(target, out flag) ? flag : 0;
        }

        public void AddFlag(MonsterOnTheField target, int flag)
        {
            m_Flags[target] = GetFlag(target) | flag;
        }

        //! data an action keeps between its playing and its cancelling
        public object GetData()                                 { object data; return m_Data.TryGetValue(m_CurrentStep, out data) ? data : null; }
        public void SetData(object data)                        { m_Data[m_CurrentStep] = data; }

        public void PlayAll()
        {
            if (!Begin())
                return;
            for (int i = 0; i < m_Steps.Count; i++)
                RunStep(m_Steps[i]);
            Finish();
        }

        public IEnumerator Play()
        {
            if (!Begin())
                yield break;
            float time = 0f;
            for (int i = 0; i < m_Steps.Count; i++)
            {
                while (time < m_Steps[i].m_Time)
                {
                    yield return null;
                    time += GameManager.m_LastDeltaTime;
                }
                RunStep(m_Steps[i]);
            }
            Finish();
        }

        private bool Begin()
        {
            m_Index = ++m_AttackCounter;
            if (m_Logic.HasActionOnTarget() && FindMainTarget() == null)
            {
                // nobody to attack
                if (m_Logic.m_AttackType == AttackType.AutoAttack)
                    m_Attacker.AttackWasCancelled(m_Callback);
                else if (m_Callback != null)
                    m_Callback();
                return false;
            }
            return true;
        }

        private void RunStep(Step step)
        {
            // the monster has left the battle
            if (!m_Attacker.IsActivated())
                return;

            m_Logic.m_AttackIndex = m_Index;
            m_CurrentStep = step.m_Action;
            ActionBase action = step.m_Action.GetAction();
            if (step.m_Cancel)
            {
                List<MonsterOnTheField> targets;
                if (m_Targets.TryGetValue(step.m_Action, out targets))
                    action.Cancel(this, targets);
            }
            else if (!m_Attacker.IsDead())
            {
                List<MonsterOnTheField> targets = SelectTargets(action);
                if (step.m_Action.HasCancel())
                    m_Targets[step.m_Action] = targets;
                action.Perform(this, targets);
            }
        }

        private void Finish()
        {
            if (m_Jumped && m_Attacker.IsActivated() && m_Attacker.HasVisualAssets())
                m_Attacker.SetPositionForAnimation(m_Attacker.GetInitialPosition(), m_Attacker.m_Animation.m_Transform.rotation);

            if (m_Callback != null)
                m_Callback();
        }

        #region Targets

        private MonsterOnTheField FindMainTarget()
        {
            if (m_MainTarget != null && m_MainTarget.CanBeAttacked())
                return m_MainTarget;

            m_MainTarget = null;
            BuffProvoke provoke = m_Attacker.GetProvocation();
            if (provoke != null && provoke.m_Parent != null && provoke.m_Parent.CanBeAttacked())
                return m_MainTarget = provoke.m_Parent;

            // the front ones that are awake, then any that are awake, then anyone alive
            List<MonsterOnTheField> enemies = m_BattleManager.GetFullTeam(BattleManager.GetEnemyTeam(m_Attacker.m_TeamNumber));
            List<MonsterOnTheField> candidates = new List<MonsterOnTheField>();
            for (int pass = 0; pass < 3 && candidates.Count == 0; pass++)
            {
                for (int i = 0; i < enemies.Count; i++)
                {
                    MonsterOnTheField e = enemies[i];
                    if (e == null || !e.CanBeAttacked())
                        continue;
                    if (pass < 2 && !e.DoesMakeSenseToAttackHim())
                        continue;
                    if (pass < 1 && m_BattleManager.IsAnyOneInFrontOfMe(e))
                        continue;
                    candidates.Add(e);
                }
            }
            if (candidates.Count > 0)
                m_MainTarget = candidates[Random.Range(0, candidates.Count)];
            return m_MainTarget;
        }

        private List<MonsterOnTheField> SelectTargets(ActionBase action)
        {
            List<MonsterOnTheField> list = new List<MonsterOnTheField>();
            int myTeam = m_Attacker.m_TeamNumber;
            int enemyTeam = BattleManager.GetEnemyTeam(myTeam);
            switch (action.m_Target)
            {
                case TargetType.Target:
                {
                    MonsterOnTheField target = FindMainTarget();
                    if (target != null)
                        list.Add(target);
                    break;
                }
                case TargetType.AllEnemies:
                    AddTeam(enemyTeam, false, list);
                    break;
                case TargetType.RandomEnemies:
                    m_BattleManager.GetRandomMonsters(enemyTeam, action.m_TargetsCount, ref list);
                    break;
                case TargetType.Self:
                    list.Add(m_Attacker);
                    break;
                case TargetType.Ally:
                {
                    MonsterOnTheField weakest = null;
                    List<MonsterOnTheField> team = m_BattleManager.GetFullTeam(myTeam);
                    for (int i = 0; i < team.Count; i++)
                        if (team[i] != null && !team[i].IsDead() && (weakest == null || team[i].GetHitpointsRatio() < weakest.GetHitpointsRatio()))
                            weakest = team[i];
                    if (weakest != null)
                        list.Add(weakest);
                    break;
                }
                case TargetType.AllAllies:
                    AddTeam(myTeam, false, list);
                    break;
                case TargetType.DeadAlly:
                    AddTeam(myTeam, true, list);
                    if (list.Count > 1)
                    {
                        MonsterOnTheField one = list[Random.Range(0, list.Count)];
                        list.Clear();
                        list.Add(one);
                    }
                    break;
                case TargetType.DeadAllies:
                    AddTeam(myTeam, true, list);
                    break;
            }
            return list;
        }

        private void AddTeam(int team, bool dead, List<MonsterOnTheField> list)
        {
            List<MonsterOnTheField> monsters = m_BattleManager.GetFullTeam(team);
            for (int i = 0; i < monsters.Count; i++)
                if (monsters[i] != null && monsters[i].IsDead() == dead)
                    list.Add(monsters[i]);
        }

        #endregion
    }

    #endregion

    #region Actions

    public abstract class ActionBase
    {
        [JsonIgnore]
        public AttackLogic m_AttackLogic;

        [JsonProperty("delay")]
        public float m_Delay;

        //! time from the start of the ability when the action is undone (if later than m_Delay)
        [JsonProperty("cancelDelay")]
        public float m_CancelDelay;

        //! extra playings, m_RepeatPeriod apart (ActionsConverter adds them as ActionClone)
        [JsonProperty("repeat")]
        public int m_Repeat;

        [JsonProperty("repeatPeriod")]
        public float m_RepeatPeriod;

        [JsonProperty("target")]
        [JsonConverter(typeof(StringEnumConverter))]
        public TargetType m_Target;

        [JsonProperty("targetsCount")]
        public int m_TargetsCount = 1;

        public virtual void Init()
        {
        }

        public bool HasCancel()                                 { return m_CancelDelay > m_Delay; }

        //! the action that is played: itself, or the repeated one for a clone
        public virtual ActionBase GetAction()                   { return this; }

        public virtual void Perform(Execution execution, List<MonsterOnTheField> targets)
        {
        }

        public virtual void Cancel(Execution execution, List<MonsterOnTheField> targets)
        {
        }
    }

    public class ActionClone : ActionBase
    {
        public ActionBase m_ActionToRepeat;

        public override ActionBase GetAction()                  { return m_ActionToRepeat; }
    }

    public class ActionAnimatorTrigger : ActionBase
    {
        [JsonProperty("trigger")]
        [JsonConverter(typeof(AnimationHashConverter))]
        public int m_Trigger;

        public ActionAnimatorTrigger()                          { m_Target = TargetType.Self; }

        public override void Perform(Execution execution, List<MonsterOnTheField> targets)
        {
            for (int i = 0; i < targets.Count; i++)
                if (targets[i].CanPlayAnimations())
                    targets[i].m_Animation.ActivateTrigger(m_Trigger);
        }
    }

    public class ActionAnimatorBool : ActionBase
    {
        [JsonProperty("name")]
        [JsonConverter(typeof(AnimationHashConverter))]
        public int m_Name;

        [JsonProperty("value")]
        public bool m_Value = true;

        public ActionAnimatorBool()                             { m_Target = TargetType.Self; }

        public override void Perform(Execution execution, List<MonsterOnTheField> targets)
        {
            SetBool(targets, m_Value);
        }

        public override void Cancel(Execution execution, List<MonsterOnTheField> targets)
        {
            SetBool(targets, !m_Value);
        }

        private void SetBool(List<MonsterOnTheField> targets, bool value)
        {
            for (int i = 0; i < targets.Count; i++)
                if (targets[i].HasVisualAssets())
                    targets[i].m_Animation.SetBool(m_Name, value);
        }
    }

    public class ActionEffect : ActionBase
    {
        [JsonProperty("asset")]
        public PrefabManager.AssetPathInfo m_AssetInfo;

        //! once in the middle of the targets' team instead of on each target
        [JsonProperty("atTeam")]
        public bool m_AtTeam;

        public override void Perform(Execution execution, List<MonsterOnTheField> targets)
        {
            if (m_AssetInfo == null || !execution.CanShowEffects() || targets.Count == 0)
                return;

            List<PrefabManager.PrefabInfo> effects = new List<PrefabManager.PrefabInfo>();
            if (m_AtTeam)
                effects.Add(Launch(execution, execution.m_BattleManager.GetTeamTransform(targets[0].m_TeamNumber)));
            else
                for (int i = 0; i < targets.Count; i++)
                    if (targets[i].HasVisualAssets())
                        effects.Add(Launch(execution, targets[i].GetParent()));
            execution.SetData(effects);
        }

        private PrefabManager.PrefabInfo Launch(Execution execution, Transform parent)
        {
            bool keep = HasCancel();
            PrefabManager.PrefabInfo info = m_AssetInfo.GetInstantiatedPrefabFromAssetInfo(PrefabManager.GetPrefabInfoWithInitializer,
                (PrefabManager.AssetPathInfo assetInfo, PrefabManager.PrefabInfo prefabInfo) => EffectWasLoaded(prefabInfo, keep),
                execution.m_Attacker, parent, PrefabManager.LoadObjType.Prefab);

            PrefabManager.PrefabInfoWithInitializer withInitializer = info as PrefabManager.PrefabInfoWithInitializer;
            ObjCameraFollower follower = withInitializer == null ? null : withInitializer.m_Initializer as ObjCameraFollower;
            if (follower != null && m_AttackLogic.m_AttackType == AttackType.SuperAttack
                && (HelpMethods.CanAnimateCamera(0.3f) || execution.m_BattleManager.AlwaysPlayCoolEffects()))
                follower.StartCameraAnimation();
            return info;
        }

        private static void EffectWasLoaded(PrefabManager.PrefabInfo prefabInfo, bool keep)
        {
            PrefabManager.PrefabInfoWithInitializer info = prefabInfo as PrefabManager.PrefabInfoWithInitializer;
            if (keep && info != null && info.m_Initializer != null)
                info.m_Initializer.DontAutoDestroy();
        }

        public override void Cancel(Execution execution, List<MonsterOnTheField> targets)
        {
            List<PrefabManager.PrefabInfo> effects = execution.GetData() as List<PrefabManager.PrefabInfo>;
            if (effects == null)
                return;
            for (int i = 0; i < effects.Count; i++)
                if (effects[i] != null)
                    effects[i].ReturnPrefab(execution.m_Attacker);
            execution.SetData(null);
        }
    }

    public class ActionLaunchBall : ActionBase
    {
        [JsonProperty("asset")]
        public PrefabManager.AssetPathInfo m_AssetInfo;

        [JsonProperty("time")]
        public float m_Time = 0.5f;

        [JsonProperty("destroy")]
        public bool m_Destroy = true;

        //! flies from the target to the monster
        [JsonProperty("inverse")]
        public bool m_Inverse;

        //! one ball to the middle of the targets' team instead of one to each target
        [JsonProperty("atTeam")]
        public bool m_AtTeam;

        public override void Perform(Execution execution, List<MonsterOnTheField> targets)
        {
            MonsterOnTheField attacker = execution.m_Attacker;
            if (m_AssetInfo == null || !execution.CanShowEffects() || !attacker.HasVisualAssets() || targets.Count == 0)
                return;

            bool canAnimate = m_AttackLogic.m_AttackType == AttackType.SuperAttack;
            Vector3 from = attacker.GetLocalPointForCast();
            if (m_AtTeam)
            {
                Vector3 to = execution.m_BattleManager.GetTeamCastPointBall(targets[0].m_TeamNumber);
                AnimationsManager.LaunchBallMethod(m_AssetInfo, execution.m_BattleManager, from, to, m_Time, m_Destroy, attacker, m_Inverse, canAnimate);
                return;
            }
            for (int i = 0; i < targets.Count; i++)
            {
                Vector3 to = targets[i].HasVisualAssets() ? targets[i].GetLocalPointForCast() : targets[i].GetInitialPosition();
                AnimationsManager.LaunchBallMethod(m_AssetInfo, execution.m_BattleManager, from, to, m_Time, m_Destroy, attacker, m_Inverse, canAnimate);
                canAnimate = false;
            }
        }
    }

    public class ActionJumpToTarget : ActionBase
    {
        [JsonProperty("time")]
        public float m_Time = 0.3f;

        //! the monster lands this far before the target
        [JsonProperty("distance")]
        public float m_Distance = 1f;

        [JsonProperty("height")]
        public float m_Height = 1f;

        public override void Perform(Execution execution, List<MonsterOnTheField> targets)
        {
            MonsterOnTheField attacker = execution.m_Attacker;
            if (!execution.CanShowEffects() || !attacker.CanPlayAnimations() || targets.Count == 0)
                return;

            Vector3 from = attacker.m_Animation.m_Transform.position;
            Vector3 to = targets[0].GetInitialPosition();
            Vector3 direction = from - to;
            if (direction.magnitude > m_Distance)
                to += direction.normalized * m_Distance;
            execution.m_Jumped = true;
            AnimationsManager.m_Instance.StartCoroutine(Jump(attacker.m_Animation, from, to));
        }

        public override void Cancel(Execution execution, List<MonsterOnTheField> targets)
        {
            MonsterOnTheField attacker = execution.m_Attacker;
            if (!execution.m_Jumped || !attacker.HasVisualAssets())
                return;

            execution.m_Jumped = false;
            AnimationsManager.m_Instance.StartCoroutine(Jump(attacker.m_Animation, attacker.m_Animation.m_Transform.position, attacker.GetInitialPosition()));
        }

        private IEnumerator Jump(HeroAnimation animation, Vector3 from, Vector3 to)
        {
            // a parabola that peaks at m_Height
            float g = m_Time > 0f ? 8f * m_Height / (m_Time * m_Time) : 0f;
            Quaternion rotation = animation.m_Transform.rotation;
            Vector3 up = animation.m_Transform.up;
            float t = 0f;
            while (t < m_Time && animation != null)
            {
                t = Mathf.Min(m_Time, t + GameManager.m_LastDeltaTime);
                Vector3 p = Vector3.Lerp(from, to, t / m_Time) + up * HelpMethods.GetHeightForParabolicMove(g, m_Time, t);
                animation.SetPositionForAnimation(p, rotation);
                yield return null;
            }
            if (animation != null)
                animation.SetPositionForAnimation(to, rotation);
        }
    }

    public class ActionDamage : ActionBase
    {
        [JsonProperty("damage")]
        public DamageCalculator m_DamageCalculator;

        public override void Perform(Execution execution, List<MonsterOnTheField> targets)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i].IsDead())
                    continue;
                int flag;
                execution.m_BattleManager.DamageMonster(execution.m_Attacker, targets[i], m_DamageCalculator, m_AttackLogic, out flag);
                execution.AddFlag(targets[i], flag);
            }
        }
    }

    public class ActionHeal : ActionBase
    {
        [JsonProperty("heal")]
        public DamageCalculator m_DamageCalculator;

        public ActionHeal()                                     { m_Target = TargetType.Ally; }

        public override void Perform(Execution execution, List<MonsterOnTheField> targets)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i].IsDead())
                    continue;
                int flag;
                execution.m_BattleManager.HealMonster(execution.m_Attacker, targets[i], m_DamageCalculator, m_AttackLogic, out flag);
            }
        }
    }

    public class ActionApplyBuff : ActionBase
    {
        //! the buff and its parameters: every key besides buffType, asset and damage is a parameter
        public class BuffMeta
        {
            [JsonProperty("buffType")]
            [JsonConverter(typeof(StringEnumConverter))]
            public BuffType BufType { get; private set; }

            [JsonProperty("asset")]
            public PrefabManager.AssetPathInfo AssetInfo { get; private set; }

            [JsonProperty("damage")]
            public DamageCalculator DamageCalculator { get; private set; }

            [JsonExtensionData]
            public Dictionary<string, JToken> m_Params = new Dictionary<string, JToken>();

            public bool HasParam(string name)                   { return m_Params.ContainsKey(name); }
            public float GetFloat(string name)                  { return GetFloat(name, 0f); }
            public float GetFloat(string name, float def)       { JToken t; return m_Params.TryGetValue(name, out t) ? t.Value<float>() : def; }
            public int GetInt(string name)                      { JToken t; return m_Params.TryGetValue(name, out t) ? t.Value<int>() : 0; }
            public string GetParam(string name)                 { JToken t; return m_Params.TryGetValue(name, out t) ? t.Value<string>() : null; }
        }

        [JsonProperty("buff")]
        public BuffMeta m_BuffMeta;

        //! chance (0-100) to apply the buff to each target
        [JsonProperty("probability")]
        public int m_Probability = 100;

        private bool m_ShowIcon;

        public override void Init()
        {
            m_ShowIcon = BuffBase.IsNeededToShow(m_BuffMeta.BufType);
            if (m_BuffMeta.BufType == BuffType.ChangeCharacteristic)
                m_ShowIcon &= BuffBase.IsNeededToShow(m_BuffMeta.GetParam("characteristic").ParseEnum<MonstersManager.Characteristic>());
        }

        public override void Perform(Execution execution, List<MonsterOnTheField> targets)
        {
            MonsterOnTheField attacker = execution.m_Attacker;
            for (int i = 0; i < targets.Count; i++)
            {
                MonsterOnTheField target = targets[i];
                if (target.IsDead() || Random.Range(0, 100) >= m_Probability)
                    continue;

                if (!target.CanApplyBuffs(attacker))
                {
                    target.ShowText(ActionFlags.Immune);
                    continue;
                }
                if (BattleManager.AreEnemies(attacker, target))
                {
                    // a glancing hit carries no effects
                    if (!BasicParams.CanApplyEffects(execution.GetFlag(target)))
                        continue;
                    if (!BasicParams.CanApplyEffect(attacker, target))
                    {
                        target.ShowText(ActionFlags.Resist);
                        continue;
                    }
                }
                ApplyBuff(execution, target);
            }
        }

        private void ApplyBuff(Execution execution, MonsterOnTheField target)
        {
            BuffBase buff = BuffBase.GetBuffByType(m_BuffMeta.BufType);
            buff.m_ShowIcon = m_ShowIcon && m_AttackLogic.m_AttackType != AttackType.Passive;
            buff.InitBuffParams(m_BuffMeta);

            // the same buff is already there: it only lasts longer
            if (!buff.CanStack())
            {
                for (int i = 0; i < target.m_AllBuffs.Count; i++)
                {
                    BuffBase existing = target.m_AllBuffs[i];
                    if (existing.IsActive() && existing.IsTheSame(buff))
                    {
                        existing.TryToUpdateDuration(buff);
                        buff.ReturnClass();
                        return;
                    }
                }
            }

            buff.m_Creator = this;
            buff.ApplyToMonster(execution.m_Attacker, target, execution.m_BattleManager);
        }

        public override void Cancel(Execution execution, List<MonsterOnTheField> targets)
        {
            for (int i = 0; i < targets.Count; i++)
                targets[i].StopBuff(this);
        }
    }

    public class ActionDispell : ActionBase
    {
        //! how many effects to remove: bad ones from friends, good ones from enemies
        [JsonProperty("count")]
        public int m_Count = 1;

        public override void Perform(Execution execution, List<MonsterOnTheField> targets)
        {
            for (int i = 0; i < targets.Count; i++)
                if (!targets[i].IsDead())
                    targets[i].DispellEffects(execution.m_Attacker, m_Count);
        }
    }

    public class ActionChangeEnergyBar : ActionBase
    {
        [JsonProperty("value")]
        public int m_Value;

        public override void Perform(Execution execution, List<MonsterOnTheField> targets)
        {
            for (int i = 0; i < targets.Count; i++)
                if (!targets[i].IsDead())
                    targets[i].ChangeEnergyBar(m_Value);
        }
    }

    public class ActionChangeAttackBar : ActionBase
    {
        [JsonProperty("value")]
        public int m_Value;

        public override void Perform(Execution execution, List<MonsterOnTheField> targets)
        {
            for (int i = 0; i < targets.Count; i++)
                if (!targets[i].IsDead())
                    targets[i].ChangeAttackBar(m_Value);
        }
    }

    public class ActionChangeAttackAndEnergyBar : ActionBase
    {
        [JsonProperty("attack")]
        public int m_Attack;

        [JsonProperty("energy")]
        public int m_Energy;

        public override void Perform(Execution execution, List<MonsterOnTheField> targets)
        {
            for (int i = 0; i < targets.Count; i++)
                if (!targets[i].IsDead())
                    targets[i].ChangeAttackAndEnergyBar(m_Attack, m_Energy);
        }
    }

    public class ActionRevive : ActionBase
    {
        //! the hitpoints the revived monster gets
        [JsonProperty("heal")]
        public DamageCalculator m_DamageCalculator;

        public ActionRevive()                                   { m_Target = TargetType.DeadAlly; }

        public override void Perform(Execution execution, List<MonsterOnTheField> targets)
        {
            for (int i = 0; i < targets.Count; i++)
                if (targets[i].IsDead())
                    targets[i].ReviveMonster(execution.m_Attacker, m_DamageCalculator, true);
        }
    }

    //! a material monster: scales the experience it gives when used for a power up
    public class ActionMaterialPowerUp : ActionBase
    {
        [JsonProperty("expScale")]
        public float m_ExpScale = 1f;
    }

    //! a material monster for evolving
    public class ActionMaterialEvolve : ActionBase
    {
    }

    public class ActionShakeCamera : ActionBase
    {
        [JsonProperty("power")]
        public float m_Power = 1f;

        [JsonProperty("scaler")]
        public float m_Scaler = 0.85f;

        public override void Perform(Execution execution, List<MonsterOnTheField> targets)
        {
            if (execution.CanShowEffects() && CameraTracker.m_Instance != null)
                CameraTracker.m_Instance.PlayShakeAnimation(m_Power, m_Scaler);
        }
    }

    #endregion
}
