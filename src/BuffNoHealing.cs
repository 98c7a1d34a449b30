/*
 * Debuff that sets every incoming heal to zero and returns the Unhealable flag.
 */
using UnityEngine;
using Game.Main;
using Game.Utils;

public class BuffNoHealing : BuffBase
{

	public BuffNoHealing() : base()
	{
	}

    public override int ApplyBuffsToIncomingHeal(ref int heal, MonsterOnTheField parent)
    {
		heal = 0;

		return GetFlag(ActionFlags.Unhealable);
    }

	public override bool IsPositive()
	{
		return false;
	}
}
