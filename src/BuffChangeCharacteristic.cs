/*
 * Changes one monster characteristic by a scaled value while the buff is applied. InitBuffParams
 * reads the characteristic, scales m_Value, and picks a default visual for positive Attack, Speed
 * or Defense changes. ApplyToMonster adds the stat bonus, and BuffWasRemoved removes the same
 * amount. The static RecalculateValue overloads turn raw values into fractions scaled by game
 * constants; other buff classes and the descriptions in BuffBase use them too.
 */
using Game.Main;
using Game.Utils;
using Game.Utils.Strings;
using UnityEngine;

public class BuffChangeCharacteristic : BuffWithValue
{
	private MonstersManager.Characteristic m_Characteristic;

	public BuffChangeCharacteristic() : base()
	{
	}

	public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm)
	{
		base.ApplyToMonster(parent, m, bm);

		m_Monster.AddBuffStat(m_Characteristic, m_Value);
	}

	protected override void BuffWasRemoved()
	{
		// Runs before base cleanup, which clears m_Monster.
		m_Monster.RemoveBuffStat(m_Characteristic, m_Value);

		base.BuffWasRemoved();
	}

    /// <summary>
    /// Scales by a game constant given in percent. A value of 30 with an attack scale of 50 gives
    /// 30 * 50 * 0.01 = 15. Characteristics without a case pass through unchanged.
    /// </summary>
    public static float RecalculateValue(float value, MonstersManager.Characteristic characteristic)
    {
        switch (characteristic)
        {
            case MonstersManager.Characteristic.Attack:
                return value * BasicParams.m_GameConstants.m_Buff_ATK_Scale * 0.01f;

            case MonstersManager.Characteristic.Defense:
                return value * BasicParams.m_GameConstants.m_Buff_DEF_Scale * 0.01f;

            case MonstersManager.Characteristic.Speed:
            case MonstersManager.Characteristic.Energy:
                return value * BasicParams.m_GameConstants.m_Buff_SPD_Scale * 0.01f;

            case MonstersManager.Characteristic.CriticalRating:
                return value * BasicParams.m_GameConstants.m_Buff_CRIR_Scale * 0.01f;

            default:
                return value;
        }
    }

    /// <summary>
    /// Same scaling, keyed by buff type. Types without a case pass through unchanged.
    /// </summary>
    public static float RecalculateValue(float value, BuffType buff)
    {
        switch (buff)
        {
            case BuffType.ChangeDamageOut:
                return value * BasicParams.m_GameConstants.m_DMG_Out * 0.01f;

            case BuffType.ChangeDamageIn:
                return value * BasicParams.m_GameConstants.m_DMG_In * 0.01f;

            case BuffType.ChangeCrushingHit:
                return value * BasicParams.m_GameConstants.m_Buff_Crush_Scale * 0.01f;

            case BuffType.ChangeGlancingHit:
                return value * BasicParams.m_GameConstants.m_Buff_Weak_Scale * 0.01f;

            case BuffType.CritResist:
                return value * BasicParams.m_GameConstants.m_Buff_m_Buff_CRI_Resist_Scale * 0.01f;

            default:
                return value;
        }
    }

    public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta)
	{
		base.InitBuffParams(meta);

        m_Characteristic = meta.GetParam("characteristic").ParseEnum<MonstersManager.Characteristic>();

        m_Value = RecalculateValue(m_Value, m_Characteristic);

        // Default visuals are given only to increases when meta supplied no asset. Decreases and
        // other characteristics stay without one.
        if (m_AssetInfo == null && m_Value > 0f)
        {
            switch (m_Characteristic)
            {
                case MonstersManager.Characteristic.Attack:
                    m_AssetInfo = PrefabManager.m_DefaultBuffPower;
                    break;

                case MonstersManager.Characteristic.Speed:
                    m_AssetInfo = PrefabManager.m_DefaultBuffSpeed;
                    break;

                case MonstersManager.Characteristic.Defense:
                    m_AssetInfo = PrefabManager.m_DefaultBuffShield;
                    break;
            }
        }
    }

    public override string GetIconName()
    {
		return StringBuffer.GetStringFromEnum(m_Characteristic) + (IsPositive() ? "_Inc" : "_Dec");
	}

    /// <summary>
    /// Two buffs match only if their characteristic also matches, so an attack change and a defense
    /// change stay separate.
    /// </summary>
    public override bool IsTheSame(BuffBase buffBase)
    {
        if(!base.IsTheSame(buffBase))
        {
            return false;
        }

        BuffChangeCharacteristic buff = buffBase as BuffChangeCharacteristic;

        return m_Characteristic == buff.m_Characteristic;
    }
}
