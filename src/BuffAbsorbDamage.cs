/*
 * Shields a monster: applying it stores an absorb pool, each incoming hit drains the pool before
 * any damage passes through, and the buff stops once the pool reaches zero.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class BuffAbsorbDamage : BuffWithDamageCalculator {

	int m_AbsorbValue;

	public BuffAbsorbDamage() {
		
	}

	public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm) { 
        base.ApplyToMonster(parent, m, bm);

		m_AbsorbValue = (int)(GetDamage(parent, m) * BasicParams.m_GameConstants.m_DMG_Attack);

	}

	public override int ApplyBuffsToIncomingDamage(ref int damage, MonsterOnTheField parent, AttackLogic attackLogic) {

		int flags = base.ApplyBuffsToIncomingDamage(ref damage, parent, attackLogic);

		// Example: pool 50 and a hit of 30 leaves pool 20 and damage 0; a hit of 80 passes 30
		// through and empties the pool.
		if (m_AbsorbValue >= damage) {
			m_AbsorbValue -= damage;
			flags |= GetFlag(ActionFlags.Absorb);
			damage = 0;
		} else {
			damage = damage - m_AbsorbValue;
			m_AbsorbValue = 0;
		}

		if (m_AbsorbValue == 0) {
			StopBuff();
		}

		return flags;

	}

	public override void TryToUpdateDuration(BuffBase buff) { 
		
        base.TryToUpdateDuration(buff);
		// Refreshing keeps the larger of the two pools rather than adding them.
		m_AbsorbValue = Mathf.Max(m_AbsorbValue, (buff as BuffAbsorbDamage).m_AbsorbValue);

    }

}
