/*
 * Registers itself with its monster as a provoke while applied and unregisters on removal. Each
 * update first stops the buff if the source monster is dead, so a non-passive one ends on that
 * same update.
 */
using UnityEngine;
using Game.Main;
using Game.Utils;

public class BuffProvoke : BuffBase
{
    public BuffProvoke()
        : base()
    {

    }

    public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm)
    {
        base.ApplyToMonster(parent, m, bm);

        m_Monster.AddState_Provoke(this);
    }

    public override bool UpdateBuff(float deltaTime)
    {
        if (m_Parent.IsDead())
        {
            StopBuff();
        }

        return base.UpdateBuff(deltaTime);
    }

	protected override void BuffWasRemoved()
	{
		m_Monster.RemoveState_Provoke(this);

		base.BuffWasRemoved();
	}

	public override bool IsPositive()
	{
		return false;
	}
}
