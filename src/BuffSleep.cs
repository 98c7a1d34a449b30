/*
 * Sleep state that ends on the first hit with nonzero damage; a zero-damage hit keeps the monster
 * asleep.
 */
using UnityEngine;


public class BuffSleep : BuffChangeState
{
	public BuffSleep()
	{
		m_State = MonsterOnTheField.States.Sleep;
	}


	public override int ApplyBuffsToIncomingDamage(ref int damage, MonsterOnTheField parent, AttackLogic attackLogic)
	{
		if (damage != 0)
		{
			StopBuff();
		}
		
		return base.ApplyBuffsToIncomingDamage(ref damage, parent, attackLogic);
	}

}
