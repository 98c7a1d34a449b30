/*
 * Base for buffs that carry a signed value. A missing "value" defaults to 1, and the sign decides
 * IsPositive, the icon suffix and sameness.
 */
using UnityEngine;


public class BuffWithValue : BuffBase
{
	protected float m_Value;
	
	
	public BuffWithValue() { }


	public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta) 
	{
		base.InitBuffParams(meta);
		m_Value = meta.HasParam("value") ? meta.GetFloat("value") : 1;
	}
	
	
	public override bool IsPositive() 
	{
		// Zero counts as not positive, so it gets the "_Dec" icon.
		return m_Value > 0;
	}
	
	
	public override string GetIconName()
	{
		return base.GetIconName() + (IsPositive() ? "_Inc" : "_Dec");
	}
	
	
	public override bool IsTheSame(BuffBase buffBase)
	{
		if (!base.IsTheSame(buffBase))
		{
			return false;
		}

		return IsPositive() == buffBase.IsPositive();
	}

}
