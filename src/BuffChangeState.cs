/*
 * Gives the monster the state in m_State while the buff is applied; subclasses set m_State in
 * their constructors. The buff counts as negative, and two such buffs match only if their states
 * are equal.
 */
using Game.Main;
using UnityEngine;

public class BuffChangeState : BuffBase
{
    protected MonsterOnTheField.States m_State;

    public BuffChangeState()
        : base()
    {

    }

    public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm)
    {
        base.ApplyToMonster(parent, m, bm);

        m_Monster.AddState(m_State);
    }

	protected override void BuffWasRemoved()
	{
		m_Monster.RemoveState(m_State);

		base.BuffWasRemoved();
	}

	public override bool IsPositive()
	{
		return false;
	}

	public override bool IsTheSame(BuffBase buffBase)
    {
        if (!base.IsTheSame(buffBase))
        {
            return false;
        }

        return m_State == (buffBase as BuffChangeState).m_State;
    }
}
