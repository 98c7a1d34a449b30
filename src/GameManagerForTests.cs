/*
 * Sets up a test battle with fog off and a flat surface. Once prefabs are ready, the battle
 * manager builds its test army, and its GUI is drawn every frame.
 */
using UnityEngine;

public class GameManagerForTests : GameManager
{
	void OnGUI()
	{
		if (m_BattleManager != null)
			m_BattleManager.DrawGUI();
	}

	protected override void InitGame()
	{
		RenderSettings.fog = false;

		m_GameMode = GameMode.TestMode;
		if (m_BattleManager == null)
			m_BattleManager = new BattleManager(this);

		m_BattleManager.m_FlatSurface = true;
		m_BattleManager.SetAutoBattle(true);
		PrefabManager.m_Instance.InitPrefabManager(m_BattleManager.MakeTestArmy);
	}
}
