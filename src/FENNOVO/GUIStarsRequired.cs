/*
 * Shows one star-requirement object chosen by grade; grade 2 turns on index 1.
 */
using UnityEngine;

namespace FENNOVO
{
	public class GUIStarsRequired : MonoBehaviour
	{
		public GameObject[] m_StarsRequired;

		public void SetStarsRequired(int grade)
		{
			// Grade is one-based here, so a grade of 0 or above the array length turns every
			// object off.
			grade--;
			for (int i = 0; i < m_StarsRequired.Length; i++)
			{
				m_StarsRequired[i].SetActive(i == grade);
			}
		}

		public void DeactivateStars()
		{
			for (int i = 0; i < m_StarsRequired.Length; i++)
			{
				m_StarsRequired[i].SetActive(value: false);
			}
		}
	}
}
