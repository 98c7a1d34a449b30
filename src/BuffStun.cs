/*
 * Stun state that falls back to the default stun asset when none is configured, with
 * m_AutoDestroyAsset turned off.
 */
using UnityEngine;


public class BuffStun : BuffChangeState
{
	public BuffStun()
	{
		m_State = MonsterOnTheField.States.Stun;
		m_AutoDestroyAsset = false;
	}


	public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta) 
	{
		base.InitBuffParams(meta);

		if (m_AssetInfo == null)
		{
			m_AssetInfo = PrefabManager.m_DefaultStun;
		}
	}

	
	public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm)
	{
		if (m.HasVisualAssets())
		{
			// The scale is the HP bar height times the monster's vertical scale. It is set before
			// the base call so that it is already in place when the base applies the buff.
			m_AssetInfo.m_Scale = m.m_Animation.GetHPBarHeight() * m.m_Animation.m_Transform.localScale.y;
		}
		
		base.ApplyToMonster(parent, m, bm);
	}
}
