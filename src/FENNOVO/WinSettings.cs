/*
 * Runs the settings window. It binds buttons for language, FAQ, save, give up, elements, tutorial,
 * logs and social links, and it has sliders and toggles that pass volume, camera animation and
 * quality changes straight on. Each time it is shown it reloads the current values into those
 * controls. It shows the give-up button only when the game manager allows it, and a game-mode
 * listener removed in InHide keeps that button up to date. The Google Play button signs in and
 * binds the profile, or, after a confirmation, logs out and unbinds it. The leaderboard button is
 * visible only while authorised, and log sending has a 10-second cooldown counted down each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Main;
using FENNOVO;
using Game.Analytics;
using Game.GameCenter;
using Game.Android.Native;

namespace FENNOVO
{
    public class WinSettings : GUIWindow
    {
        /// <summary>
        /// The values index into m_SocialBtns, so the array order must match Forum, GooglePlay,
        /// GooglePlayLeaders.
        /// </summary>
        enum SocialLinks
        {
            Forum = 0,
            GooglePlay,
            GooglePlayLeaders,
            Count
        }

        public Text m_Header;

        public TextButton m_LanguageBtn;
        public TextButton m_ResetBtn;
        public TextButton m_FAQBtn;
        public TextButton m_QuitBtn;
        public TextButton m_SendLogsBtn;
        public TextButton m_GiveUpBtn;
        public TextButton m_ShowElements;
        public TextButton m_PrivacyPolicy;
        public TextButton m_SaveBtn;
        public TextButton[] m_SocialBtns;
        public Text m_VersionText;
		public TextButton m_TutorialBtn;

        public Text m_MusicText;
        public GUIProgressBar m_MusicVolume;
        public Text m_SoundsText;
        public GUIProgressBar m_SoundsVolume;
        public ComplexToggle_New m_CameraToggle;
        public ComplexToggle_New m_HQToggle;
        public Text m_CameraToggleText;
        public Text m_HQToggleText;

        /// <summary>
        /// Seconds left before logs can be sent again; zero or below means ready, and the starting
        /// value of -1 lets the button work at once.
        /// </summary>
        float m_SendLogsCooldown = -1;
        public WinSettings()
        {
        }

        override protected void InInitWindow()
        {
            base.InInitWindow();

            m_ResetBtn.m_OnBtnClickClbck += ResetWasClicked;
            m_GiveUpBtn.m_OnBtnClickClbck += GiveUpWasClicked;
            m_ShowElements.m_OnBtnClickClbck += ElementsWasClicked;
            m_LanguageBtn.m_OnBtnClickClbck += ChangeLanguage;
            m_FAQBtn.m_OnBtnClickClbck += OpenFAQ;

            m_SocialBtns[(int)SocialLinks.Forum].m_OnBtnClickClbck += ForumClicked;
            m_PrivacyPolicy.m_OnBtnClickClbck += PrivacyClicked;
            m_SaveBtn.m_OnBtnClickClbck += SaveClicked;
            m_SocialBtns[(int)SocialLinks.GooglePlay].m_OnBtnClickClbck += GPClicked;
            m_SocialBtns[(int)SocialLinks.GooglePlayLeaders].m_OnBtnClickClbck += GPLeadersClicked;

            m_ResetBtn.gameObject.SetActive(false);
            m_QuitBtn.gameObject.SetActive(false);

            m_SendLogsBtn.m_OnBtnClickClbck += SendLogsClicked;

            m_SoundsVolume.m_Slider.onValueChanged.AddListener(OnSoundsVolumeChanged);
            m_MusicVolume.m_Slider.onValueChanged.AddListener(OnMusicVolumeChanged);
            m_CameraToggle.onValueChanged.AddListener(OnCameraAnimChanged);
            m_HQToggle.onValueChanged.AddListener(OnHQChanged);
			m_TutorialBtn.m_OnBtnClickClbck += TutorialCompleted;
        }

		/// <summary>
		/// Asks a confirmation question; on yes, TutorialRequired sends an analytics event and
		/// shows a localized message.
		/// </summary>
		void TutorialCompleted(GUIButtonBase btn)
		{
			m_MyManager.ShowQuestion("Tutorial_d", TutorialRequired, null);
		}

		void TutorialRequired()
		{
            AnalyticsEvents.m_Instance.SendCustomEvent("TutorialRequested");

			m_MyManager.ShowLocalizedMessage("Tutorial_no");
		}

        protected override void InUpdateObject(float deltaTime)
        {
            base.InUpdateObject(deltaTime);

            // Counts only while the cooldown is running, so once it is ready the label is not
            // rewritten every frame.
            if (m_SendLogsCooldown > 0)
            {
                m_SendLogsCooldown -= deltaTime;

                // Adding 0.8 before truncating rounds the shown seconds up for most of each
                // second: 9.3 left gives 10.1 and shows 10, while 9.1 gives 9.9 and shows 09. D2
                // pads the number to two digits.
                if (m_SendLogsCooldown <= 0)
                    m_SendLogsBtn.SetText("Send Logs");
                else
                    m_SendLogsBtn.SetText(string.Format("Wait: {0:D2}", (int)(m_SendLogsCooldown + 0.8f)));
            }
        }

        void OnSoundsVolumeChanged(float value)
        {
            // Updates the bar fill to match the slider before the volume is applied.
            m_SoundsVolume.UpdateRightProgress(value);
            SoundManager.ChangeSoundsVolume(value);
        }

        void OnMusicVolumeChanged(float value)
        {
            m_MusicVolume.UpdateRightProgress(value);
            SoundManager.ChangeMusicVolume(value);
        }

        void OnCameraAnimChanged(bool value)
        {
            CameraTracker.ChangeCameraAnimation(value);
        }

        void OnHQChanged(bool value)
        {
            CameraTracker.m_Instance.ChangeHighQuality(value);
        }

        void GPClicked(GUIButtonBase btn)
        {
            // When already logged in, the button logs out. After confirmation it logs out, unbinds
            // the profile, and hides the leaderboard button only if the unbind callback reports
            // true.
            if (GameCenter.Instance.IsLoggedIn())
            {
                GetGameManager().GetGUIMan().ShowQuestion("gc_logout", ()=> {
                    // The id is read before Logout and then passed to UnbindGP.
                    string id = GameCenter.Instance.GetUserId();
                    GameCenter.Instance.Logout();

                    ProfileSync.UnbindGP(m_MyManager.GetGameManager(), id, (bool resp)=>{
                        if(resp)SetGooglePlayAuthorized(false);
                    });

                }, ()=> { });
            } else
            {
                // When not logged in, it initialises and signs in, and the buttons follow the
                // sign-in result. Only a successful sign-in binds the profile, with OnBinded
                // handling the outcome.
                GameCenter.Instance.Init();
                GameCenter.Instance.SignIn((bool res) => {
                    SetGooglePlayAuthorized(res);
                    if (res)
                        ProfileSync.BindGP(m_MyManager.GetGameManager(), OnBinded);
                });
            }
        }

        void GPLeadersClicked(GUIButtonBase btn)
        {
            GameCenter.Instance.GetLeaderboardManager().Show();
        }

        void DiscrodClicked(GUIButtonBase btn)
        {
            Application.OpenURL(BasicParams.m_GameConstants.m_DiscordLink);
        }

        void SaveClicked(GUIButtonBase btn)
        {
            GetGameManager().SaveProgress();
            m_MyManager.ShowLocalizedMessage("save_complete");
        }

        void PrivacyClicked(GUIButtonBase btn)
        {
            Application.OpenURL("http://privacy.studio.example/");
        }

        void ForumClicked(GUIButtonBase btn)
        {
            Application.OpenURL("http://forum.studio.example/index.php?/forum/49-hero-masters/");
        }

        void ChangeLanguage(GUIButtonBase btn)
        {
            m_MyManager.OpenWindow(WinType.Language, PrepareType.Hidden, true);
        }

        void OpenFAQ(GUIButtonBase btn)
        {
            var pInfo = GameManager.GetGameManager().GetPlayerInfo();
            GameManager.GetGameManager().GetEventManager().OnOpenFAQ(pInfo);
            
            m_MyManager.OpenWindow(WinType.WinFAQ, PrepareType.Hidden, true);
        }

        void ResetWasClicked(GUIButtonBase btn)
        {
            m_MyManager.ShowQuestion("ConfirmReset", GetGameManager().ResetProfile);
        }

        void SendLogsClicked(GUIButtonBase btn)
        {
            // Clicks during the cooldown are ignored.
            if (m_SendLogsCooldown <= 0f)
            {
                m_SendLogsCooldown = 10f;
                Debug.LogError("SEND Logs");
                LogsHelper.SendLogs();
            }
        }

        void QuitWasClicked(GUIButtonBase btn)
        {
            m_MyManager.ShowQuestion("ConfirmQuit", Application.Quit);
        }

        void GiveUpConfirmed()
        {
            // The window closes before the game manager gives up.
            CloseWindow();
            GetGameManager().GiveUp();
        }

        void GiveUpWasClicked(GUIButtonBase btn)
        {
            m_MyManager.ShowQuestion("ConfirmGiveUp", GiveUpConfirmed);
        }

        void ElementsWasClicked(GUIButtonBase btn)
        {
            m_MyManager.OpenWindow(WinType.WinElements, PrepareType.Closed, false, true);
        }

        /// <summary>
        /// The Google Play button stays visible either way; only the leaderboard button depends on
        /// authorisation.
        /// </summary>
        void SetGooglePlayAuthorized(bool authorized)
        {
            m_SocialBtns[(int)SocialLinks.GooglePlay].gameObject.SetActive(true);
            m_SocialBtns[(int)SocialLinks.GooglePlayLeaders].gameObject.SetActive(authorized);
        }

        void OnBinded(ProfileSync.BindInfo res)
        {

            // A profile bound to another account opens the conflict window. The other listed
            // outcomes are only logged, and unlisted errors fall through with no action.
            switch (res.m_IxvotraError)
            {
                case IxvotraErrors.NoError:
                    Debug.LogWarning("OnBinded");
                    break;
                case IxvotraErrors.BoundToAnotherAcc:
                    m_MyManager.ShowConflictWindow(res);
                    break;
                case IxvotraErrors.CantGetToken:
                    Debug.LogWarning("CantGetToken");
                    break;
                case IxvotraErrors.CantLogin:
                    Debug.LogWarning("CantLogin");
                    break;
            }
            
        }

        protected override void InShow()
        {
            base.InShow();

            m_GiveUpBtn.gameObject.SetActive(GetGameManager().CanGiveUp());

            var evMan = GetEventManager();
            evMan.AddGameModeChangeListener(GameModeChanged);

			// The format arguments are in reverse order: {1} is the login and {0} is the bundle
			// version.
			m_VersionText.text = string.Format("PlayerID: {1}\nGame Version: {0}", CurrentBundleVersion.version, Game.Utils.PlayerPrefsHelper.GetLogin());
            m_SoundsVolume.SetProgress(SoundManager.GetSoundsSliderValue(), true);
            m_MusicVolume.SetProgress(SoundManager.GetMusicSliderValue(), true);

            m_CameraToggle.isOn = CameraTracker.CanAnimateCamera();
            m_HQToggle.isOn = CameraTracker.m_Instance.IsHighQuality();

            // on show check socials
            SetGooglePlayAuthorized(GameCenter.Instance.IsLoggedIn() && GameCenter.Instance.WasRegisteredSuccessfully());
        }

        /// <summary>
        /// The mode argument is unused; the button is re-evaluated from the game manager on each
        /// mode change.
        /// </summary>
        void GameModeChanged(GameManager.GameMode mode)
        {
            m_GiveUpBtn.gameObject.SetActive(GetGameManager().CanGiveUp());
        }

        protected override void InHide()
        {
            base.InHide();

            var evMan = GetEventManager();
            evMan.RemoveGameModeChangeListener(GameModeChanged);
        }

        public override void Localize()
        {
            base.Localize();

            m_LanguageBtn.SetLocalizedText("Language");
            m_ResetBtn.SetLocalizedText("Reset");
            m_QuitBtn.SetLocalizedText("Quit");
            m_GiveUpBtn.SetLocalizedText("GiveUp");
            m_ShowElements.SetLocalizedText("Elements");
            m_SaveBtn.SetLocalizedText("Save");

            m_MusicText.text = LocalizeHelper.LocalizeString("Music");
            m_SoundsText.text = LocalizeHelper.LocalizeString("Sounds");

            m_Header.text = LocalizeHelper.LocalizeString("Settings");

            m_HQToggleText.text = LocalizeHelper.LocalizeString("Settings_HQ");
            m_CameraToggleText.text = LocalizeHelper.LocalizeString("Settings_Camera");

            m_SocialBtns[(int)SocialLinks.Forum].SetLocalizedText("JoinForum");
            // The Google Play label is set as fixed text rather than looked up through
            // localization.
            m_SocialBtns[(int)SocialLinks.GooglePlay].SetText("Google Play");
            m_SocialBtns[(int)SocialLinks.GooglePlayLeaders].SetLocalizedText("Leaderboards");
			m_TutorialBtn.SetLocalizedText("Tutorial");
        }
    }
}
