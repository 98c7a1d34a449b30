/*
 * Sets the ImmuneToDmg state and zeroes every incoming hit, returning the Invulnerable flag
 * instead of running base handling.
 */
using Game.Main;

public class BuffImmuneToDmg : BuffChangeState
{
	public BuffImmuneToDmg()
		: base()
	{
		m_State = MonsterOnTheField.States.ImmuneToDmg;
	}

    public override int ApplyBuffsToIncomingDamage(ref int damage, MonsterOnTheField parent, AttackLogic attackLogic)
	{
		damage = 0;
       
		return GetFlag(ActionFlags.Invulnerable);
	}
}
