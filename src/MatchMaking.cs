/*
 * Builds an arena enemy army scaled to the player's rating: one hero for each slot of the player's
 * team, each wearing six upgraded runes. The rating picks a 500-wide band that fixes two hero
 * grades, two upgrade counts, and the rune quality and grade. The position inside the band sets
 * how often the higher values are chosen.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Main;

public class MatchMaking
{
	//------------------------------------------------------------------------------

	// Need create enemy team with army which is not much stronger or not much weaker then player ones
	public static void PrepareArenaEnemy(GameManager manager, MyMonster[] army, int rating)
	{
		int heroGrade1;
		int heroGrade2;
		int upgrades1;
		int upgrades2;
		float heroesPercent;
		GeneralQuality gQuality = GeneralQuality.Common;
		int gGrade;

		if (rating < 500)
		{
			heroGrade1 = 2;
			heroGrade2 = 2;
			upgrades1 = 0;
			upgrades2 = 3;
			// heroesPercent is how far through the band the rating lies, from 0 to just under 1,
			// and serves as the chance of picking the higher grade or upgrade count.
			heroesPercent = rating / 500f;
			gGrade = 1;
		}
		else if (rating < 1000)
		{
			heroGrade1 = 2;
			heroGrade2 = 3;
			upgrades1 = 3;
			upgrades2 = 6;
			heroesPercent = (rating - 500) / 500f;
			gGrade = 2;
		}
		else if (rating < 1500)
		{
			heroGrade1 = 3;
			heroGrade2 = 4;
			upgrades1 = 6;
			upgrades2 = 9;
			heroesPercent = (rating - 1000) / 500f;
			gQuality = GeneralQuality.Magic;
			gGrade = 3;
		}
		else if (rating < 2000)
		{
			heroGrade1 = 4;
			heroGrade2 = 5;
			upgrades1 = 9;
			upgrades2 = 12;
			heroesPercent = (rating - 1500) / 500f;
			gQuality = GeneralQuality.Rare;
			gGrade = 4;
		}
		else if (rating < 2500)
		{
			heroGrade1 = 5;
			heroGrade2 = 6;
			upgrades1 = 12;
			upgrades2 = 15;
			heroesPercent = (rating - 2000) / 500f;
			gQuality = GeneralQuality.Epic;
			gGrade = 5;
		}
		else if (rating < 3000)
		{
			heroGrade1 = 6;
			heroGrade2 = 6;
			upgrades1 = 15;
			upgrades2 = 15;
			heroesPercent = 1f;
			gQuality = GeneralQuality.Legendary;
			gGrade = 6;
		}
		else
		{
			heroGrade1 = 7;		// + missing grade
			heroGrade2 = 7;		// + missing grade
			upgrades1 = 15;
			upgrades2 = 15;
			heroesPercent = 1f;
			gQuality = GeneralQuality.Legendary;
			gGrade = 6;
		}

		// army is filled at the same indices as the player's team, so it must be at least as long
		// as that team.
		List<MonsterOnTheField> team = manager.GetBattleManager().GetMyTeamMonsters();
		// Create heroes
		for (int i = 0; i < team.Count; i++)
		{
			int heroGrade = Random.value < heroesPercent ? heroGrade2 : heroGrade1;
			// Grade 7 is clamped to 6 for the level lookup, while GetRandomMonster still receives
			// the unclamped grade.
			int grade = Mathf.Min(heroGrade, 6);
			int maxLevel = MonstersManager.GetMaxLevelForGrade(grade);
			int level = maxLevel;
			// E.g. rating 1200 gives heroesPercent 0.4, so 60% of the time the level is Round((0.5
			// * 0.6 + 0.4) * maxLevel) = Round(0.7 * maxLevel); at rating 0 it is about half the
			// maximum.
			if(Random.value > heroesPercent)
				level = HelpMethods.Round((0.5f * (1 - heroesPercent) + heroesPercent) * maxLevel);
			Monster monster = MonstersManager.GetRandomMonster(i, heroGrade);
			// A hero's natural grade can raise the grade above the rolled one.
			grade = Mathf.Max(grade, monster.m_Params.Params.m_NaturalGrade);
			MyMonster myMonster = MyMonster.CreateMonster(monster, grade, level);
			army[i] = myMonster;
			// Create runes

			if (team[i] != null)
			{
				for (int j = 1; j <= 6; j++)
				{
					int upgrades = Random.value < heroesPercent ? upgrades2 : upgrades1;
					Rune originalRune = team[i].m_MyMonster.GetRune(j);
					// Each rune copies the type of the player's rune in the same slot, falling
					// back to Endurance when that slot has no rune.
					Rune newRune = Rune.GenerateRune(gQuality, gGrade, j, originalRune != null ? originalRune.RuneType : RuneType.Endurance);
					myMonster.PutOnRune(newRune, true);
					// Upgrades are applied after the rune has been put on the hero.
					for (int k = 0; k < upgrades; k++)
						newRune.LevelUpRuneConfirmed();
				}
			}
			else
			{
				for (int j = 1; j <= 6; j++)
				{
					int upgrades = Random.value < heroesPercent ? upgrades2 : upgrades1;
					Rune rune = Rune.GenerateRune(gQuality, gGrade, j, RuneType.Endurance);
					myMonster.PutOnRune(rune, true);
					for (int k = 0; k < upgrades; k++)
						rune.LevelUpRuneConfirmed();
				}
			}
		}
	}
}
