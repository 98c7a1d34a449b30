/*
 * Stage banner that shows either free text or a dungeon level's name with a wave counter, plays an
 * appear animation, and hides itself later through a coroutine run on the animations manager. Each
 * new show stops the pending hide so the full delay restarts.
 */
using UnityEngine; 
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
namespace FENNOVO
{
	public class GUIStageName : MonoBehaviour {

		public Text m_LevelName;
		public Text m_WaveNum;

		Animator m_Animator;
		Coroutine m_RemoveLabelCoroutine;

		void Awake()
		{
			m_Animator = GetComponent<Animator>();
		}

		public void ShowText(string text)
		{
			gameObject.SetActive(true);
			m_LevelName.text = text;
			m_WaveNum.gameObject.SetActive(false);
			m_Animator.SetTrigger(AnimationsManager.Animation_Appear);

			if(m_RemoveLabelCoroutine != null)
				AnimationsManager.m_Instance.StopCoroutine(m_RemoveLabelCoroutine);
			m_RemoveLabelCoroutine = AnimationsManager.m_Instance.StartCoroutine(RemoveLabelWithDelay());
		}
		public void ShowNewLevel(DungeonsManager.DungeonLevel level,int wave)
		{
			gameObject.SetActive(true);
			// Evee dungeons show only their localized name, with no wave counter.
			if(level.m_DungeonDifficulty.m_Dungeon.m_DungeonType == DungeonsManager.DungeonType.Evee)
			{
				m_LevelName.text = LocalizeHelper.LocalizeString(level.m_DungeonDifficulty.m_Dungeon.m_DungeonName);
				m_WaveNum.gameObject.SetActive(false);
			}
			else
			{
				string name = level.m_DungeonDifficulty.m_Dungeon.m_DungeonName;
				
				
				// Dungeon type uses the keeper name; other types add the stage and difficulty text
				// after the name.
				if(level.m_DungeonDifficulty.m_Dungeon.m_DungeonType == DungeonsManager.DungeonType.Dungeon)
				{
					m_LevelName.text = LocalizeHelper.LocalizeKeeperName(name);
				}
				else
				{
					m_LevelName.text = string.Format("{0} {1}",LocalizeHelper.LocalizeString(name)
						,LocalizeHelper.GetLocalizedStageWithDifficulty(level));


				}

				// Wave and total, such as "2/5".
				m_WaveNum.text = string.Format("{0}/{1}",wave,level.GetWavesCount());
				m_WaveNum.gameObject.SetActive(true);
			}

			m_Animator.SetTrigger(AnimationsManager.Animation_Appear);

			if(m_RemoveLabelCoroutine != null)
				AnimationsManager.m_Instance.StopCoroutine(m_RemoveLabelCoroutine);
			m_RemoveLabelCoroutine = AnimationsManager.m_Instance.StartCoroutine(RemoveLabelWithDelay());
		}

		/// <summary>
		/// Yields the shared wait three times before the disappear trigger and once more before
		/// deactivating, so the banner stays up for three of those waits.
		/// </summary>
		IEnumerator RemoveLabelWithDelay()
		{
			yield return PrefabManager.Coroutine_WaitForSeconds1;
			yield return PrefabManager.Coroutine_WaitForSeconds1;
			yield return PrefabManager.Coroutine_WaitForSeconds1;
			m_Animator.SetTrigger(AnimationsManager.Animation_Disappear);
			yield return PrefabManager.Coroutine_WaitForSeconds1;
			gameObject.SetActive(false);
		}



	}
}
