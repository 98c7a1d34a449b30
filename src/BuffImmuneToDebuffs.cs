/*
 * Change-state buff that gives its monster the ImmuneToDebuffs state.
 */
using UnityEngine;
using Game.Main;
using Game.Utils;

public class BuffImmuneToDebuffs : BuffChangeState
{
	public BuffImmuneToDebuffs() : base()
	{
		m_State = MonsterOnTheField.States.ImmuneToDebuffs;
	}
}
