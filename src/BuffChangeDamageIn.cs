/*
 * Scales damage taken by (1 + m_Value), so m_Value -0.2 turns 100 into 80. A negative value
 * therefore counts as positive, and the icon ends in _Inc when incoming damage rises.
 */
using UnityEngine;
using Game.Main;
using Game.Utils;

public class BuffChangeDamageIn : BuffWithValue
{

	public BuffChangeDamageIn() : base()
	{
	}

	public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta)
	{
		base.InitBuffParams(meta);
		m_Value = BuffChangeCharacteristic.RecalculateValue(m_Value, m_BuffType);
	}

	public override int ApplyBuffsToIncomingDamage(ref int damage, MonsterOnTheField parent, AttackLogic attackLogic)
	{
		int flags = base.ApplyBuffsToIncomingDamage(ref damage, parent, attackLogic);

		damage = HelpMethods.Round((1f + m_Value) * damage);

		return flags;
	}

	public override bool IsPositive()
	{
		return m_Value < 0f;
	}

	public override string GetIconName()
	{
        return m_BuffType.ToString() + (!IsPositive() ? "_Inc" : "_Dec");
    }
}
