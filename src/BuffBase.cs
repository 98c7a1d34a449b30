/*
 * Defines the shared lifecycle of a battle buff on a monster. A factory maps a BuffType to a
 * subclass from PrefabManager, InitBuffParams reads duration and step count from buff metadata,
 * and ApplyToMonster attaches the buff to its target and may load a visual prefab. UpdateBuff and
 * AttackStepWasMade count the buff down until it reports it is finished. On deactivation the buff
 * tells its monster and BuffWasRemoved clears its references; subclasses extend that method to
 * undo their effects. Static helpers build localized descriptions, decide which types and
 * characteristics are shown, and turn action flags into bit masks.
 */
using UnityEngine;
using Game.Main;
using Game.Utils;
using DorsaLor.Utilities;
using Game.Utils.Strings;

/// <summary>
/// Subclasses override the virtual hooks below. The base versions change no damage or heal, and the
/// base buff counts as positive.
/// </summary>
public class BuffBase : ReusableClass
{

	/// <summary>
	/// Monster passed as parent to ApplyToMonster, used by subclasses as the source for damage and
	/// provoke. m_Monster is the monster carrying the buff.
	/// </summary>
	public MonsterOnTheField		m_Parent;
	public MonsterOnTheField 		m_Monster;
	protected BattleManager			m_BattleManager;
    protected float 				m_Duration;
	protected float					m_InitialDuration;
    protected int 					m_StepsCount;
	/// <summary>
	/// A passive buff never expires in UpdateBuff and never counts steps down in AttackStepWasMade.
	/// </summary>
	protected bool					m_Passive;

	public AttackLogic.ActionApplyBuff m_Creator;

	/// <summary>
	/// When false, PrefabWasLoaded keeps the loaded prefab and marks it not to destroy itself, and
	/// BuffWasRemoved hands it back.
	/// </summary>
	protected bool						m_AutoDestroyAsset = true;
	protected PrefabManager.AssetPathInfo m_AssetInfo;
	private PrefabManager.PrefabInfoWithInitializer m_LoadedInfo;
	/// <summary>
	/// Decides whether the monster is told when this buff is added, updated or removed.
	/// </summary>
	public bool							m_ShowIcon;
	protected BuffType					m_BuffType;


	public BuffBase()
	{

	}

	#region Factory

	/// <summary>
	/// Returning true lets several copies sit on one monster. BuffDamageOverTime returns true.
	/// </summary>
	public virtual bool CanStack()
	{
		return false;
	}


	/// <summary>
	/// Builds a stun that lasts one step, with float.MaxValue as its time so that time never ends
	/// it. It ends after one AttackStepWasMade call or a StopBuff. Passing null to InitBuffParams
	/// keeps these values and only copies the duration into m_InitialDuration.
	/// </summary>
	public static BuffBase GetStunBuffOneTurn()
	{
		BuffBase buff = GetBuffByType(BuffType.Stun);
		buff.m_StepsCount = 1;
		buff.m_Duration = float.MaxValue;
		buff.m_BuffType = BuffType.Stun;
		buff.InitBuffParams(null);

		return buff;
	}

	/// <summary>
	/// Builds a rune-set buff. It is passive, so it neither times out nor counts steps, and it has
	/// no icon. InitBuffParams is not called here.
	/// </summary>
	public static BuffBase GetBuffFromRunes(BuffType buffType)
	{
		BuffBase buffBase = GetBuffByType(buffType);
		buffBase.m_StepsCount = 1;
		buffBase.m_Passive = true;
		buffBase.m_BuffType = buffType;
		buffBase.m_ShowIcon = false;

		return buffBase;
	}

	/// <summary>
	/// Buffs of the same BuffType count as the same buff. Subclasses add their own fields to this
	/// test.
	/// </summary>
	public virtual bool IsTheSame(BuffBase buffBase)
	{
		return m_BuffType == buffBase.m_BuffType;
	}

	/// <summary>
	/// Merges a new copy of the same buff by keeping the larger of each limit, then refreshes the
	/// icon. For example, 2 steps held and 3 incoming gives 3.
	/// </summary>
	public virtual void TryToUpdateDuration(BuffBase buff)
	{
		m_StepsCount = Mathf.Max(m_StepsCount, buff.m_StepsCount);
		m_Duration = Mathf.Max(m_Duration, buff.m_Duration);

		if(m_ShowIcon)
		{
			m_Monster.UpdateBuff(this);
		}
	}

