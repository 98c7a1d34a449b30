/*
 * Adds m_Value, scaled through RecalculateValue for its buff type, to the CrushingHit additional
 * stat while applied. It subtracts the value on removal, before base cleanup clears m_Monster.
 */
using Game.Main;

public class BuffCrushingHit : BuffWithValue
{
	public BuffCrushingHit() : base()
	{
	}

	public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm)
	{
		base.ApplyToMonster(parent, m, bm);

		m_Monster.ChangeAdditionalStatFromBuff(MonsterOnTheField.AdditionalStats.CrushingHit, m_Value);
	}

	protected override void BuffWasRemoved()
	{
		m_Monster.ChangeAdditionalStatFromBuff(MonsterOnTheField.AdditionalStats.CrushingHit, -m_Value);

		base.BuffWasRemoved();
	}

	public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta)
	{
		base.InitBuffParams(meta);

        m_Value = BuffChangeCharacteristic.RecalculateValue(m_Value, m_BuffType);
	}
}
