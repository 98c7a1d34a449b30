/*
 * Runs an automated round-robin of two-hero teams. For each enabled grade it lists every unordered
 * pair of distinct heroes whose element is enabled, then fights every pair against every pair,
 * itself included, BATTLES times each. InitGame builds the lists and places the first battle. When
 * a match ends, MatchIsOverPrivate stores the winning side. CleanAfterBattleComplete then adds the
 * result to both the pair tally and each hero's tally, and MakeNextArmies advances the indices and
 * places the next armies. The run moves grade by grade through m_Grades and stops when no enabled
 * grade is left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class GameManagerAnalyser : GameManager
{
    private bool m_Playing = false;
    /// <summary>
    /// Index i enables grade i + 1; the grade advance in MakeNextArmies relies on this offset.
    /// </summary>
    private bool[] m_Grades = new bool[6];
    /// <summary>
    /// Indexed by the integer value of a hero's element type; heroes whose flag is false are left
    /// out of every pair.
    /// </summary>
    private bool[] m_ElementTypes = new bool[6];
	private const int HERO_TABLE_OFFSET = 7;

	private bool m_PrefabsAreReady = false;

	/// <summary>
	/// One button per grade and per element switches it on or off; once the prefabs are ready and a grade
	/// and an element are on, Start begins the run with the grades and elements switched on.
	/// </summary>
	void OnGUI()
	{
		if (m_Playing)
			return;
		const float height = 50;
		const float width = 100;
		Rect but = new Rect(0, 0, width, height);
		for (int i = 0; i < m_Grades.Length; i++)
		{
			if (GUI.Button(but, "Grade " + (i + 1) + (m_Grades[i] ? " ON" : " OFF")))
				m_Grades[i] = !m_Grades[i];
			but.x += but.width;
		}
		but.x = 0;
		but.y += but.height;
		for (int i = 0; i < m_ElementTypes.Length; i++)
		{
			if (GUI.Button(but, (ElementType)i + (m_ElementTypes[i] ? " ON" : " OFF")))
				m_ElementTypes[i] = !m_ElementTypes[i];
			but.x += but.width;
		}
		but.x = 0;
		but.y += but.height;
		if (m_PrefabsAreReady && Array.IndexOf(m_Grades, true) >= 0 && Array.IndexOf(m_ElementTypes, true) >= 0 && GUI.Button(but, "Start"))
		{
			m_Playing = true;
			InitGame();
		}
	}

	private float m_BattleStartTime = 0;
	private int m_TeamWon = 0;
	protected override void MatchIsOverPrivate(int teamWon, bool countWaves = true, bool gaveUp = false)
	{
		base.MatchIsOverPrivate(teamWon, countWaves, false);

		m_Timer = 1;
		// Read in CleanAfterBattleComplete to decide the outcome; any value other than 0 counts as
		// a loss for team 0.
		m_TeamWon = teamWon;
		m_GameMode = GameMode.CleaningAfterBattle;

		Debug.LogWarning("Match duration: " + (Time.realtimeSinceStartup - m_BattleStartTime));
	}

	/// <summary>
	/// Win and loss tally either for a pair of heroes, with Name as "name1;name2", or, through the
	/// one-name constructor, for a single hero.
	/// </summary>
	public class BattlesResults
	{
		public string Name1;
		public string Name2;
		public string Name;
		public int Wins;
		public int Loses;

		public BattlesResults(string name1, string name2)
		{
			Name = name1 + ";" + name2;
			Name1 = name1;
			Name2 = name2;
		}

		public BattlesResults(string name)
		{
			Name = name;
			Name1 = name;
			Name2 = name;
		}
	}

	/// <summary>
	/// Per grade, the list of pairs in creation order; m_Current1 and m_Current2 index into it.
	/// </summary>
	private Dictionary<int, List<BattlesResults>> m_Battles;
	/// <summary>
	/// Per grade, each hero's tally keyed by hero name, summed over every battle the hero took part
	/// in.
	/// </summary>
	private Dictionary<int, Dictionary<string, BattlesResults>> m_HeroesBattles;
	private int m_CurrentGrade = -1;
	private int m_Current1;
	private int m_Current2;
	private int m_CurrentBattles;
	/// <summary>
	/// Number of battles fought for each ordered pairing before moving on.
	/// </summary>
	private int BATTLES = 1; 

	protected override void CleanAfterBattleComplete()
	{
		base.CleanAfterBattleComplete();

		// update results

		List<MonsterOnTheField> team = m_BattleManager.GetFullTeam(0);
		// Tallies change only when the side had exactly two heroes; otherwise the battle is
		// logged, and the run still moves on.
		if (team.FindAll(m => m != null).Count == 2)
		{
			if (m_TeamWon != 0)
			{
				for (int i = 0; i < team.Count; i++)
				{
					if (team[i] != null)
						m_HeroesBattles[m_CurrentGrade][team[i].m_MyMonster.GetName()].Loses++;
				}
				m_Battles[m_CurrentGrade][m_Current1].Loses++;
			}
			else
			{
				for (int i = 0; i < team.Count; i++)
				{
					if (team[i] != null)
						m_HeroesBattles[m_CurrentGrade][team[i].m_MyMonster.GetName()].Wins++;
				}
				m_Battles[m_CurrentGrade][m_Current1].Wins++;
			}
		}
		else
			Debug.LogError("wrong my team members " + team.Count);
		// Team 1 is scored the same way against m_Current2; in a mirror match where both indices
		// are equal, the same pair entry gets one win and one loss.
		team = m_BattleManager.GetFullTeam(1);
		if (team.FindAll(m => m != null).Count == 2)
		{
			if (m_TeamWon != 1)
			{
				for (int i = 0; i < team.Count; i++)
				{
					if (team[i] != null)
						m_HeroesBattles[m_CurrentGrade][team[i].m_MyMonster.GetName()].Loses++;
				}
				m_Battles[m_CurrentGrade][m_Current2].Loses++;
			}
			else
			{
				for (int i = 0; i < team.Count; i++)
				{
					if (team[i] != null)
						m_HeroesBattles[m_CurrentGrade][team[i].m_MyMonster.GetName()].Wins++;
				}
				m_Battles[m_CurrentGrade][m_Current2].Wins++;
			}
		}
		else
			Debug.LogError("wrong enemy team members " + team.Count);

		m_BattleManager.PrepareForReset(false);
		m_BattleManager.ClearTeam(0);
		m_BattleManager.ClearTeam(1);

		MakeNextArmies();
	}

	private void MakeNextArmies()
	{
		List<BattlesResults> battles = m_Battles[m_CurrentGrade];
		// m_CurrentBattles counts battles already placed for this pairing, so with BATTLES = 1 the
		// first call places pairs (0,0) and every later call moves m_Current2 forward first.
		if (m_CurrentBattles >= BATTLES)
		{
			m_Current2++;
			m_CurrentBattles = 0;
			if (m_Current2 >= battles.Count)
			{
				m_Current1++;
				m_Current2 = 0;
				// Progress as battles done over the total; e.g. with 10 pairs and BATTLES = 1,
				// finishing the first row logs 10/100.
				Debug.LogError(m_Current1 * battles.Count * BATTLES + m_Current2 + "/" + battles.Count * battles.Count * BATTLES);
			}
			if (m_Current1 >= battles.Count)
			{
				Debug.LogError("Finished grade " + m_CurrentGrade);
				// finished
				bool finished = false;
				// Index m_CurrentGrade is grade m_CurrentGrade + 1, so the search starts at the
				// next grade; e.g. with grades 2 and 4 enabled, after grade 2, index 2 is skipped
				// and index 3 gives grade 4.
				for (int i = m_CurrentGrade; i < m_Grades.Length; i++)
				{
					if (m_Grades[i])
					{
						finished = true;
						m_CurrentGrade = i + 1;
						m_Current1 = 0;
						m_Current2 = 0;
						m_CurrentBattles = 0;
						break;
					}
				}
				if (!finished)
				{
					Debug.LogError("Finished completly");
					SaveToExcell();
					return;
				}
			}
		}

		battles = m_Battles[m_CurrentGrade];

		BattlesResults result1 = battles[m_Current1];
		BattlesResults result2 = battles[m_Current2];

		// Both sides get the same fixed CreateMonster arguments, so only the hero choice differs
		// between them.
		MyMonster[] myArmy = new MyMonster[2];
		myArmy[0] = MyMonster.CreateMonster(result1.Name1, 6, 40, GeneralQuality.Epic);
		myArmy[1] = MyMonster.CreateMonster(result1.Name2, 6, 40, GeneralQuality.Epic);
		m_BattleManager.PlaceArmy(0, myArmy);

		myArmy[0] = MyMonster.CreateMonster(result2.Name1, 6, 40, GeneralQuality.Epic);
		myArmy[1] = MyMonster.CreateMonster(result2.Name2, 6, 40, GeneralQuality.Epic);
		m_BattleManager.PlaceArmy(1, myArmy);
		m_BattleStartTime = Time.realtimeSinceStartup;
		m_CurrentBattles++;
	}

	/// <summary>
	/// Writes the tallies as a CSV sheet (cells split by ';') in the data folder: per grade a title
	/// row, then one row per pair (names, wins, losses) with, from column HERO_TABLE_OFFSET, one
	/// hero's tally (name, wins, losses).
	/// </summary>
	private void SaveToExcell()
	{
		StringBuilder sheet = new StringBuilder();
		foreach (KeyValuePair<int, List<BattlesResults>> grade in m_Battles)
		{
			List<BattlesResults> pairs = grade.Value;
			List<BattlesResults> heroes = m_HeroesBattles[grade.Key].Values.ToList();
			sheet.AppendLine("Grade " + grade.Key);
			for (int i = 0; i < pairs.Count || i < heroes.Count; i++)
			{
				string[] cells = new string[HERO_TABLE_OFFSET + 3];
				if (i < pairs.Count)
				{
					cells[0] = pairs[i].Name1;
					cells[1] = pairs[i].Name2;
					cells[2] = pairs[i].Wins.ToString();
					cells[3] = pairs[i].Loses.ToString();
				}
				if (i < heroes.Count)
				{
					cells[HERO_TABLE_OFFSET] = heroes[i].Name;
					cells[HERO_TABLE_OFFSET + 1] = heroes[i].Wins.ToString();
					cells[HERO_TABLE_OFFSET + 2] = heroes[i].Loses.ToString();
				}
				sheet.AppendLine(string.Join(";", cells));
			}
		}
		string path = PrefabManager.GetPathForFile("BattlesResults.csv");
		File.WriteAllText(path, sheet.ToString());
		Debug.Log("SaveToExcell: " + path);
	}

	void PrefabsAreReady()
	{
		m_PrefabsAreReady = true;
	}

	protected override void InitGame()
	{
		if (!m_Playing)
		{
			PrefabManager.m_Instance.InitPrefabManager(PrefabsAreReady);
			return;
		}

		m_GameMode = GameMode.TestMode;
		// The lists are only built on the first call; later calls keep the existing indices and
		// tallies.
		if (m_BattleManager == null)
		{
			m_Current1 = 0;
			m_Current2 = 0;
			m_CurrentBattles = 0;
			m_BattleManager = new BattleManager(this);
			m_Battles = new Dictionary<int, List<BattlesResults>>();
			m_HeroesBattles = new Dictionary<int, Dictionary<string, BattlesResults>>();

			for (int i = 0; i < m_Grades.Length; i++)
			{
				if (!m_Grades[i])
					continue;
				int grade = i + 1;

				// The run starts with the lowest enabled grade.
				if (m_CurrentGrade == -1)
					m_CurrentGrade = grade;
				
				List<Monster> monsters = MonstersManager.GetAllMonstersWithGrade(grade);

				if (!m_HeroesBattles.ContainsKey(grade))
					m_HeroesBattles.Add(grade, new Dictionary<string, BattlesResults>());
				if (!m_Battles.ContainsKey(grade))
					m_Battles.Add(grade, new List<BattlesResults>());

				for (int j = 0; j < monsters.Count; j++)
				{
					Monster monster1 = monsters[j];
					if (!m_ElementTypes[(int)monster1.m_Params.Params.ElementType])
						continue;
					string name1 = monster1.m_Params.Params.Name;
					if (!m_HeroesBattles[grade].ContainsKey(name1))
						m_HeroesBattles[grade].Add(name1, new BattlesResults(name1));

					for (int k = 0; k < monsters.Count; k++)
					{
						Monster monster2 = monsters[k];
						if (!m_ElementTypes[(int)monster2.m_Params.Params.ElementType])
							continue;
						string name2 = monster2.m_Params.Params.Name;

						// add battle name1 VS name2
						if (string.Compare(name1, name2, StringComparison.Ordinal) <= 0)      // to avoid opposite hero name pairs, i.e. same heroes
							continue;

						// Only pairs where name1 sorts after name2 get here, so each unordered
						// pair of distinct heroes appears once, larger name first; e.g. B and A
						// give only "B;A". The Any check drops repeats when two monsters share a
						// name.
						string name = name1 + ";" + name2;
						if (m_Battles[grade].Any(b => b.Name.Equals(name)))
							continue;

						m_Battles[grade].Add(new BattlesResults(name1, name2));
					}
				}
				Debug.LogWarning("InitGame[" + grade + "]: " + monsters.Count + " => " + m_Battles[grade].Count);
			}
		}

		MakeNextArmies();

		// Auto battle is switched on so both teams fight without input.
		m_TimeScale = 1;
		m_FastMode = true;
		m_BattleManager.SetAutoBattle2(true);
	}
}
