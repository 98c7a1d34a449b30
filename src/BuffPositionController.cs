/*
 * During CustomStart, lifts this object to its monster's mob height on local Y, logging an error
 * when the owner is no buff or has no monster.
 */
using UnityEngine;

public class BuffPositionController : PrefabInfoInitializer
{

	public override void CustomStart()
	{
		base.CustomStart();
		BuffBase buff = m_Info.m_Owner as BuffBase;
		if (buff != null)
		{
			MonsterOnTheField mo = buff.m_Monster;
			if (mo != null)
			{
				m_Transform.localPosition = new Vector3(0.0f, mo.GetMobHeight(), 0.0f);
			}
			else
			{
				Debug.LogError("MO is NULL " + buff);
			}
		}
		else
		{
			Debug.LogError("Owner is not a monster! " + m_Info.m_Owner);
		}
	}

}