	/// <summary>
	/// Subclasses call this first, because their own work reads the m_Monster set here.
	/// </summary>
	public virtual void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm)
	{
		m_Parent = parent;
		m_BattleManager = bm;
		m_Monster = m;
		m_Monster.AddBuff(this);

		// A visual is loaded only when asset info exists and the monster has visual assets. The
		// result arrives through PrefabWasLoaded.
		if (m_AssetInfo != null && m_Monster.HasVisualAssets())
		{
			m_AssetInfo.GetInstantiatedPrefabFromAssetInfo(PrefabManager.GetPrefabInfoWithInitializer, PrefabWasLoaded, this, m_Monster.GetParent(), PrefabManager.LoadObjType.Prefab);
		}

		if (m_ShowIcon)
		{
			m_Monster.BuffWasAdded(this);
		}
	}

	/// <summary>
	/// Load callback. With auto destroy on, nothing is stored, so BuffWasRemoved has nothing to
	/// return.
	/// </summary>
	void PrefabWasLoaded(PrefabManager.AssetPathInfo assetInfo, PrefabManager.PrefabInfo prefabInfo)
	{
		if(!m_AutoDestroyAsset)
		{
			m_LoadedInfo = prefabInfo as PrefabManager.PrefabInfoWithInitializer;
			m_LoadedInfo.m_Initializer.DontAutoDestroy();
		}
	}

	public virtual void AttackStepStarting()
	{
	}

	//
	//  Update buff and return true if it's not needed anymore
	//
	public virtual bool UpdateBuff(float deltaTime)
	{
		// A passive buff always reports that it is still needed. Otherwise the time runs down: a
		// duration of 3 with deltaTime 1 reaches 0 on the third call and returns true. After
		// StopBuff the next call returns true at once.
		if(m_Passive)
		{
			return false;
		}

		m_Duration -= deltaTime;

		return m_Duration <= 0.0f;
	}

    public int GetStepsCount()
    {
        return m_StepsCount;
    }

    /// <summary>
    /// Counts down one attack step. A step count of 0 means no step limit, and nothing changes.
    /// With 2 steps, the first call leaves 1, updates the icon and returns false; the second leaves
    /// 0, calls StopBuff and returns true.
    /// </summary>
    public virtual bool AttackStepWasMade()
	{
        if (!m_Passive && m_StepsCount > 0)
        {
            m_StepsCount--;

            if (m_StepsCount <= 0)
            {
                StopBuff();

                return true;
            }

            if(m_ShowIcon)
            {
                m_Monster.UpdateBuff(this);
            }
        }

        return false;
    }

	/// <summary>
	/// Checks only the time limit, so a buff stopped by StopBuff or by running out of steps is
	/// inactive.
	/// </summary>
	public bool IsActive()
	{
		return m_Duration > 0.0f;
	}

	/// <summary>
	/// Pushes the duration below zero, so IsActive turns false and the next UpdateBuff of a
	/// non-passive buff returns true.
	/// </summary>
	public void StopBuff()
	{
		m_Duration = -0.1f;
	}
	 
	/// <summary>
	/// Overrides undo their effect on m_Monster before calling this, because this sets m_Monster to
	/// null.
	/// </summary>
	protected virtual void BuffWasRemoved()
	{
		m_AssetInfo = null;
		m_Monster = null;
		m_Parent = null;
		m_BattleManager = null;
		m_Creator = null;

		// Set only when m_AutoDestroyAsset was false at the moment the prefab loaded.
		if(m_LoadedInfo != null)
		{
			m_LoadedInfo.ReturnPrefab(this);
			m_LoadedInfo = null;
		}
	}

	public override void ClassWasDeactivated()
	{
		base.ClassWasDeactivated();

		// m_Monster is null if the buff was never applied or was already cleaned up, so the
		// removal steps do not run again after cleanup.
		if(m_Monster != null)
		{
			if(m_ShowIcon)
			{
				m_Monster.BuffWasRemoved(this);
			}

			BuffWasRemoved();
		}
	}

    public Sprite GetIconImage()
    {
        return GesturesIconDataBase.Instance.GetGestureSprite(GetIconName());
    }

	public virtual string GetIconName()
	{
		return m_BuffType.ToString();
	}

    /// <summary>
    /// With null meta, values set beforehand, as in GetStunBuffOneTurn, are kept and only copied
    /// into m_InitialDuration.
    /// </summary>
    public virtual void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta)
	{
		if(meta != null)
		{
			m_AssetInfo = meta.AssetInfo;
			m_BuffType = meta.BufType;

			if (meta.HasParam("duration"))
			{
				m_Duration = meta.GetFloat("duration");
			}
			else
			{
				// With no duration parameter there is no time limit, so only the step count or
				// StopBuff ends the buff.
				m_Duration = float.MaxValue;
			}

			if (meta.HasParam("stepsCount"))
			{
				m_StepsCount = meta.GetInt("stepsCount");
			}
			else
			{
				// A step count of 0 turns off step counting in AttackStepWasMade.
				m_StepsCount = 0;
			}
		}

		m_InitialDuration = m_Duration;
	}

	/// <summary>
	/// These hooks may change the value by reference and return action flags built with GetFlag.
	/// The base versions return 0 and leave the value alone.
	/// </summary>
	public virtual int ApplyBuffsToOutgoingDamage(ref int damage, MonsterOnTheField target)
	{
		return 0;
	}

	public virtual int ApplyBuffsToIncomingDamage(ref int damage, MonsterOnTheField parent, AttackLogic attackLogic)
	{
		return 0;
	}

	public virtual int ApplyBuffsToIncomingHeal(ref int heal, MonsterOnTheField parent)
	{
		return 0;
	}

	/// <summary>
	/// Returns the subclass instance for each BuffType from PrefabManager.GetReusableClass. The
	/// caller must still run InitBuffParams and ApplyToMonster.
	/// </summary>
	public static BuffBase GetBuffByType(BuffType type)
	{
		switch (type)
		{
			case BuffType.AbsorbDamage:
				return PrefabManager.GetReusableClass<BuffAbsorbDamage>();
			case BuffType.ChangeDamageOut:
				return PrefabManager.GetReusableClass<BuffChangeDamageOut>();
			case BuffType.ChangeDamageIn:
				return PrefabManager.GetReusableClass<BuffChangeDamageIn>();
			case BuffType.Stun:
				return PrefabManager.GetReusableClass<BuffStun>();
			case BuffType.Sleep:
				return PrefabManager.GetReusableClass<BuffSleep>();
			case BuffType.Silence:
				return PrefabManager.GetReusableClass<BuffSilence>();
			case BuffType.ChangeCharacteristic:
				return PrefabManager.GetReusableClass<BuffChangeCharacteristic>();
			case BuffType.DamageOverTime:
				return PrefabManager.GetReusableClass<BuffDamageOverTime>();
			case BuffType.RestoreHP:
				return PrefabManager.GetReusableClass<BuffRestoreHP>();
			case BuffType.Provoke:
				return PrefabManager.GetReusableClass<BuffProvoke>();
			case BuffType.CounterAttack:
				return PrefabManager.GetReusableClass<BuffCounterAttack>();
			case BuffType.ImmuneToDmg:
				return PrefabManager.GetReusableClass<BuffImmuneToDmg>();
			case BuffType.ImmuneToBuffs:
				return PrefabManager.GetReusableClass<BuffImmuneToBuffs>();
			case BuffType.ImmuneToDebuffs:
				return PrefabManager.GetReusableClass<BuffImmuneToDebuffs>();
			case BuffType.ReflectDmg:
				return PrefabManager.GetReusableClass<BuffReflectDamage>();
			case BuffType.Unkillable:
				return PrefabManager.GetReusableClass<BuffUnkillable>();
			case BuffType.NoHealing:
				return PrefabManager.GetReusableClass<BuffNoHealing>();
			case BuffType.ChangeGlancingHit:
				return PrefabManager.GetReusableClass<BuffGlancingHit>();
			case BuffType.ChangeCrushingHit:
				return PrefabManager.GetReusableClass<BuffCrushingHit>();
			case BuffType.ChangeSpeedAndEnergy:
				return PrefabManager.GetReusableClass<BuffChangeSpeedAndEnergy>();
			case BuffType.CritResist:
				return PrefabManager.GetReusableClass<BuffCritResist>();
			case BuffType.IncreaseCharacteristicEachMove:
				return PrefabManager.GetReusableClass<BuffCharacteristicEachMove>();
			case BuffType.AdditionalMove:
				return PrefabManager.GetReusableClass<BuffAdditionalMove>();
			case BuffType.BuffBomb:
				return PrefabManager.GetReusableClass<BuffBomb>();
			case BuffType.IgnoreArmor:
				return PrefabManager.GetReusableClass<BuffIgnoreArmor>();
			case BuffType.RuneSetBuffStun:
				return PrefabManager.GetReusableClass<BuffRuneSetBuffStun>();
			case BuffType.RuneSetBuffVampire:
				return PrefabManager.GetReusableClass<BuffRuneSetBuffVampire>();
			case BuffType.RuneSetBuffVengeance:
				return PrefabManager.GetReusableClass<BuffRuneSetBuffVengeance>();
			// Unmapped types log an error and fall back to a plain BuffBase, which does nothing
			// beyond tracking duration and steps.
			default:
				Debug.LogError("Returning Default Buff... Probably a mistake");
				return PrefabManager.GetReusableClass<BuffBase>();
		}
	}

	#endregion

	static PrefabManager.PrefabInfoConstructor ml;

    public static bool IsNeededToShow(BuffType type)
    {
        switch (type)
        {
			case BuffType.ChangeCrushingHit:
			case BuffType.IncreaseCharacteristicEachMove:
            case BuffType.AdditionalMove:
            case BuffType.RuneSetBuffVampire:
            case BuffType.RuneSetBuffStun:
            case BuffType.RuneSetBuffVengeance:
                return false;

            default:
                return true;
        }
    }

	public static bool IsNeededToShow(MonstersManager.Characteristic characteristic)
	{
		switch (characteristic)
		{
			case MonstersManager.Characteristic.CriticalDamage:
			case MonstersManager.Characteristic.EffectResistance:
			case MonstersManager.Characteristic.EffectAccuracy:
			case MonstersManager.Characteristic.Energy:
			case MonstersManager.Characteristic.Hitpoints:
				return false;
			default:
				return true;
		}
	}

    public static bool HasIncDecValues(BuffType type)
    {
        switch (type)
        {
            case BuffType.ChangeDamageOut:
            case BuffType.ChangeDamageIn:
            case BuffType.ChangeCharacteristic:
            case BuffType.ChangeSpeedAndEnergy:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Builds text from the localized "Buff_" + type key without any metadata. Values pass through
    /// RecalculateValue and RoundPercentage. The sign of originalVal only chooses Increases or
    /// Decreases: -20 gives Decreases with the percentage taken from 20. CritResist and
    /// ChangeGlancingHit use a base value of 1. The characteristic defaults to Count and matters
    /// only for ChangeCharacteristic.
    /// </summary>
    public static string GetDefaultBuffDescription(BuffType type, int originalVal = 0, MonstersManager.Characteristic characteristic = MonstersManager.Characteristic.Count)
    {
        string title = "Buff_" + type.ToString();
        switch (type)
        {
            case BuffType.AbsorbDamage:
            case BuffType.ReflectDmg:
                return string.Format(title.LocalizeString(), string.Empty);

			case BuffType.CritResist:
			{
				int difference = HelpMethods.RoundPercentage(BuffChangeCharacteristic.RecalculateValue(1f, type));
				return string.Format(title.LocalizeString(), difference);
			}

			case BuffType.ChangeGlancingHit:
			{
					int difference = HelpMethods.RoundPercentage(BuffChangeCharacteristic.RecalculateValue(1f, type));
					return string.Format(title.LocalizeString(), GetLocalizedChangeText(1f), difference);
			}

			case BuffType.ChangeDamageOut:
			case BuffType.ChangeDamageIn:
			{
				int difference = HelpMethods.RoundPercentage(BuffChangeCharacteristic.RecalculateValue(Mathf.Abs(originalVal), type));
                return string.Format(title.LocalizeString(), GetLocalizedChangeText(originalVal), difference);
			}

            case BuffType.BuffBomb:
                return string.Format(title.LocalizeString(), "Several".LocalizeString());

            // Described as a Speed change using the ChangeCharacteristic text, scaled with the
            // speed constant just as BuffChangeSpeedAndEnergy scales its value.
            case BuffType.ChangeSpeedAndEnergy:
            {
                    characteristic = MonstersManager.Characteristic.Speed;
                    int difference = HelpMethods.RoundPercentage(BuffChangeCharacteristic.RecalculateValue(Mathf.Abs(originalVal), characteristic));
                    return string.Format("Buff_ChangeCharacteristic".LocalizeString(), GetLocalizedChangeText(originalVal), LocalizeHelper.LocalizeCharacteristics(characteristic), difference);
            }

            case BuffType.ChangeCharacteristic:
                {
                    int difference = HelpMethods.RoundPercentage(BuffChangeCharacteristic.RecalculateValue(Mathf.Abs(originalVal), characteristic));
                    return string.Format(title.LocalizeString(), GetLocalizedChangeText(originalVal), LocalizeHelper.LocalizeCharacteristics(characteristic), difference);
                }

            default:
                return title.LocalizeString();
        }
    }

    /// <summary>
    /// Same layout as GetDefaultBuffDescription, but the values come from meta, with "value"
    /// defaulting to 1. AbsorbDamage uses its damage calculator text for the monster. CritResist
    /// and ReflectDmg show the raw value as a percentage without RecalculateValue, and BuffBomb
    /// shows its step count.
    /// </summary>
    public static string GetDescription(AttackLogic.ActionApplyBuff.BuffMeta meta, MyMonster monster)
	{
		string title = "Buff_" + meta.BufType.ToString();
        switch (meta.BufType)
        {
            case BuffType.AbsorbDamage:
                return string.Format(title.LocalizeString(), meta.DamageCalculator.GetLocalization(monster));

            case BuffType.CritResist:
            case BuffType.ReflectDmg:
            {
                    int withPerc = HelpMethods.RoundPercentage(meta.GetFloat("value", 1f));
                    return string.Format(title.LocalizeString(), withPerc);
            }

            case BuffType.ChangeDamageOut:
            case BuffType.ChangeDamageIn:
            case BuffType.ChangeGlancingHit:
		    {
				float originalVal = meta.GetFloat("value", 1f);
				int difference = HelpMethods.RoundPercentage(BuffChangeCharacteristic.RecalculateValue(Mathf.Abs(originalVal), meta.BufType));
				return string.Format(title.LocalizeString(), GetLocalizedChangeText(originalVal), difference);
            }

            case BuffType.BuffBomb:
                return string.Format(title.LocalizeString(), meta.GetInt("stepsCount"));

			case BuffType.ChangeSpeedAndEnergy:
			{
				MonstersManager.Characteristic characteristic = MonstersManager.Characteristic.Speed;
				float originalVal = meta.GetFloat("value", 1f);
				int difference = HelpMethods.RoundPercentage(BuffChangeCharacteristic.RecalculateValue(Mathf.Abs(originalVal), characteristic));
				return string.Format("Buff_ChangeCharacteristic".LocalizeString(), GetLocalizedChangeText(originalVal), LocalizeHelper.LocalizeCharacteristics(characteristic), difference);
			}

            case BuffType.ChangeCharacteristic:
		    {
				MonstersManager.Characteristic characteristic = meta.GetParam("characteristic").ParseEnum<MonstersManager.Characteristic>();
				float originalVal = meta.GetFloat("value", 1f);
				int difference = HelpMethods.RoundPercentage(BuffChangeCharacteristic.RecalculateValue(Mathf.Abs(originalVal), characteristic));
				return string.Format(title.LocalizeString(), GetLocalizedChangeText(originalVal), LocalizeHelper.LocalizeCharacteristics(characteristic), difference);
            }

            default:
                return title.LocalizeString();
        }
    }

    /// <summary>
    /// Only ChangeCharacteristic has reverse text, built from the raw value and the characteristic
    /// parameter. Every other type gets a fixed error string.
    /// </summary>
    public static string GetReverseDescription(AttackLogic.ActionApplyBuff.BuffMeta meta)
    {
        switch (meta.BufType)
        {
            case BuffType.ChangeCharacteristic:
                int withPerc = HelpMethods.RoundPercentage(meta.GetFloat("value", 1f));
                return string.Format("StatIsIncreased".LocalizeString(), meta.GetParam("characteristic").LocalizeString(), withPerc);
        }

        return "WRONG REVERSE BUFF";
    }

    /// <summary>
    /// Turns a flag into a single bit, so enum value 3 gives 8 and flags from several buffs can
    /// share one int.
    /// </summary>
    public static int GetFlag(ActionFlags flag)
    {
        return 1 << (int)flag;
    }

    /// <summary>
    /// Zero counts as a decrease.
    /// </summary>
    public static string GetLocalizedChangeText(float value)
    {
        return (value > 0f ? "Increases" : "Decreases").LocalizeString();
    }

	/// <summary>
	/// Subclasses override this to mark debuffs. Some of them also use it to choose an icon suffix.
	/// </summary>
	public virtual bool IsPositive()
	{
		return true;
	}
}
