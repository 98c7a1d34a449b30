/*
 * Base for buffs whose strength comes from a damage calculator. InitBuffParams replaces the
 * default instance with the one from the meta, and subclasses read it through GetDamage.
 */
using UnityEngine;


public class BuffWithDamageCalculator : BuffBase
{
	private DamageCalculator m_DamageCalculator = new DamageCalculator();


	public BuffWithDamageCalculator() { }


	protected int GetDamage(MonsterOnTheField parent, MonsterOnTheField target)
	{
		return m_DamageCalculator.GetDamage(parent, target);
	}


	public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta) 
	{
		base.InitBuffParams(meta);

		m_DamageCalculator = meta.DamageCalculator;
		if (m_DamageCalculator == null)
		{
			Debug.LogError("NO Damage calculator where it's necessary!");
		}
	}
}
