/*
 * Lowers Defense by 1 through a buff stat, on top of the inherited characteristic change, and
 * restores it on removal.
 */
using Game.Utils.Strings;

public class BuffIgnoreArmor : BuffChangeCharacteristic
{
	public BuffIgnoreArmor()
		: base()
	{
	}

    public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm)
    {
        base.ApplyToMonster(parent, m, bm);

        m_Monster.AddBuffStat(MonstersManager.Characteristic.Defense, -1f);
    }

    protected override void BuffWasRemoved()
    {
        m_Monster.RemoveBuffStat(MonstersManager.Characteristic.Defense, -1f);

        base.BuffWasRemoved();
    }

	/// <summary>
	/// Only the buff type is read from meta. The base initialisation is not called.
	/// </summary>
	public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta)
	{
		m_BuffType = meta.BufType;
	}
}
