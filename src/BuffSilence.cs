/*
 * Puts the monster into the Silence state through BuffChangeState.
 */
using UnityEngine;


public class BuffSilence : BuffChangeState
{
	public BuffSilence()
	{
		m_State = MonsterOnTheField.States.Silence;
	}
}
