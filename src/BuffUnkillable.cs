/*
 * Puts the monster into the Unkillable state through BuffChangeState.
 */
using UnityEngine;


public class BuffUnkillable : BuffChangeState
{
	public BuffUnkillable()
	{
		m_State = MonsterOnTheField.States.Unkillable;
	}
}
