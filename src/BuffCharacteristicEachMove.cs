/*
 * Raises a characteristic each time its own monster attacks, listening through the battle
 * manager's event manager. Each attack adds m_Value and adds it to a running total, so m_Value 5
 * over three attacks adds 15. BuffWasRemoved unsubscribes and subtracts that total in one call.
 */
using UnityEngine;
using Game.Main;
using Game.Utils;

public class BuffCharacteristicEachMove : BuffWithValue
{
	private MonstersManager.Characteristic	m_Characteristic;
	private float							m_AccumulatedValue;

	public BuffCharacteristicEachMove() : base()
	{
	}

	public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm)
	{
		base.ApplyToMonster(parent, m, bm);

		bm.GetEventManager().AddMonsterPerformedAttackListener(MonsterPerformedAttack);

		m_AccumulatedValue = 0f;
	}

    private void MonsterPerformedAttack(MonsterOnTheField mf)
	{
		if(mf == m_Monster)
		{
			m_Monster.AddBuffStat(m_Characteristic, m_Value);

			m_AccumulatedValue += m_Value;
		}
	}

	protected override void BuffWasRemoved()
	{
		m_BattleManager.GetEventManager().RemoveMonsterPerformedAttackListener(MonsterPerformedAttack);

		if(m_AccumulatedValue != 0f)
		{
			m_Monster.RemoveBuffStat(m_Characteristic, m_AccumulatedValue);
		}

		base.BuffWasRemoved();
	}

	public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta)
	{
		base.InitBuffParams(meta);

        m_Characteristic = meta.GetParam("characteristic").ParseEnum<MonstersManager.Characteristic>();
    }
}
