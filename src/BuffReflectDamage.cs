/*
 * Reflects a share of each incoming hit back onto the attacker, then passes the damage on to the
 * base handling unchanged.
 */
using UnityEngine;


public class BuffReflectDamage : BuffBase 
{
	private float m_Value;
	
	public BuffReflectDamage() { }


	public override int ApplyBuffsToIncomingDamage(ref int damage, MonsterOnTheField parent, AttackLogic attackLogic)
	{
		int dmg = HelpMethods.Round(damage * m_Value);
		parent.MonsterWasDamaged(ref dmg);
		
		m_Monster.ShowText(ActionFlags.Reflect);
		
		return base.ApplyBuffsToIncomingDamage(ref damage, parent, attackLogic);
	}


	public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta)
	{
		base.InitBuffParams(meta);
		m_Value = meta.GetFloat("value");
		// Example: a value of 0.5 with a scale of 100 gives m_Value 0.5, so a 40-damage hit
		// reflects 20.
		m_Value *= BasicParams.m_GameConstants.m_Buff_Reflect_Scale * 0.01f;
	}
}
