/*
 * Drives the main game page: it wires its buttons and game event listeners once in InInitPage,
 * then reacts to game mode, level, experience, planet, resource and player-load events.
 * ShowOrHideButtons is the central step, combining player level, the dungeon button check and the
 * mode-based m_ButtonsHide flag to decide which buttons, containers and camera mode are shown. The
 * tutorial methods set m_BattleButtonActive and m_TutorialActive, which later calls to
 * ShowOrHideButtons and GameModeChanged read. Each frame, InUpdateObject refreshes the
 * notifications and the battle timer.
 */
using UnityEngine.Events;

public class GUIPageMain : FENNOVO.GUIPageWindow
{
	public FENNOVO.TextButton m_BtnFriends;
	public FENNOVO.TextButton m_BtnLeaders;

	public FENNOVO.TextButton m_BtnDungeon;
	public FENNOVO.TextButton m_BtnArena;
	public FENNOVO.TextButton m_BtnSettings;
	public FENNOVO.TextButton m_BtnSpeed;
	public FENNOVO.TextToggle m_TglPlay;
	public TeldeTor.CommonText m_TimeLeft;
	public FENNOVO.GUIButtonWithPrice m_BtnMeetEvee;
	public FENNOVO.GUIEventsNotifications m_Notifications;
	public UnityEngine.RectTransform m_BottomTrm;
	public UnityEngine.RectTransform m_TopTrm;
	public UnityEngine.GameObject m_TopInformation;
	public UnityEngine.GameObject m_ControlPanel;

	/// <summary>
	/// Set to false by the tutorial; while false, ShowOrHideButtons keeps the battle button hidden
	/// even when other buttons show.
	/// </summary>
	private bool m_BattleButtonActive = true;
	/// <summary>
	/// Set from outside; while false, ShowOrHideButtons neither restores the containers nor shows
	/// the vertical toggle switcher.
	/// </summary>
	private bool m_ToogleButtonActive = true;
	private bool m_TutorialActive = false;
	/// <summary>
	/// Last value written to the timer, so the text is rebuilt only when the shown second changes.
	/// </summary>
	private int m_LastTimeLeftTime;
	/// <summary>
	/// Set from the game mode in GameModeChanged; true hides the dungeon controls and stops energy
	/// price refreshes.
	/// </summary>
	private bool m_ButtonsHide;
	/// <summary>
	/// Result of the last price check; OnResourcesChanged recalculates the price only while this is
	/// false.
	/// </summary>
	private bool EnoughEnergy = true;
	public override void InInitPage()
	{
		base.InInitPage();
		m_BtnDungeon.m_OnBtnClickClbck += DungButtonClicked;
		m_BtnArena.m_OnBtnClickClbck += DungArenaClicked;
		m_BtnSettings.m_OnBtnClickClbck += SettingsWasClicked;
		// The speed button is optional, so every use of it is null-checked.
		if (m_BtnSpeed != null)
		{
			m_BtnSpeed.m_OnBtnClickClbck += SpeedWasClicked;
		}
		m_BtnMeetEvee.m_OnBtnClickClbck += MeetEveeClicked;
		Game.Main.EventManager event_manager = m_Parent.GetEventManager();
		event_manager.AddResourcesChangedListener(OnResourcesChanged);
		event_manager.AddPlayerWasLoadedListener(PlayerWasLoaded);
		event_manager.AddGameModeChangeListener(GameModeChanged);
		event_manager.AddPlayerPlanetWasChangedListener(PlanetWasChanged);
		m_TglPlay.m_TglValueChangeClbck += AutoPlayWasClicked;
		event_manager.AddPlayerLevelUpListener(PlayerLevelUp);
		event_manager.AddPlayerUpdateExperienceListener(PlayerExpUpdated);
		m_Notifications.Init(m_Parent.m_MyManager);
		m_BtnLeaders.m_OnBtnClickClbck+=M_BtnLeaders_M_OnBtnClickClbck;
		m_BtnFriends.m_OnBtnClickClbck += InviteFriends;
	}

    private void M_BtnLeaders_M_OnBtnClickClbck(FENNOVO.GUIButtonBase btn)
    {
    }

