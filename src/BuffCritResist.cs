/*
 * Raises the CritResist additional stat by m_Value, scaled by the crit resist constant in percent,
 * and subtracts the same amount on removal. The icon uses the plain type name.
 */
using Game.Main;
using UnityEngine;

public class BuffCritResist : BuffWithValue
{

	public BuffCritResist() : base()
	{
	}

	public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm)
	{
		base.ApplyToMonster(parent, m, bm);

		m_Monster.ChangeAdditionalStatFromBuff(MonsterOnTheField.AdditionalStats.CritResist, m_Value);
	}

	protected override void BuffWasRemoved()
	{
		m_Monster.ChangeAdditionalStatFromBuff(MonsterOnTheField.AdditionalStats.CritResist, -m_Value);

		base.BuffWasRemoved();
	}

	public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta)
	{
		base.InitBuffParams(meta);

		m_Value *= BasicParams.m_GameConstants.m_Buff_m_Buff_CRI_Resist_Scale * 0.01f;
	}

    public override string GetIconName()
    {
		return m_BuffType.ToString();
	}
}
