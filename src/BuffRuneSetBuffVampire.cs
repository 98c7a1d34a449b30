/*
 * Heals the buffed monster by m_StealPercentage of all damage it deals. It uses a battle-wide
 * damage listener that is registered on apply and removed when the buff goes.
 */
using UnityEngine;


//	вампиризм 35% (возвращает 35% от нанесённого урона атакой в хп атакующего)
public class BuffRuneSetBuffVampire : BuffBase
{
	private float m_StealPercentage = 0.35f;
	

	public BuffRuneSetBuffVampire() { }
	
	
	public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm)
	{
		base.ApplyToMonster(parent, m, bm);
		
		m_BattleManager.GetEventManager().AddMonsterDamagedMonsterListener(MonsterDamagedMonster);
	}

	
	private void MonsterDamagedMonster(MonsterOnTheField parent, MonsterOnTheField target, int damage, int flag)
	{
		if (parent == m_Monster)
		{
			// Example: 57 damage times 0.35 gives 19.95 before HelpMethods.Round.
			int steal = HelpMethods.Round(damage * m_StealPercentage);
			parent.MonsterWasHealed(ref steal, true);
		}
	}
	
	
	protected override void BuffWasRemoved()
	{
		m_BattleManager.GetEventManager().RemoveMonsterDamagedMonsterListener(MonsterDamagedMonster);

		base.BuffWasRemoved();
	}
}
