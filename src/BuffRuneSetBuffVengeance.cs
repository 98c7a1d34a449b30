/*
 * On an incoming hit, may strike back. The roll must be under m_Probability, the attacker must not
 * itself be counter-attacking, and the buffed monster must be able to attack.
 */
using UnityEngine;

//	15%-шанс атаковать противника при получении урона
public class BuffRuneSetBuffVengeance : BuffCounterAttack
{
	private int m_CounterIndex;
	private int m_Probability = 15;
	

	public BuffRuneSetBuffVengeance() { }


	public override int ApplyBuffsToIncomingDamage(ref int damage, MonsterOnTheField parent, AttackLogic attackLogic)
	{
		if (!parent.WasCounterAttacking() && HelpMethods.GetRandom() < m_Probability && m_Monster.CanPerformAttack() && m_CounterIndex != attackLogic.m_AttackIndex)
		{
			// Storing the attack index allows at most one counter per attack, even if that attack
			// lands several hits.
			m_CounterIndex = attackLogic.m_AttackIndex;
			// The provoke, with the attacker as its source, exists only for the duration of
			// PerformCounterAttack.
			BuffProvoke provoke = BuffBase.GetBuffByType(BuffType.Provoke) as BuffProvoke;
			provoke.ApplyToMonster(parent, m_Monster, m_BattleManager);

			m_Monster.PerformCounterAttack(m_BattleManager);
			provoke.StopBuff();
		}

		return base.ApplyBuffsToIncomingDamage(ref damage, parent, attackLogic);
	}
}
