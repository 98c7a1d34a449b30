/*
 * Listens to every damage event in the battle while the buff is active. When the buffed monster
 * deals a hit and a random roll is below m_Probability, it applies a one-turn stun to the target.
 * The listener is added in ApplyToMonster and removed in BuffWasRemoved.
 */
using UnityEngine;


//	25% шанс застанить противника на 1 атаку при ударе
public class BuffRuneSetBuffStun : BuffBase
{
	private int m_Probability = 25;
	
	
	public BuffRuneSetBuffStun() { }
	
	
	public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm)
	{
		base.ApplyToMonster(parent, m, bm);
		
		m_BattleManager.GetEventManager().AddMonsterDamagedMonsterListener(MonsterDamagedMonster);
	}
	
	
	private void MonsterDamagedMonster(MonsterOnTheField parent, MonsterOnTheField target, int damage, int flag)
	{
		// The event also fires for hits by other monsters, so only hits by the buffed monster can
		// trigger the stun.
		if (parent == m_Monster && HelpMethods.GetRandom() < m_Probability)
		{
			BuffBase buff = BuffBase.GetStunBuffOneTurn();
			
			buff.m_ShowIcon = true;
			buff.ApplyToMonster(parent, target, parent.GetBattleManager());
		}
	}
	
	
	protected override void BuffWasRemoved()
	{
		m_BattleManager.GetEventManager().RemoveMonsterDamagedMonsterListener(MonsterDamagedMonster);
		
		base.BuffWasRemoved();
	}
}
