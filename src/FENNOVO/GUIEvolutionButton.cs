/*
 * A slot button that shows a monster with level and stars, a summon image only, or nothing, plus
 * an optional required-star marker that the evolution page sets or clears for each slot.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class GUIEvolutionButton : GUIMonsterButton
	{
		public GUIStarsRequired m_GUIStarsRequired;

		/// <summary>
		/// By default emptying also clears the marker; passing false keeps a required-star hint
		/// visible on an empty slot.
		/// </summary>
		public void MakeEmptySlot(bool dropStars = true)
		{
			m_Image.gameObject.SetActive(value: false);
			m_Level.gameObject.SetActive(value: false);
			m_Stars.gameObject.SetActive(value: false);
			if (dropStars)
			{
				DeactivateStars();
			}
		}

		public void PutMonster(MyMonster monster)
		{
			m_Image.gameObject.SetActive(value: true);
			m_Level.gameObject.SetActive(value: true);
			m_Stars.gameObject.SetActive(value: true);
			UpdateMonsterValue(monster);
		}

		/// <summary>
		/// A summon has no level or grade to show, so only the image is turned on and the summon
		/// fills it.
		/// </summary>
		public void PutSummon(BasicParams.SummonClass.Summon summon)
		{
			m_Image.gameObject.SetActive(value: true);
			m_Level.gameObject.SetActive(value: false);
			m_Stars.gameObject.SetActive(value: false);
			summon.ApplyUIImage(m_Image);
		}

		public void SetStarsRequired(int grade)
		{
			m_GUIStarsRequired.SetStarsRequired(grade);
		}

		public void DeactivateStars()
		{
			// Tolerates a slot whose prefab has no marker assigned.
			if (m_GUIStarsRequired != null)
			{
				m_GUIStarsRequired.DeactivateStars();
			}
		}
	}
}