    private void InviteFriends(FENNOVO.GUIButtonBase btn)
    {
		var player = GameManager.GetGameManager().GetPlayerInfo();
		GameManager.GetGameManager().GetEventManager().OnOpenInviteFriend(player);
        GameManager.GetGameManager().GetGUIMan().OpenWindow(FENNOVO.GUIWindow.WinType.Friends, FENNOVO.GUIWindow.PrepareType.VisAndLocked, true, true);
    }

    /// <summary>
    /// Hides the control panel, timer, top bar, player info and battle button, and flags the
    /// tutorial so GameModeChanged keeps the timer hidden.
    /// </summary>
    public void PrepareForTutorial()
	{
		m_ControlPanel.SetActive(false);
		m_TimeLeft.gameObject.SetActive(false);
		m_TopInformation.SetActive(false);
		m_Parent.m_GUIPlayerInfo.Hide(true);
		HideBattleButtonForTutorial();
		m_TutorialActive = true;
	}

	public void SetBottomToogleActive(bool active)
	{
		m_ToogleButtonActive = active;
	}

	public void HideBattleButtonForTutorial()
	{
		m_BattleButtonActive = false;
		m_BtnMeetEvee.gameObject.SetActive(false);
	}

	public void ShowLevelsForTutorial()
	{
	}

	public void ShowBattleButtonForTutorial()
	{
		m_BattleButtonActive = true;
		m_BtnMeetEvee.gameObject.SetActive(true);
	}

	/// <summary>
	/// Restores what PrepareForTutorial hid except the battle button object itself, which shows
	/// again on the next ShowOrHideButtons unless it hides it.
	/// </summary>
	public void ClearFromTutorial()
	{
		m_BattleButtonActive = true;
		m_Parent.m_GUIPlayerInfo.Hide(false);
		m_ControlPanel.SetActive(true);
		m_TimeLeft.gameObject.SetActive(true);
		m_TopInformation.SetActive(true);
		m_TutorialActive = false;
		ShowLevelsForTutorial();
	}

	private void PlayerExpUpdated(PlayerInfo pInfo, int deltaLevel)
	{
		CheckButtonsAvailability();
	}

	private void PlayerLevelUp(PlayerInfo pInfo, int deltaLevel, int time)
	{
		CheckButtonsAvailability();
	}

	private void CheckButtonsAvailability()
	{
		ShowOrHideButtons();
	}

	private void SetEnergyPrice()
	{
		PlayerInfo info = m_Parent.GetPlayerInfo();
		DungeonsManager.DungeonLevel dunLvl = info.GetCurrentLevel();
		// SetPrice reports whether the player can pay; the result is kept for OnResourcesChanged.
		EnoughEnergy = m_BtnMeetEvee.SetPrice(dunLvl.m_EnergyPrice, m_Parent.GetPlayerInfo(), 1);
		// When the current level's order is 7 the button reads "BOSS"; every other level reads
		// "Battle".
		if (dunLvl.m_LevelOrder == 7)
		{
			m_BtnMeetEvee.SetText(LocalizeHelper.LocalizeString("BOSS"));
		}
		else
		{
			m_BtnMeetEvee.SetText(LocalizeHelper.LocalizeString("Battle"));
		}
	}

	protected override void InUpdateObject(float deltaTime)
	{
		base.InUpdateObject(deltaTime);
		m_Notifications.UpdateNotifications(deltaTime);
		if (m_Parent.GetGameManager().IsFighting())
		{
			if (m_Parent.GetGameManager().IsArenaBattle())
			{
				int timeLeft = m_Parent.GetGameManager().GetBattleManager().GetMatchTimeLeft();
				// In an arena battle the remaining time is shown; 125 seconds becomes minutes 125
				// / 60 = 2 and seconds 125 % 60 = 5, printed as "02:05".
				if (timeLeft != m_LastTimeLeftTime)
				{
					m_TimeLeft.text = string.Format("{0}: {1}:{2}", LocalizeHelper.LocalizeString("TimeLeft"), (timeLeft / 60).ToString("00"), (timeLeft % 60).ToString("00"));
					m_LastTimeLeftTime = timeLeft;
				}
			}
			else
			{
				// Outside the arena the match duration is shown instead, truncated to whole
				// seconds by the cast.
				int time = (int)m_Parent.GetGameManager().GetBattleManager().m_MatchTimeDuration;
				if (time != m_LastTimeLeftTime)
				{
					m_TimeLeft.text = string.Format("{0}: {1}:{2}", LocalizeHelper.LocalizeString("Time"), (time / 60).ToString("00"), (time % 60).ToString("00"));
					m_LastTimeLeftTime = time;
				}
			}
		}
	}

