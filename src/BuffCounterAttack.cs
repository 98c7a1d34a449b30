/*
 * Lets the carrier strike back when hit. A counter happens only if the attacker is not counter
 * attacking itself, a GetRandom() roll is below m_Probability (100 when unset), the carrier can
 * attack, and this attack index was not countered already.
 */
using UnityEngine;
using Game.Main;
using Game.Utils;

public class BuffCounterAttack : BuffBase
{
	private int m_Probability;
	private int m_CounterIndex;

	public BuffCounterAttack() : base()
	{

	}

	public override int ApplyBuffsToIncomingDamage(ref int damage, MonsterOnTheField parent, AttackLogic attackLogic)
    {
		if (!parent.WasCounterAttacking() &&
            HelpMethods.GetRandom() < m_Probability &&
            m_Monster.CanPerformAttack() &&
            m_CounterIndex != attackLogic.m_AttackIndex)
		{
            // Stored so that repeated hits within one attack trigger a single counter.
            m_CounterIndex = attackLogic.m_AttackIndex;

			BuffProvoke provokeBuff =  BuffBase.GetBuffByType(BuffType.Provoke) as BuffProvoke;
			provokeBuff.ApplyToMonster(parent, m_Monster, m_BattleManager);
			m_Monster.PerformCounterAttack(m_BattleManager);
			// A provoke buff tied to the attacker is applied for the counter attack and then
			// stopped.
			provokeBuff.StopBuff();
		}

		return base.ApplyBuffsToIncomingDamage(ref damage, parent, attackLogic);
    }

    public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta)
	{
		base.InitBuffParams(meta);

		m_Probability = meta.HasParam("probability") ? meta.GetInt("probability") : 100;
	}
}
