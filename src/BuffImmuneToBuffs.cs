/*
 * Change-state buff that gives its monster the ImmuneToBuffs state.
 */
using UnityEngine;

public class BuffImmuneToBuffs : BuffChangeState
{
	public BuffImmuneToBuffs() : base()
	{
		m_State = MonsterOnTheField.States.ImmuneToBuffs;
	}
}
