/*
 * Heals the buffed monster at the start of each attack step by an amount worked out once when the
 * buff is applied.
 */
using UnityEngine;


public class BuffRestoreHP : BuffWithDamageCalculator
{
	private int m_Heal;


	public BuffRestoreHP() { }
	
	
	public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm)
	{
		base.ApplyToMonster(parent, m, bm);

		// The damage calculator result is scaled by the heal constant as a percent and then
		// stored, so every step heals the same amount.
		m_Heal = HelpMethods.Round(GetDamage(m_Parent, m_Monster) * BasicParams.m_GameConstants.m_Buff_Heal_Scale * 0.01f);
	}


	public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta)
	{
		base.InitBuffParams(meta);

		if (m_AssetInfo == null)
		{
			m_AssetInfo = PrefabManager.m_DefaultBuffHP;
		}
	}
	
	
	public override void AttackStepStarting()
	{
		base.AttackStepStarting();

		int heal = m_Heal;
		m_Monster.MonsterWasHealed(ref heal, true);
	}
}
