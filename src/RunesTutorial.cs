/*
 * Static steps of the runes tutorial: the give-rune step grants magic, finds the first monster
 * with an empty rune slot, and generates, adds and shows a rune using that slot index; the engrave
 * step reuses the monster and rune it stored, so it must run after it; the power-up step only
 * hands off to the GUI manager.
 */
using UnityEngine;

using UnityEngine.Events;
using System.Collections.Generic;
public class RunesTutorial  {

	public const string LocationName = "Location 01";
	public const int StageNum = 4;
	public const DungeonsManager.Difficulty Difficulty = DungeonsManager.Difficulty.Normal;
	public const int ResourcesToGive = 5000;

	public static void StartTutorialGiveRune(PlayerInfo playerInfo,UnityAction closeCallback)
	{
		playerInfo.AddMagic(ResourcesToGive);
		
		List<MyMonster> list = playerInfo.m_SortedListOfMonsters;
		int ignoreIndex = -1;

		for(int i = 0; i < list.Count; i++)
		{
			if(list[i] != null)
			{
				for(int j = (int)RuneSlot.First; j <= (int)RuneSlot.Sixth; j++)
				{
					Game.Main.Rune rune = list[i].GetRune(j);

					if(rune == null)
					{
						// Remembered for the engrave step.
						m_MonsterWithoutARune = list[i];
						ignoreIndex = j;
						break;
					}
				}
			}

			if(ignoreIndex > 0)
			{
				break;
			}
		}

		// No monster has an empty slot, so the tutorial step closes right away.
		if(ignoreIndex < 0)
		{
			Debug.LogError("SOmething went wrong with RUnes Tutorial");
			closeCallback();
		}
		else
		{
			m_Rune = Game.Main.Rune.GenerateRune(GeneralQuality.Magic,3,ignoreIndex,RuneType.Endurance);
			playerInfo.AddRuneFromOutside(m_Rune);
			playerInfo.GetGameManager().GetGUIMan().ShowRuneDrop(m_Rune,closeCallback,false);
		}
	}

	static MyMonster m_MonsterWithoutARune;
	static Game.Main.Rune m_Rune;
	public static void StartTutorialEngrave(PlayerInfo playerInfo,UnityAction closeCallback)
	{

		// Also hit when the give-rune step never ran or found no free slot.
		if(m_MonsterWithoutARune == null || m_Rune == null)
		{
			Debug.LogError("Error with Rune tut " + m_MonsterWithoutARune + " > " + m_Rune);
			closeCallback();
		}
		else
		{
			FENNOVO.GUIMan man = playerInfo.GetGameManager().GetGUIMan();
			man.PrepareRuneEngraveTutorial(closeCallback,m_MonsterWithoutARune,m_Rune);
		}

	}

	public static void StartTutorialPowerUp(PlayerInfo playerInfo,UnityAction closeCallback)
	{
		FENNOVO.GUIMan man = playerInfo.GetGameManager().GetGUIMan();
		man.PrepareRuneUpgradeTutorial(closeCallback);
	}
}
