/*
 * Adds one value to both Speed and Energy while applied and removes it from both on removal.
 * InitBuffParams scales m_Value by the speed constant in percent. Positive changes without an
 * asset get the default speed visual.
 */
using UnityEngine;
using Game.Main;
using Game.Utils;

public class BuffChangeSpeedAndEnergy : BuffWithValue
{

	public BuffChangeSpeedAndEnergy() : base()
	{
	}

	public override void ApplyToMonster(MonsterOnTheField parent, MonsterOnTheField m, BattleManager bm)
	{
		base.ApplyToMonster(parent, m, bm);

		m_Monster.AddBuffStat(MonstersManager.Characteristic.Speed, m_Value);
		m_Monster.AddBuffStat(MonstersManager.Characteristic.Energy, m_Value);
	}

	protected override void BuffWasRemoved()
	{
		m_Monster.RemoveBuffStat(MonstersManager.Characteristic.Speed, m_Value);
		m_Monster.RemoveBuffStat(MonstersManager.Characteristic.Energy, m_Value);

		base.BuffWasRemoved();
	}

	public override void InitBuffParams(AttackLogic.ActionApplyBuff.BuffMeta meta)
	{
		base.InitBuffParams(meta);

		m_Value *= BasicParams.m_GameConstants.m_Buff_SPD_Scale * 0.01f;

        if (m_AssetInfo == null && m_Value > 0f)
        {
            m_AssetInfo = PrefabManager.m_DefaultBuffSpeed;
        }
    }
}
