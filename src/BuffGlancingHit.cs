/*
 * Adds the scaled m_Value to the GlancingHit additional stat while applied and removes it
 * afterwards. A negative value counts as positive, and the icon uses the plain type name.
 */
using UnityEngine;
using Game.Main;
using Game.Utils;

public class BuffGlancingHit : BuffWithValue
{
	public BuffGlancingHit() : base()
	{
	}

	public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm)
	{
		base.ApplyToMonster(parent, m, bm);

		m_Monster.ChangeAdditionalStatFromBuff(MonsterOnTheField.AdditionalStats.GlancingHit, m_Value);
	}

	protected override void BuffWasRemoved()
	{
		m_Monster.ChangeAdditionalStatFromBuff(MonsterOnTheField.AdditionalStats.GlancingHit, -m_Value);

		base.BuffWasRemoved();
	}

	public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta)
	{
		base.InitBuffParams(meta);

		m_Value = BuffChangeCharacteristic.RecalculateValue(m_Value, m_BuffType);
	}

	public override bool IsPositive()
	{
		return m_Value < 0f;
	}

    public override string GetIconName()
    {
		return m_BuffType.ToString();
	}
}
