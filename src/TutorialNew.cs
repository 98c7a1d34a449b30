/*
 * Runs the scripted tutorial as a numbered phase machine whose current phase lives in the player's
 * m_LastTutorialPhase. PrepareGameForThePhase stores a phase, reports it to analytics and sets up
 * that phase's UI or battle. Callbacks from story messages, summon, activation and power-up
 * screens then call StartNextPhase, which adds one to the stored phase. Match results come through
 * MatchIsOver, which moves to the next level and phase on a win or replays the same phase after a
 * loss. CompleteTutorial writes the TutorialEnded sentinel and unregisters the event listeners
 * added in the constructor.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Main;
using FENNOVO;

using UnityEngine;
using UnityEngine.Events;

public class TutorialNew {


	/// <summary>
	/// StartNextPhase adds one to the stored integer, so phases 0 to 17 must stay consecutive and
	/// in play order; TutorialEnded is a separate sentinel used only by DoINeedTutorial and
	/// CompleteTutorial.
	/// </summary>
	public enum TutorialPhase {

		Greetings				= 0,
		Introduction_Yoji		= 1,
		GoToSecondWave			= 2,
		SummonAkia				= 3,
		ActivateTutorial		= 4,
		HideUI					= 5,
		GoToWave3				= 6,
		TellAboutAutoAttacks	= 7,
		GoToWave4				= 8,
		SummonMorth				= 9,
		ActivateTutorial2		= 10,
		GoToWave4Again			= 11,
		GoToWave5				= 12,
		PowerUpTut				= 13,
		MessageAfterPowerUp		= 14,
		GoToWave6				= 15,
		GoToWave7				= 16,

		TutorialComplete		= 17,
		TutorialEnded			= 30000,

	}

	PlayerInfo					m_PlayerInfo;

	GUIMan						m_GUIMan;

	GUIPageMain					m_PageMain;

	/// <summary>
	/// Gesture list returned by PrepareGesturesForTutorial in GoToSecondWave; it is released and
	/// cleared when the first super attack becomes ready.
	/// </summary>
	List<GameGestures.GestureType> m_RemoveGestures;

	/// <summary>
	/// One-based tutorial level, raised by one on each win; GetCurrentLevel subtracts one to index
	/// the level list.
	/// </summary>
	int							m_LevelNumber = 1;

	/// <summary>
	/// Number of super-attack-ready events still to handle before that listener is removed.
	/// </summary>
	int							m_SuperAttacksCount = 1;

	/// <summary>
	/// Set after the scripted loss on level 4, so that loss path runs only once.
	/// </summary>
	bool						oneFail = false;

	/// <summary>
	/// Overlays returned by MakeBlackScreenAndHideContainers; ReturnContainers hands them back.
	/// </summary>
	List<PrefabManager.PrefabInfoGameObject> m_BlackBackgrounds;

	PrefabManagerUI.PrefabInfoUI m_GestureHint;

	static PrefabManager.PrefabInfoConstructor	mk;

    /// <summary>
    /// The constructor immediately enters Greetings, overwriting any stored phase with 0.
    /// </summary>
    public TutorialNew(PlayerInfo pInfo) {

		m_PlayerInfo = pInfo;

        m_GUIMan            = pInfo.GetGameManager().GetGUIMan();
        m_PageMain          = m_GUIMan.m_WinMain.GetPageByType<GUIPageMain>();

        PrepareGameForThePhase(TutorialPhase.Greetings);

        EventManager eventManager = pInfo.GetEventManager();
        eventManager.AddMatchOverListener(MatchIsOver);
        eventManager.AddBattleIsAboutToStartListener(BattleIsAboutToStart);

    }

	public DungeonsManager.DungeonLevel GetCurrentLevel() {
		// Example: m_LevelNumber 1 reads index 0 of the Normal difficulty levels.
		return DungeonsManager.GetTutorialDungeon().GetDungeonByDifficulty(DungeonsManager.Difficulty.Normal).m_Levels[m_LevelNumber - 1];
	}

	void MatchIsOver(int victoryTeam, int myTeam, GameManager.GameMode mode, DungeonsManager.DungeonLevel level, PlayerInfo info, DungeonsManager.DungeonLevel.LevelDrop drop,
		int gesturesDrawn, int duration, bool gaveUp, int currXSpeed) {

		// The first match on level 4 takes the loss path whatever victoryTeam is, then advances
		// the phase without raising m_LevelNumber.
		if (m_LevelNumber == 4 && !oneFail) {
			AnimationsManager.m_Instance.StartCoroutine(TeamLostWaitLevel4());
			return;
		}

		// Team 0 counts as the player's win.
		if (victoryTeam == 0) {
			m_LevelNumber++;			
			StartNextPhase();
		} else {
			AnimationsManager.m_Instance.StartCoroutine(TeamLostWait());
		}
    }

	IEnumerator TeamLostWaitLevel4() {

		m_PlayerInfo.GetGameManager().MyTeamLostInTutorial();

		yield return PrefabManager.Coroutine_WaitForSeconds1;
		yield return PrefabManager.Coroutine_WaitForSeconds1;

		StartNextPhase();
		// Set only after both waits and the phase change have run.
		oneFail = true;

	}

	IEnumerator TeamLostWait() {

		m_PlayerInfo.GetGameManager().MyTeamLostInTutorial();
		yield return PrefabManager.Coroutine_WaitForSeconds1;
		yield return PrefabManager.Coroutine_WaitForSeconds1;

		// Closing this message replays the current phase through StartSamePhase.
		m_GUIMan.ShowStoryMessage("tn_lose", StartSamePhase, iconIndex:3, unit:PrefabManager.CharacterName.Viky);

	}

	public static bool DoINeedTutorial(int lastPhase) {
		// Any stored phase below the sentinel, including TutorialComplete (17), means the tutorial
		// is still needed.
		return lastPhase < (int)TutorialPhase.TutorialEnded;
	}

	/// <summary>
	/// Returns null in every phase other than the two summon phases.
	/// </summary>
	public Monster GetMonsterForSummon() {
		switch ((TutorialPhase)m_PlayerInfo.m_LastTutorialPhase) {
			case TutorialPhase.SummonAkia:
				return MonstersManager.GetMonsterByName(BasicParams.m_TutorialData.m_SummonedMonster);
			case TutorialPhase.SummonMorth:
				return MonstersManager.GetMonsterByName(BasicParams.m_TutorialData.m_SummonedMonster2);
		}
		return null;
	}

	void ReturnContainers() {

		m_GUIMan.ReturnContainers();

		if (m_BlackBackgrounds != null) {
			for (int i = 0; i < m_BlackBackgrounds.Count; i++) {
				m_BlackBackgrounds[i].ReturnPrefab(m_GUIMan);
			}
			// Cleared so a later call does not return the same overlays twice.
			m_BlackBackgrounds = null;
		}

	}

	void SuperAttackWasCasted(MonsterOnTheField monsterOnTheField) {

		if(m_PlayerInfo.m_LastTutorialPhase == (int)TutorialPhase.GoToSecondWave) {
			Game.Analytics.AnalyticsEvents.m_Instance.SendTutorialEvent("DrawFirstGesture");
		}
		if (m_GestureHint != null) {
			m_GestureHint.ReturnPrefab(this);
			m_GestureHint = null;
		}

		// One cast per ready event: SuperAttackIsRead adds this listener each time and it removes
		// itself after the first cast.
		m_PlayerInfo.GetEventManager().RemoveMonsterSuperAttackWasCastedListener(SuperAttackWasCasted);

		m_PlayerInfo.GetGameManager().StartTutorialPractice();

	}

	void SuperAttackIsRead(MonsterOnTheField monsterOnTheField) {

		// Countdown: with a count of 2, the first ready event lowers it to 1 and the second
		// removes the listener.
		if (m_SuperAttacksCount == 1) {
			m_PlayerInfo.GetEventManager().RemoveMonsterSuperAttackIsReadyListener(SuperAttackIsRead);
		} else {
			m_SuperAttacksCount--;
		}

		m_PlayerInfo.GetEventManager().AddMonsterSuperAttackWasCastedListener(SuperAttackWasCasted);

		// Outside GoToSecondWave an arrow hint is attached to the monster's gesture object with a
		// small message; in GoToSecondWave the restricted gestures are released and the full
		// gesture message is shown instead.
		if ((TutorialPhase)m_PlayerInfo.m_LastTutorialPhase != TutorialPhase.GoToSecondWave) {
			Transform monster = monsterOnTheField.GetGestureObject().transform;
		
			m_GestureHint = PrefabManagerUI.GetInstantiatedPrefab(PrefabManagerUI.GUIPrefabs.ArrowBtn, PrefabManagerUI.GetPrefabInfoUI, null, this, monster) as PrefabManagerUI.PrefabInfoUI;
			// Places the arrow at its anchor on the gesture object.
			m_GestureHint.m_RectTransform.anchoredPosition = Vector2.zero;

			(m_GestureHint.m_Initializer as GUIArrowHelper).ChangeSkullAndShieldState(false, false);

			m_PlayerInfo.GetGameManager().StartTutorial();

			m_GUIMan.ShowSmallGestureMessage("tut_gesture2");
		} else {

			if (m_RemoveGestures != null) {
				BattleManager.ReleaseAllTutorialGestures(m_RemoveGestures);
				m_RemoveGestures = null;
			}

			m_PlayerInfo.GetGameManager().StartTutorial();

			m_GUIMan.ShowGestureMessage("tut_gesture");
		}

	}

	void MonsterWasSummoned() {
		AnimationsManager.m_Instance.StartCoroutine(VikyTellsAboutSummon());
	}

	void StartSamePhase() {
		PrepareGameForThePhase((TutorialPhase)m_PlayerInfo.m_LastTutorialPhase);
	}

	void StartNextPhase() {
		// Example: SummonAkia (3) leads to ActivateTutorial (4).
		PrepareGameForThePhase((TutorialPhase)(m_PlayerInfo.m_LastTutorialPhase + 1));
	}

	IEnumerator VikyTellsAboutSummon() {

		// In any other phase nothing is shown and the phase does not advance.
		switch ((TutorialPhase)m_PlayerInfo.m_LastTutorialPhase) {
			case TutorialPhase.SummonAkia:
				m_GUIMan.ShowStoryMessage("tn_9_sm", StartNextPhase, iconIndex:1, unit:PrefabManager.CharacterName.Viky);
				break;
			case TutorialPhase.SummonMorth:
				m_GUIMan.ShowStoryMessage("tn_14_sm", StartNextPhase, iconIndex:1, unit:PrefabManager.CharacterName.Viky);
				break;
		}

		yield break;

	}

	void MonsterWasActivated() {
		// Only the first activation shows a message before advancing; ActivateTutorial2 advances
		// at once.
		if (m_PlayerInfo.m_LastTutorialPhase == (int)TutorialPhase.ActivateTutorial) {
			m_GUIMan.ShowStoryMessage("tn_10_sm", StartNextPhase, iconIndex:2, unit:PrefabManager.CharacterName.Viky);
		} else {
			StartNextPhase();
		}
	}

	void StartSummon() {
		StartSummonWithDelay(0f);
	}

	/// <summary>
	/// SummonAkia passes a 1 second delay, while SummonMorth reaches here with 0 once its intro
	/// message is closed.
	/// </summary>
	void StartSummonWithDelay(float delay) {
		
		ReturnContainers();

		m_PlayerInfo.GetGameManager().ShowIdlingHeroes();

		m_PlayerInfo.GetGameManager().StartTutorial();
		m_GUIMan.PrepareSummonTutorial(MonsterWasSummoned, delay);

	}

	void PrepareGameForThePhase(TutorialPhase phase) {

		// The phase is stored first, so callbacks and StartNextPhase see the new value.
		m_PlayerInfo.m_LastTutorialPhase = (int)phase;

		// HideUI is not reported, since it moves straight on to the next phase.
		if (phase != TutorialPhase.HideUI) {
			Game.Analytics.AnalyticsEvents.m_Instance.SendTutorialEvent(phase.ToString());
		}

		// Every phase from 0 to 17 has a case; TutorialEnded has none and only gets stored.
		switch (phase) {

			case TutorialPhase.Greetings:

				m_PlayerInfo.GetGameManager().StartTutorial();

				m_BlackBackgrounds	= m_GUIMan.MakeBlackScreenAndHideContainers(true);

				// Closing these messages runs StoryMessageWasClosed, which moves on to
				// Introduction_Yoji.
				m_GUIMan.ShowStoryMessage("tn_1_gr", StoryMessageWasClosed, iconIndex:2, unit:PrefabManager.CharacterName.Viky);
				m_GUIMan.AddStoryMessage		 ("tn_1_gr2", iconIndex:1, unit:PrefabManager.CharacterName.Viky);

				break;

			case TutorialPhase.Introduction_Yoji:

				m_PlayerInfo.GetGameManager().ShowIdlingHeroes();

				AnimationsManager.m_Instance.StartCoroutine(WaitToSeeYoji());

				break;

			case TutorialPhase.GoToSecondWave:

				m_PlayerInfo.GetGameManager().ShowIdlingHeroes();


				m_PageMain.ShowBattleButtonForTutorial();
				m_GUIMan.PrepareBossHint(null);
				// Stays on through the rest of the tutorial until CompleteTutorial turns it off.
				Tutorial.TutorialFastEnergy = true;

				// Restricts gestures to TickLeft for the first super attack.
				m_RemoveGestures    = BattleManager.PrepareGesturesForTutorial(GameGestures.GestureType.TickLeft);

				m_SuperAttacksCount = 1;

				m_PlayerInfo.GetEventManager().AddMonsterSuperAttackIsReadyListener(SuperAttackIsRead);

				break;

			case TutorialPhase.SummonAkia:

				StartSummonWithDelay(1f);

				break;

			case TutorialPhase.SummonMorth:
				m_GUIMan.ShowStoryMessage("tn_13_b4", StartSummon, iconIndex:2, unit:PrefabManager.CharacterName.Viky);
				break;

			case TutorialPhase.ActivateTutorial:

				m_PlayerInfo.GetGameManager().StartTutorial();
				m_GUIMan.PrepareHeroActivationTutorial(MonsterWasActivated, BasicParams.m_TutorialData.m_SummonedMonster);

				break;

			case TutorialPhase.ActivateTutorial2:

				m_PlayerInfo.GetGameManager().StartTutorial();
				m_GUIMan.PrepareHeroActivationTutorial(MonsterWasActivated, BasicParams.m_TutorialData.m_SummonedMonster2);

				break;

			case TutorialPhase.HideUI:

				m_BlackBackgrounds = m_GUIMan.MakeBlackScreenAndHideContainers(true);

				// Applies the overlay and enters GoToWave3 within the same call.
				StartNextPhase();

				break;

			case TutorialPhase.GoToWave3:
			case TutorialPhase.GoToWave4:

				m_PlayerInfo.GetGameManager().ShowIdlingHeroes();


				m_PageMain.ShowBattleButtonForTutorial();
				m_GUIMan.PrepareBossHint(null);

				// Only GoToWave3 listens for super attacks, prompting twice; GoToWave4 just offers
				// the battle.
				if (phase == TutorialPhase.GoToWave3) {
					m_SuperAttacksCount = 2;
					m_PlayerInfo.GetEventManager().AddMonsterSuperAttackIsReadyListener(SuperAttackIsRead);
				}

				break;

			case TutorialPhase.GoToWave4Again:

				m_PlayerInfo.GetGameManager().ShowIdlingHeroes();


				m_PageMain.ShowBattleButtonForTutorial();
				m_GUIMan.PrepareBossHint(null);

				m_SuperAttacksCount = 1;
				m_PlayerInfo.GetEventManager().AddMonsterSuperAttackIsReadyListener(SuperAttackIsRead);

				break;

			case TutorialPhase.GoToWave5:
			case TutorialPhase.GoToWave6:
			case TutorialPhase.GoToWave7:

				m_PlayerInfo.GetGameManager().ShowIdlingHeroes();


				m_PageMain.ShowBattleButtonForTutorial();
				m_GUIMan.PrepareBossHint(null);

				break;

			case TutorialPhase.TellAboutAutoAttacks:
				
				m_PlayerInfo.GetGameManager().StartTutorial();
				// After this message, ShowWavesTutorial waits one frame, reveals the levels and
				// then advances.
				m_GUIMan.ShowStoryMessage("tn_11_gs", ShowWavesTutorial, unit:PrefabManager.CharacterName.Viky);
				break;

			case TutorialPhase.PowerUpTut:

				m_PlayerInfo.GetGameManager().ShowIdlingHeroes();

				m_PlayerInfo.GetGameManager().StartTutorial();
				MyMonster summoned;
				// Grants the Goblin_Fire hero that the power-up screen below refers to by name.
				m_PlayerInfo.SummonHero("Goblin_Fire", 1, 1, GeneralQuality.Common, out summoned);

				m_GUIMan.PreparePowerUpTutorial(StartNextPhase, BasicParams.m_TutorialData.GetPowerUpMonster(), "Goblin_Fire");

				break;

			case TutorialPhase.MessageAfterPowerUp:

				m_GUIMan.ShowStoryMessage("tn_21_p", StartNextPhase, unit:PrefabManager.CharacterName.Viky);

				break;

			case TutorialPhase.TutorialComplete:

				CompleteTutorial();

				break;
		}

	}

	IEnumerator OpenElementsWithDelay() {

		yield return PrefabManager.Coroutine_WaitForSeconds05;

		while (!m_GUIMan.OpenWindow(GUIWindow.WinType.WinElements, GUIWindow.PrepareType.VisAndLocked, false, true, StartNextPhase)) {
			yield return PrefabManager.m_WaitForEndOfFrame;
		}

	}

	void ShowWavesTutorial() {
		AnimationsManager.m_Instance.StartCoroutine(WaitFrameBeforeTellingAboutWaves());
	}

	IEnumerator WaitFrameBeforeTellingAboutWaves() {

		// Waits until the end of the frame before revealing the level list.
		yield return PrefabManager.m_WaitForEndOfFrame;

		m_PageMain.ShowLevelsForTutorial();
		m_GUIMan.ShowStoryMessage("tn_12_wv", StartNextPhase, unit:PrefabManager.CharacterName.Viky);

	}

	IEnumerator WaitToSeeYoji() {
		// Gives the heroes shown by ShowIdlingHeroes four seconds on screen before the Yoji
		// messages.
		yield return new WaitForSeconds(4f);
		m_GUIMan.ShowStoryMessage("tn_2_y", StoryMessageWasClosed, unit:PrefabManager.CharacterName.Viky);
		m_GUIMan.AddStoryMessage("tn_3_y", iconIndex:1, unit:PrefabManager.CharacterName.Viky);
	}

	void BattleIsAboutToStart() {
		// The battle button is hidden before every battle; the energy reset below applies only in
		// Introduction_Yoji.
		m_PageMain.HideBattleButtonForTutorial();

		TutorialPhase editPhase = (TutorialPhase)m_PlayerInfo.m_LastTutorialPhase;
		if (editPhase != TutorialPhase.Introduction_Yoji) {
			return;
		}

		List<MonsterOnTheField> list = m_PlayerInfo.GetGameManager().GetMyTeamMonsters();
		for (int i = 0; i < list.Count; i++) {
			if (list[i] != null) {
				list[i].ResetEnergyBar();
			}
		}
	}

	void StoryMessageWasClosed() {
		switch ((TutorialPhase)m_PlayerInfo.m_LastTutorialPhase) {
			case TutorialPhase.Greetings:
				PrepareGameForThePhase(TutorialPhase.Introduction_Yoji);
				break;
			case TutorialPhase.Introduction_Yoji:
				// From here, winning the battle advances the phase through MatchIsOver.
				m_PageMain.ShowBattleButtonForTutorial();
				m_GUIMan.PrepareBossHint(null);
				break;
			default:
				// In every other phase, closing a message starts tutorial practice.
				m_PlayerInfo.GetGameManager().StartTutorialPractice();
				break;
		}
	}

	void CompleteTutorial() {

		// Writing the sentinel makes DoINeedTutorial return false from now on.
		m_PlayerInfo.m_LastTutorialPhase = (int)TutorialPhase.TutorialEnded;
		m_PlayerInfo.CompleteTutorial();
		m_PlayerInfo.GetGameManager().SaveGameProgressWithDelay();

		Tutorial.TutorialFastEnergy = false;

		DungeonsManager.Dungeon dungeon = DungeonsManager.GetAllDungeonsByType(DungeonsManager.DungeonType.Story)[0];

		m_PlayerInfo.SetPlayerPlanet(1, 1);

		// Shows the first Story dungeon as a new story, and the travel animation runs as its
		// callback.
		m_GUIMan.ShowNewStory(dungeon, m_PlayerInfo.GetGameManager().TravelToNewPlanetWithAnimation);

		m_PageMain.ClearFromTutorial();

		EventManager eventManager = m_PlayerInfo.GetEventManager();
		// Removing both listeners keeps later matches from driving the tutorial.
		eventManager.RemoveMatchOverListener(MatchIsOver);
		eventManager.RemoveBattleIsAboutToStartListener(BattleIsAboutToStart);

	}
}
