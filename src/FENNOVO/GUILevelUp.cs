/*
 * Level-up popup whose canvas renders through the info page camera and whose Show fills localized
 * congratulation texts and the new level number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class GUILevelUp : PrefabObjectUI {

		public Text m_Congratulations;
		public Text m_NewLevel;
		public Text m_LevelNumber;

		[System.NonSerialized]
		public Canvas m_Canvas;

		protected override void Awake()
		{
			base.Awake();

			m_Canvas = GetComponent<Canvas>();
			// CameraTrackerUI must already exist when this object wakes.
			m_Canvas.worldCamera = CameraTrackerUI.m_Instance.m_PageCameras[(int)CameraTrackerUI.CameraPage.Info];
		}

		public void Show(int newLevel)
		{
			m_Congratulations.text = LocalizeHelper.LocalizeString("Congratulations");
			m_NewLevel.text = LocalizeHelper.LocalizeString("NewLevelMsg");
			m_LevelNumber.text = newLevel.ToString();
		}

	}
}
