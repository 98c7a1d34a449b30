/*
 * Scales damage dealt by (1 + m_Value), with m_Value scaled by the ChangeDamageOut constant.
 * m_Value 0.3 turns 100 into 130.
 */
using UnityEngine;
using Game.Main;
using Game.Utils;

public class BuffChangeDamageOut : BuffWithValue
{

	public BuffChangeDamageOut() : base()
	{
	}

	public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta)
	{
		base.InitBuffParams(meta);
        m_Value = BuffChangeCharacteristic.RecalculateValue(m_Value, m_BuffType);
	}

    public override int ApplyBuffsToOutgoingDamage(ref int damage, MonsterOnTheField target)
    {
		int flags = base.ApplyBuffsToOutgoingDamage(ref damage, target);

		damage = HelpMethods.Round((1f + m_Value) * damage);

		return flags;
    }
}
