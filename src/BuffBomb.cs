/*
 * Bomb debuff that deals rounded GetDamage from its source to its target when exactly one step
 * remains.
 */
using UnityEngine;
using Game.Main;
using Game.Utils;

public class BuffBomb : BuffWithDamageCalculator
{
	public BuffBomb() : base()
	{
	}

	public override void AttackStepStarting()
	{
		base.AttackStepStarting();

		if(m_StepsCount == 1)
		{
			int damage = HelpMethods.Round(GetDamage(m_Parent, m_Monster));
			m_Monster.MonsterWasDamaged(ref damage);
		}
	}
}
