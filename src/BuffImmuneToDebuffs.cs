using UnityEngine;
using Game.Main;
using Game.Utils;
using Game.Common;

public class BuffImmuneToDebuffs : BuffChangeState
{
	public BuffImmuneToDebuffs() : base()
	{
		m_State = MonsterOnTheField.States.ImmuneToDebuffs;
	}
}
