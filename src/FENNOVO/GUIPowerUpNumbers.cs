/*
 * Fills a stats table for a monster: label, initial and upgrade columns for each characteristic,
 * plus level and maximum level rows. Each array index i is cast to MonstersManager.Characteristic,
 * so the order of the Text entries must follow that enum. Null entries are skipped, so a row can
 * be left out. Upgrade values get a "▶ " prefix so they read as the result after the initial
 * values.
 */
using FENNOVO;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class GUIPowerUpNumbers : MonoBehaviour
	{
		public Text[] m_Labels;

		public Text[] m_InitialNumbers;

		public Text[] m_UpgradeNumbers;

		public Text m_LevelText;

		public Text m_InitialLevel;

		public Text m_UpgradeLevel;

		public Text m_MaxLevelText;

		public Text m_InitialMaxLevel;

		public Text m_UpgradeMaxLevel;

		public GameObject m_BonusBar;

		/// <summary>
		/// Index 0 of m_InitialNumbers shows characteristic 0, index 1 shows characteristic 1, and
		/// so on.
		/// </summary>
		public void SetInitialNumbers(MyMonster monster)
		{
			for (int i = 0; i < m_InitialNumbers.Length; i++)
			{
				if (m_InitialNumbers[i] != null)
				{
					m_InitialNumbers[i].text = monster.GetBaseCharacteristics((MonstersManager.Characteristic)i).ToString();
				}
			}
			if (m_InitialLevel != null)
			{
				m_InitialLevel.text = monster.m_Level.ToString();
			}
			if (m_InitialMaxLevel != null)
			{
				m_InitialMaxLevel.text = monster.GetMaxLevel().ToString();
			}
		}

		/// <summary>
		/// Same layout as SetInitialNumbers, but it writes the upgrade column with a "▶ " prefix.
		/// </summary>
		public void SetUpgradeNumbers(MyMonster monster)
		{
			for (int i = 0; i < m_UpgradeNumbers.Length; i++)
			{
				if (m_UpgradeNumbers[i] != null)
				{
					m_UpgradeNumbers[i].text = "▶ " + monster.GetBaseCharacteristics((MonstersManager.Characteristic)i).ToString();
				}
			}
			if (m_UpgradeLevel != null)
			{
				m_UpgradeLevel.text = "▶ " + monster.m_Level.ToString();
			}
			if (m_UpgradeMaxLevel != null)
			{
				m_UpgradeMaxLevel.text = "▶ " + monster.GetMaxLevel().ToString();
			}
		}

		/// <summary>
		/// Labels use the same index-to-characteristic cast, so each label lines up with its
		/// numbers.
		/// </summary>
		public void Localize()
		{
			for (int i = 0; i < m_Labels.Length; i++)
			{
				if (m_Labels[i] != null)
				{
					m_Labels[i].text = LocalizeHelper.LocalizeCharacteristics((MonstersManager.Characteristic)i);
				}
			}
			if (m_LevelText != null)
			{
				m_LevelText.text = LocalizeHelper.LocalizeString("Level");
			}
			if (m_MaxLevelText != null)
			{
				m_MaxLevelText.text = LocalizeHelper.LocalizeString("MaxLevel");
			}
		}
	}
}