	private void CheckAutoPlay()
	{
		bool play = m_Parent.GetGameManager().IsAutoPlay();
		// The toggle is shown inverted: on means auto play is off.
		m_TglPlay.SetOn(!play);
	}

	private void AutoPlayWasClicked(FENNOVO.TextToggle toggle)
	{
		bool play = m_Parent.GetGameManager().IsAutoPlay();
		// Because the toggle is inverted, a toggle value equal to the auto play state means the
		// two disagree after the click, so auto play is flipped. With auto play off and the toggle
		// turned off, false equals false and ChangeAutoPlay runs.
		if (m_TglPlay.isOn() == play)
		{
			m_Parent.GetGameManager().ChangeAutoPlay();
		}
	}

	private void SetSpeed(int speed)
	{
		if (m_BtnSpeed != null)
		{
			m_BtnSpeed.SetText("x" + speed);
		}
	}

	private void MeetEveeClicked(FENNOVO.GUIButtonBase button)
	{
		IxvotraErrors launchRes = m_Parent.GetGameManager().TryToLaunchStoryBattle();
		// Any result other than NoError is shown to the player as an error; on success nothing
		// more happens here.
		if (launchRes != IxvotraErrors.NoError)
		{
			m_Parent.m_MyManager.ShowError(launchRes);
		}
	}

	private void SettingsWasClicked(FENNOVO.GUIButtonBase button)
	{
		m_Parent.m_MyManager.OpenWindow(FENNOVO.GUIWindow.WinType.Settings, FENNOVO.GUIWindow.PrepareType.VisAndLocked, false, true);
	}

	private void SpeedWasClicked(FENNOVO.GUIButtonBase button)
	{
		// ChangeSpeed returns the new speed, which the button then shows as "x" and the number.
		int nextSpeed = GameManager.GetGameManager().ChangeSpeed();
		SetSpeed(nextSpeed);
	}

	private void ShowOrHideButtons()
	{
		PlayerInfo info = m_Parent.GetPlayerInfo();
		int playerLvl = info.m_PlayerLevel;
		m_TglPlay.gameObject.SetActive(playerLvl >= BasicParams.m_TutorialData.m_MinLevelForAutoBattle);
		// The buttons hide when the player may not see the dungeon button or the game mode set
		// m_ButtonsHide.
		bool hide = info.CanShowDungeonButton() == false || m_ButtonsHide;
		m_TopTrm.gameObject.SetActive(!hide);
		m_BtnMeetEvee.Hide(hide || (m_BattleButtonActive == false));
		// Notifications need both visible buttons and enough player level for events.
		m_Notifications.gameObject.SetActive(!hide && playerLvl >= BasicParams.m_TutorialData.m_MinLevelForEvents);
		// The energy price is recalculated on every visibility pass, including when the buttons
		// are hidden.
		SetEnergyPrice();
		// In horizontal GUI mode the camera switches to vertical preparation when hiding and back
		// to horizontal when showing.
		if (hide)
		{
			m_Parent.m_MyManager.HideContainers(false);
			if (FENNOVO.GUIMan.m_GUIGameMode == FENNOVO.GUIMan.GUIGameMode.Horizontal)
			{
				CameraTracker.PrepareForVerticalMode();
			}
		}
		else if (m_ToogleButtonActive)
		{
			m_Parent.m_MyManager.ReturnContainers();
			if (FENNOVO.GUIMan.m_GUIGameMode == FENNOVO.GUIMan.GUIGameMode.Horizontal)
			{
				CameraTracker.PrepareForHorizontalMode();
			}
		}

		// Only the first vertical container's switcher is toggled; the array must have at least
		// one entry.
		m_Parent.m_VertContainers[0].m_Switcher.m_ToggleSwitcher.gameObject.SetActive(!hide && m_ToogleButtonActive);

		m_Parent.ApplyBottomBar(FENNOVO.GUIMan.m_GUIGameMode, hide);
	}

