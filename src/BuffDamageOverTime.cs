/*
 * Damage over time debuff. The per-step damage is computed once at application from GetDamage of
 * source against target, scaled by the damage constant in percent, then dealt at the start of each
 * step. Copies can stack.
 */
using UnityEngine;
using Game.Main;
using Game.Utils;

public class BuffDamageOverTime : BuffWithDamageCalculator
{
	private int m_Damage;

	public BuffDamageOverTime() : base()
	{
	}

	public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm)
	{
		base.ApplyToMonster(parent, m, bm);

		m_Damage = HelpMethods.Round(GetDamage(m_Parent, m_Monster) * BasicParams.m_GameConstants.m_Buff_DMG_Scale * 0.01f);
	}

	public override void AttackStepStarting()
	{
		base.AttackStepStarting();

		int damage = m_Damage;


		m_Monster.MonsterWasDamaged(ref damage);
	}

	public override bool IsPositive()
	{
		return false;
	}

	public override bool CanStack()
	{
		return true;
	}
}
