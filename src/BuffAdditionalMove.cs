/*
 * Grants an extra move: while active it listens for damage events, and when the buffed monster
 * deals damage whose flags share a bit with the configured flag, that monster's attack bar is
 * filled at once.
 */
using UnityEngine;

public class BuffAdditionalMove : BuffBase {

	int m_Flag;

	public BuffAdditionalMove() {
		
	}

	public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm) { 
        base.ApplyToMonster(parent, m, bm);

		m_BattleManager.GetEventManager().AddMonsterDamagedMonsterListener(MonsterDamagedMonster);

	}

	void MonsterDamagedMonster(MonsterOnTheField parent, MonsterOnTheField target, int damage, int flag) {
		if (parent == m_Monster && (flag & m_Flag) != 0) {
			m_Monster.ChargeAttackBarFully();
		}
	}

	protected override void BuffWasRemoved() {

		// The listener is dropped here so a stopped buff no longer refills the bar.
		m_BattleManager.GetEventManager().RemoveMonsterDamagedMonsterListener(MonsterDamagedMonster);

		base.BuffWasRemoved();

	}

	public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta) {
		base.InitBuffParams(meta);
		m_Flag = meta.GetInt("flag");
	}

}