	private void GameModeChanged(GameManager.GameMode mode)
	{
		// Buttons hide when the mode forbids starting a new dungeon or waits for player action.
		m_ButtonsHide = !GameManager.CanStartNewDungeon(mode)
			|| GameManager.GameMode.WaitingForActionsFromPlayer == mode;
		ShowOrHideButtons();
		if (isVisible())
		{
			m_Parent.m_MyManager.m_WinMain.PageChange(FENNOVO.WinMain.PageType.Game);
		}
		// These lines run after ShowOrHideButtons, so during a mode change the fighting state
		// decides the final visibility of the auto play toggle.
		bool fighting = m_Parent.GetGameManager().IsFighting();
		if (m_BtnSpeed != null)
		{
			m_BtnSpeed.gameObject.SetActive(fighting);
		}
		m_TglPlay.gameObject.SetActive(fighting);
		// The timer stays hidden during the tutorial even while fighting.
		m_TimeLeft.gameObject.SetActive(fighting && !m_TutorialActive);
	}

	/// <summary>
	/// After the player loads, the auto play toggle, speed label and buttons are synced to the game
	/// state.
	/// </summary>
	private void PlayerWasLoaded(PlayerInfo pInfo)
	{
		CheckAutoPlay();
		SetSpeed(GameManager.GetGameManager().GetCurrentSpeed());
		CheckButtonsAvailability();
	}

	private void PlanetWasChanged(PlayerInfo pInfo)
	{
		ShowOrHideButtons();
	}

	private void OnResourcesChanged(PlayerInfo.ResourceType type, PlayerInfo pInfo, int deltaValue)
	{
		// Only energy changes matter, and only when the button is visible and the last check found
		// too little energy.
		if (!m_ButtonsHide)
		{
			if (type == PlayerInfo.ResourceType.Energy)
			{
				if (!EnoughEnergy)
				{
					SetEnergyPrice();
				}
			}
		}
	}
	public override void Localize()
	{
		base.Localize();
		m_BtnDungeon.SetLocalizedText(DungeonsManager.DungeonType.Dungeon.ToString());

		m_BtnArena.SetLocalizedText("Arena");
        m_BtnLeaders.SetLocalizedText("Leaders");
		m_BtnFriends.SetLocalizedText("Friends");
	}

	private void DungArenaClicked(FENNOVO.GUIButtonBase btn)
	{
		PlayerInfo info = m_Parent.GetPlayerInfo();
		int playerLvl = info.m_PlayerLevel;
		// Below the arena level a message is shown and the pre-arena window does not open.
		if (playerLvl < BasicParams.m_TutorialData.m_MinLevelForArena)
		{
			m_Parent.m_MyManager.ShowMessage(string.Format(LocalizeHelper.LocalizeString("ArenaLimit"), BasicParams.m_TutorialData.m_MinLevelForArena + 1));
			return;
		}
		m_Parent.m_MyManager.OpenWindow(FENNOVO.GUIWindow.WinType.WinPreArena, FENNOVO.GUIWindow.PrepareType.VisAndLocked, false, true);
	}

	private void DungButtonClicked(FENNOVO.GUIButtonBase btn)
	{
		int playerLvl = m_Parent.GetPlayerInfo().m_PlayerLevel;
		// Below the boss level an error message shows the required level; otherwise the dungeon
		// window opens.
		if (playerLvl < BasicParams.m_TutorialData.m_MinLevelForBosses)
		{
			m_Parent.m_MyManager.m_SmallMessage.ShowErrorMessage(string.Format(LocalizeHelper.LocalizeString("LevelCond"), BasicParams.m_TutorialData.m_MinLevelForBosses));
		}
		else
		{
			m_Parent.m_MyManager.OpenDungeonWindow(DungeonsManager.DungeonType.Dungeon);
		}
	}

	protected override void InShow()
	{
		base.InShow();
		// Showing and hiding this page tell the camera tracker and toggle the vertical-mode
		// background image in opposite directions.
		CameraTracker.SetMainWindowVisible(true);
		m_Parent.m_VerticalModeBackImage.enabled = false;
	}

	protected override void InHide()
	{
		base.InHide();
		CameraTracker.SetMainWindowVisible(false);
		m_Parent.m_VerticalModeBackImage.enabled = true;
	}
}
