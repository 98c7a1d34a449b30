using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Game.Main;
using Game.Network.HeroMasters;
using Game.Utils;

namespace FENNOVO
{
    /// <summary>
    /// The manager of the "GUI" scene: owns the windows, opens and closes them, shows questions,
    /// messages and story messages, the match results and the tutorial hints.
    /// </summary>
    public class GUIMan : MonoBehaviour
    {
        public enum GUIGameMode
        {
            Horizontal,
            Vertical
        }

        public static GUIGameMode m_GUIGameMode;

        private const float HorizontalRefAspect = 16f / 9f;
        private const float VerticalRefAspect = 9f / 16f;
        private const float BlackScreenFadeTime = 0.5f;
        private const float LevelUpShowTime = 3f;

        #region Windows
        public WinMain m_WinMain;
        public WinFriends m_WinFriends;
        public WinLanguage m_WinLanguage;
        public GUIWindow m_WinFAQ;
        public GUIWindow m_WinElements;
        public WinPreArena m_WinPreArena;
        public WinAllHeroes m_WinAllHeroes;
        public GUIOneHeroWindow m_WinOneHero;
        public WinSettings m_WinSettings;
        public WinRuneUpgrade m_WinRuneUpgrade;
        public WinChancesTable m_WinChancesTable;
        public GUISummonWindow m_WinSummon;
        public WinRunes m_WinRunes;
        public WinMatchOver m_WinMatchOver;
        public WinDungeons m_WinDungeons;
        public WinQuestion m_WinQuestion;
        public WinStoryMessage m_WinStoryMessage;
        #endregion

        public GUISmallMessage m_SmallMessage;
        public GUISmallMessage m_GestureMessage;
        public GUIStageName m_StageName;
        public GUIInvisibleLocker m_InvisibleLocker;
        public Image m_BlackScreen;

        private class OpenedWindow
        {
            public GUIWindow m_Window;
            public GUIWindow m_Below;
            public GUIWindow.PrepareType m_Prepare;
            public bool m_Saved;
        }

        private GameManager m_GameManager;
        private Dictionary<GUIWindow.WinType, GUIWindow> m_WindowsByType = new Dictionary<GUIWindow.WinType, GUIWindow>();
        private List<GUIWindow> m_AllWindows = new List<GUIWindow>();
        private List<OpenedWindow> m_OpenedWindows = new List<OpenedWindow>();
        private int m_BossIndex;
        private bool m_PlayerInfoHiddenWithContainers;
        private PrefabManagerUI.PrefabInfoUI m_ArrowHint;
        private UnityAction m_BattleStartClbck;
        private UnityAction m_TutorialClbck;
        private string m_TutorialMonsterName;
        private bool m_RunesTutorialWaits;

        private void Awake()
        {
            m_GUIGameMode = Screen.width >= Screen.height ? GUIGameMode.Horizontal : GUIGameMode.Vertical;
        }

        private void Start()
        {
            GameManager.GetGameManager().GUIWasLoaded(this);
        }

        public static float GetRefAspectForCurrMode()
        {
            return m_GUIGameMode == GUIGameMode.Horizontal ? HorizontalRefAspect : VerticalRefAspect;
        }

        public void Init(GameManager manager)
        {
            m_GameManager = manager;

            RegisterWindow(GUIWindow.WinType.Main, m_WinMain);
            RegisterWindow(GUIWindow.WinType.Friends, m_WinFriends);
            RegisterWindow(GUIWindow.WinType.RuneUpgrade, m_WinRuneUpgrade);
            RegisterWindow(GUIWindow.WinType.ChancesTable, m_WinChancesTable);
            RegisterWindow(GUIWindow.WinType.Language, m_WinLanguage);
            RegisterWindow(GUIWindow.WinType.WinFAQ, m_WinFAQ);
            RegisterWindow(GUIWindow.WinType.WinElements, m_WinElements);
            RegisterWindow(GUIWindow.WinType.Settings, m_WinSettings);
            RegisterWindow(GUIWindow.WinType.WinPreArena, m_WinPreArena);
            RegisterWindow(GUIWindow.WinType.AllHeroes, m_WinAllHeroes);
            RegisterWindow(GUIWindow.WinType.WinSummon, m_WinSummon);
            m_AllWindows.Add(m_WinRunes);
            m_AllWindows.Add(m_WinMatchOver);
            m_AllWindows.Add(m_WinDungeons);
            m_AllWindows.Add(m_WinQuestion);
            m_AllWindows.Add(m_WinStoryMessage);
            m_AllWindows.Add(m_WinOneHero);

            for (int i = 0; i < m_AllWindows.Count; i++)
            {
                m_AllWindows[i].InitWindow(this);
            }
            for (int i = 0; i < m_AllWindows.Count; i++)
            {
                m_AllWindows[i].gameObject.SetActive(false);
            }
            m_WinRunes.SetHeroBar(m_WinMain.m_PageMonsters.m_HeroBar);

            m_SmallMessage.gameObject.SetActive(false);
            m_GestureMessage.gameObject.SetActive(false);
            m_StageName.gameObject.SetActive(false);
            m_BlackScreen.gameObject.SetActive(false);

            LocalizeEverything();
            m_WinMain.Show();
            manager.GetEventManager().AddPlayerLevelUpListener(PlayerLevelUp);
            manager.GetEventManager().AddMatchOverListener(MatchIsOver);
            manager.GetEventManager().AddGameModeChangeListener(GameModeChanged);
        }

        private void RegisterWindow(GUIWindow.WinType type, GUIWindow window)
        {
            m_WindowsByType[type] = window;
            m_AllWindows.Add(window);
        }

        public GameManager GetGameManager()
        {
            return m_GameManager;
        }

        public void UpdateObject(float deltaTime)
        {
            for (int i = 0; i < m_AllWindows.Count; i++)
            {
                m_AllWindows[i].UpdateObject(deltaTime);
            }
            m_SmallMessage.UpdateObject(deltaTime);
            m_GestureMessage.UpdateObject(deltaTime);
            KeepArrowOnTutorialMonster();
        }

        public void LocalizeEverything()
        {
            for (int i = 0; i < m_AllWindows.Count; i++)
            {
                m_AllWindows[i].Localize();
            }
        }

        #region Windows
        public GUIWindow GetWindowByType(GUIWindow.WinType type)
        {
            GUIWindow window;
            m_WindowsByType.TryGetValue(type, out window);
            return window;
        }

        /// <summary>
        /// Returns false when the window can't be opened now: while a story message is read or
        /// while the screen is locked for loading.
        /// </summary>
        public bool OpenWindow(GUIWindow.WinType type, GUIWindow.PrepareType prepare, bool p_saveCurrWindow = false, bool p_closeOthers = false, UnityAction p_onClose = null)
        {
            GUIWindow window = GetWindowByType(type);
            if (window == null || m_WinStoryMessage.IsBusy() || m_InvisibleLocker.IsLoading())
            {
                return false;
            }
            if (p_closeOthers)
            {
                CloseAllWindowsButMain();
            }
            OpenWindow(window, prepare, p_saveCurrWindow);
            if (p_onClose != null)
            {
                window.AddCloseCallback(p_onClose);
            }
            return true;
        }

        public void OpenWindow(GUIWindow window, GUIWindow.PrepareType prepare = default(GUIWindow.PrepareType), bool p_saveCurrWindow = false)
        {
            if (window.IsShown())
            {
                return;
            }
            GUIWindow below = GetTopWindow();
            if (below == m_WinQuestion)
            {
                // a question stays on top until it is answered: the window opens under it
                CloseWindow(m_WinQuestion);
                OpenWindow(window, prepare, p_saveCurrWindow);
                OpenWindow(m_WinQuestion, GUIWindow.PrepareType.VisAndLocked, true);
                return;
            }
            switch (prepare)
            {
                case GUIWindow.PrepareType.VisAndLocked:
                    below.SetLocked(true);
                    break;
                case GUIWindow.PrepareType.Hidden:
                    if (p_saveCurrWindow || below == m_WinMain)
                    {
                        below.Hide();
                    }
                    else
                    {
                        CloseWindow(below);
                        below = null;
                    }
                    break;
                case GUIWindow.PrepareType.Closed:
                    if (below != m_WinMain)
                    {
                        CloseWindow(below);
                        below = null;
                    }
                    break;
            }
            m_OpenedWindows.Add(new OpenedWindow { m_Window = window, m_Below = below, m_Prepare = prepare, m_Saved = p_saveCurrWindow });
            window.Show();
        }

        private GUIWindow GetTopWindow()
        {
            return m_OpenedWindows.Count > 0 ? m_OpenedWindows[m_OpenedWindows.Count - 1].m_Window : m_WinMain;
        }

        private bool IsOpened(GUIWindow window)
        {
            if (window == m_WinMain)
            {
                return true;
            }
            for (int i = 0; i < m_OpenedWindows.Count; i++)
            {
                if (m_OpenedWindows[i].m_Window == window)
                {
                    return true;
                }
            }
            return false;
        }

        public void CloseWindow(GUIWindow window)
        {
            int index = m_OpenedWindows.FindIndex(opened => opened.m_Window == window);
            if (index < 0)
            {
                return;
            }
            OpenedWindow record = m_OpenedWindows[index];
            m_OpenedWindows.RemoveAt(index);
            window.Hide();

            GUIWindow below = record.m_Below;
            if (below != null && IsOpened(below))
            {
                switch (record.m_Prepare)
                {
                    case GUIWindow.PrepareType.VisAndLocked:
                        below.SetLocked(false);
                        break;
                    case GUIWindow.PrepareType.Hidden:
                        if (!below.IsShown())
                        {
                            below.Show();
                        }
                        break;
                }
            }
            window.WindowWasClosed();
        }

        public void CloseAllWindowsButMain()
        {
            while (m_OpenedWindows.Count > 0)
            {
                CloseWindow(m_OpenedWindows[m_OpenedWindows.Count - 1].m_Window);
            }
            m_WinStoryMessage.DropMessages();
        }

        public void SwitchPage(WinMain.PageType type)
        {
            m_WinMain.PageChange(type);
        }

        public void OpenDungeonWindow(DungeonsManager.DungeonType type)
        {
            m_WinDungeons.ShowDungeons(type);
        }

        public void OfferHeroSlotsPurchase()
        {
            PlayerInfo pInfo = m_GameManager.GetPlayerInfo();
            if (!BasicParams.CanPurchaseMoreExtensions(pInfo.m_ExtentionsBought))
            {
                ShowLocalizedMessage("NoMoreSlots");
                return;
            }
            BasicParams.Price price = BasicParams.GetPriceForExtention(pInfo.m_ExtentionsBought).m_OriginalPrice;
            BasicParams.Price.OneResource resource = price.m_Resourses[0];
            string question = string.Format(LocalizeHelper.LocalizeString("BuySlots"), BasicParams.GetSlotsPerExtention(), resource.m_Amount, LocalizeHelper.LocalizeResources(resource.m_Type));
            ShowQuestionAlreadyLocalized(question, delegate
            {
                IxvotraErrors error = pInfo.PurchaseSlotExpansion(price);
                if (error != IxvotraErrors.NoError)
                {
                    ShowError(error);
                }
            });
        }

        public void ShowConflictWindow(ProfileSync.BindInfo info)
        {
            BindNetworkServiceResponse response = info.m_Response;
            ShowQuestion("AccountConflict", delegate
            {
                ProfileSync.Load(m_GameManager, (string)response.Value["login"], response.Network, response.NetworkId, response.NetworkKey, ConflictWasResolved);
            }, delegate
            {
                ProfileSync.Resolve(m_GameManager, response.Network, response.NetworkId, response.NetworkKey, ConflictWasResolved);
            });
        }

        private void ConflictWasResolved(ProfileSync.BindInfo info)
        {
            if (info.m_IxvotraError != IxvotraErrors.NoError)
            {
                ShowError(info.m_IxvotraError);
            }
        }
        #endregion

        #region Messages
        public void ShowQuestion(string key, UnityAction yes, UnityAction no = null)
        {
            m_WinQuestion.AddQuestion(LocalizeHelper.LocalizeString(key), yes, no);
        }

        public void ShowQuestionAlreadyLocalized(string question, UnityAction yes)
        {
            m_WinQuestion.AddQuestion(question, yes, null);
        }

        public void ShowError(IxvotraErrors error)
        {
            m_WinQuestion.AddMessage(LocalizeHelper.LocalizeError(error), null);
        }

        public void ShowMessage(string text)
        {
            m_WinQuestion.AddMessage(text, null);
        }

        public void ShowLocalizedMessage(string key)
        {
            m_WinQuestion.AddMessage(LocalizeHelper.LocalizeString(key), null);
        }

        public void ShowTextOnTheScreen(string text)
        {
            m_SmallMessage.ShowMessage(text);
        }

        public void ShowGestureMessage(string key)
        {
            m_GestureMessage.ShowMessage(LocalizeHelper.LocalizeString(key));
        }

        public void ShowSmallGestureMessage(string key)
        {
            m_SmallMessage.ShowMessage(LocalizeHelper.LocalizeString(key));
        }

        /// <summary>
        /// Returns false while other story messages are still read.
        /// </summary>
        public bool ShowStoryMessage(string key, UnityAction callback, int iconIndex = 0, PrefabManager.CharacterName unit = PrefabManager.CharacterName.Viky)
        {
            if (m_WinStoryMessage.IsBusy())
            {
                return false;
            }
            m_WinStoryMessage.StartMessages(key, callback, iconIndex, unit);
            return true;
        }

        public void AddStoryMessage(string key, int iconIndex = 0, PrefabManager.CharacterName unit = PrefabManager.CharacterName.Viky)
        {
            if (m_WinStoryMessage.IsBusy())
            {
                m_WinStoryMessage.AddMessage(key, iconIndex, unit);
            }
            else
            {
                m_WinStoryMessage.StartMessages(key, null, iconIndex, unit);
            }
        }

        public bool ShowNewStory(DungeonsManager.Dungeon dungeon, UnityAction callback)
        {
            if (m_WinStoryMessage.IsBusy())
            {
                return false;
            }
            m_WinQuestion.AddMessage(string.Format("{0}\n{1}", LocalizeHelper.LocalizeString("NewStory"), LocalizeHelper.LocalizeString(dungeon.m_DungeonName)), callback);
            return true;
        }
        #endregion

        #region Match
        public void ShowStageName(DungeonsManager.DungeonLevel level, int wave)
        {
            m_StageName.ShowNewLevel(level, wave);
        }

        public void ShowMatchOver(WinMatchOver.MatchResult result, DungeonsManager.DungeonLevel.LevelDrop drop, DungeonsManager.DungeonLevel level)
        {
            m_WinMatchOver.ShowMatchOver(result, drop, level);
        }

        public void ShowArenaOver(WinMatchOver.MatchResult result, DungeonsManager.DungeonLevel.LevelDrop drop)
        {
            m_WinMatchOver.ShowArenaOver(result, drop);
        }

        public void ShowMatchOverEvee(WinMatchOver.MatchResult result, DungeonsManager.DungeonLevel level, int playerLevel)
        {
            m_WinMatchOver.ShowMatchOverEvee(result, level, playerLevel);
        }

        public void SetStoryMatchOverMessage(WinMatchOver.StoryCompleteResult result)
        {
            m_WinMatchOver.SetStoryMatchOverMessage(result);
        }

        public void MakeShortMatchOver(UnityAction callback)
        {
            m_WinMatchOver.MakeShortMatchOver(callback);
        }

        /// <summary>
        /// Fades the screen to black, then hands the callback the action that removes the black
        /// screen again.
        /// </summary>
        public void ShowChangeWorld(UnityAction<UnityAction> blackScreenIsUp)
        {
            StartCoroutine(FadeBlackScreen(true, blackScreenIsUp));
        }

        private void RemoveBlackScreen()
        {
            StartCoroutine(FadeBlackScreen(false, null));
        }

        private IEnumerator FadeBlackScreen(bool fadeIn, UnityAction<UnityAction> blackScreenIsUp)
        {
            m_BlackScreen.gameObject.SetActive(true);
            float t = 0f;
            while (t < BlackScreenFadeTime)
            {
                t += UnityEngine.Time.unscaledDeltaTime;
                float alpha = Mathf.Clamp01(t / BlackScreenFadeTime);
                m_BlackScreen.color = new Color(0f, 0f, 0f, fadeIn ? alpha : 1f - alpha);
                yield return null;
            }
            if (fadeIn)
            {
                blackScreenIsUp(RemoveBlackScreen);
            }
            else
            {
                m_BlackScreen.gameObject.SetActive(false);
            }
        }

        private void PlayerLevelUp(PlayerInfo pInfo, int deltaLevel, int timeSec)
        {
            StartCoroutine(ShowLevelUp(pInfo.GetPlayerLevelForUI()));
        }

        private IEnumerator ShowLevelUp(int newLevel)
        {
            PrefabManagerUI.PrefabInfoUIWithComponent<GUILevelUp> levelUp = PrefabManagerUI.GetInstantiatedPrefab(PrefabManagerUI.GUIPrefabs.LevelUp, PrefabManagerUI.GetPrefabInfoUIWithComponent<GUILevelUp>, null, this, m_WinMain.m_RectTransform) as PrefabManagerUI.PrefabInfoUIWithComponent<GUILevelUp>;
            levelUp.m_Component.Show(newLevel);
            yield return new WaitForSeconds(LevelUpShowTime);
            levelUp.ReturnPrefab(this);
        }

        public HPBar GetBossHPBar()
        {
            return m_WinMain.GetBossHPBar(m_BossIndex++);
        }

        public void ResetBossIndex()
        {
            m_BossIndex = 0;
            m_WinMain.HideBossHPBars();
        }

        /// <summary>
        /// Hides the bottom bars, and the player's bar too when hideAll is set.
        /// </summary>
        public void HideContainers(bool hideAll)
        {
            m_PlayerInfoHiddenWithContainers = hideAll;
            m_WinMain.ShowContainers(false, hideAll);
        }

        public void ReturnContainers()
        {
            m_WinMain.ShowContainers(true, m_PlayerInfoHiddenWithContainers);
            m_PlayerInfoHiddenWithContainers = false;
        }

        public List<PrefabManager.PrefabInfoGameObject> MakeBlackScreenAndHideContainers(bool hideAll)
        {
            HideContainers(hideAll);
            List<PrefabManager.PrefabInfoGameObject> backgrounds = new List<PrefabManager.PrefabInfoGameObject>();
            PrefabManager.PrefabInfoGameObject background = PrefabManagerUI.GetInstantiatedPrefab(PrefabManagerUI.GUIPrefabs.BlackBackground, PrefabManagerUI.GetPrefabInfoUI, null, this, m_WinMain.m_RectTransform) as PrefabManager.PrefabInfoGameObject;
            backgrounds.Add(background);
            return backgrounds;
        }
        #endregion

        #region Tutorial
        private void MakeArrowHint(Transform target)
        {
            RemoveArrowHint();
            m_ArrowHint = PrefabManagerUI.GetInstantiatedPrefab(PrefabManagerUI.GUIPrefabs.ArrowBtn, PrefabManagerUI.GetPrefabInfoUI, null, this, target) as PrefabManagerUI.PrefabInfoUI;
            m_ArrowHint.m_RectTransform.anchoredPosition = PrefabManager.Vector2Zero;
            (m_ArrowHint.m_Initializer as GUIArrowHelper).ChangeSkullAndShieldState(false, false);
        }

        private void RemoveArrowHint()
        {
            if (m_ArrowHint != null)
            {
                m_ArrowHint.ReturnPrefab(this);
                m_ArrowHint = null;
            }
        }

        private GUIPageMain GetPageMain()
        {
            return m_WinMain.GetPageByType<GUIPageMain>();
        }

        private GUIPageMonsters GetPageMonsters()
        {
            return m_WinMain.GetPageByType<GUIPageMonsters>();
        }

        private void WaitForBattleStart(UnityAction callback)
        {
            if (m_BattleStartClbck == null)
            {
                m_GameManager.GetEventManager().AddBattleIsAboutToStartListener(BattleIsAboutToStart);
            }
            m_BattleStartClbck = callback != null ? callback : RemoveArrowHint;
        }

        private void BattleIsAboutToStart()
        {
            m_GameManager.GetEventManager().RemoveBattleIsAboutToStartListener(BattleIsAboutToStart);
            RemoveArrowHint();
            UnityAction callback = m_BattleStartClbck;
            m_BattleStartClbck = null;
            callback();
        }

        public void PrepareStoryHint()
        {
            SwitchPage(WinMain.PageType.Game);
            MakeArrowHint(GetPageMain().m_BtnMeetEvee.transform);
            WaitForBattleStart(null);
        }

        public void PrepareBossHint(UnityAction battleStarted = null)
        {
            SwitchPage(WinMain.PageType.Game);
            MakeArrowHint(GetPageMain().m_BtnMeetEvee.transform);
            WaitForBattleStart(battleStarted);
        }

        public void MakeHintForButton(GUIButtonWithPrice button)
        {
            MakeArrowHint(button.transform);
            WaitForBattleStart(null);
        }

        public void MakeHintForBossButton()
        {
            MakeHintForButton(GetPageMain().m_BtnMeetEvee);
        }

        public void PrepareStoryTutorial(UnityAction battleStarted, string dungeonName, string stageName)
        {
            ShowTextOnTheScreen(string.Format("{0} {1}", LocalizeHelper.LocalizeString(dungeonName), stageName));
            PrepareBossHint(battleStarted);
        }

        private void StartTutorialOnMonstersPage(UnityAction callback, string monsterName, GUIPageMonsters.PageMode mode)
        {
            m_TutorialClbck = callback;
            m_TutorialMonsterName = monsterName;
            SwitchPage(WinMain.PageType.Monsters);
            GUIPageMonsters page = GetPageMonsters();
            page.m_ToggleSwitcher.Show((int)mode);
            if (mode == GUIPageMonsters.PageMode.Page_Summon)
            {
                MakeArrowHint(page.m_EvolutionPage.m_BtnSummon.transform);
                return;
            }
            GUIMonsterButton button = page.GetMonsterButtonByName(monsterName);
            if (button != null)
            {
                MakeArrowHint(button.transform);
            }
        }

        // The monsters page hands its buttons to other monsters when it refreshes; the arrow follows
        // the tutorial's monster.
        private void KeepArrowOnTutorialMonster()
        {
            if (m_TutorialMonsterName == null || m_ArrowHint == null)
            {
                return;
            }
            GUIMonsterButton button = GetPageMonsters().GetMonsterButtonByName(m_TutorialMonsterName);
            if (button != null && m_ArrowHint.m_Transform.parent != button.transform)
            {
                MakeArrowHint(button.transform);
            }
        }

        private void TutorialStepIsDone()
        {
            RemoveArrowHint();
            UnityAction callback = m_TutorialClbck;
            m_TutorialClbck = null;
            m_TutorialMonsterName = null;
            callback();
        }

        public void PrepareSummonTutorial(UnityAction summoned, float delay)
        {
            StartCoroutine(PrepareSummonTutorialWithDelay(summoned, delay));
        }

        private IEnumerator PrepareSummonTutorialWithDelay(UnityAction summoned, float delay)
        {
            yield return new WaitForSeconds(delay);
            StartTutorialOnMonstersPage(summoned, null, GUIPageMonsters.PageMode.Page_Summon);
            m_GameManager.GetEventManager().AddNewScrollMonsterWasSummonedListener(TutorialMonsterWasSummoned);
        }

        private void TutorialMonsterWasSummoned(List<MyMonster> monsters, BasicParams.SummonClass.Summon summon)
        {
            m_GameManager.GetEventManager().RemoveNewScrollMonsterWasSummonedListener(TutorialMonsterWasSummoned);
            TutorialStepIsDone();
        }

        public void PrepareHeroActivationTutorial(UnityAction activated, string monsterName)
        {
            StartTutorialOnMonstersPage(activated, monsterName, GUIPageMonsters.PageMode.Page_General);
            m_GameManager.GetEventManager().AddMyMonsterActivatedListener(TutorialMonsterWasActivated);
        }

        private void TutorialMonsterWasActivated(MyMonster monster)
        {
            if (monster.GetName() != m_TutorialMonsterName)
            {
                return;
            }
            m_GameManager.GetEventManager().RemoveMyMonsterActivatedListener(TutorialMonsterWasActivated);
            TutorialStepIsDone();
        }

        public void PreparePowerUpTutorial(UnityAction poweredUp, string monsterName, string materialName)
        {
            StartTutorialOnMonstersPage(poweredUp, monsterName, GUIPageMonsters.PageMode.Page_Evolution);
            ShowTextOnTheScreen(string.Format("{0} + {1}", LocalizeHelper.GetLocalizedMonsterName(MonstersManager.GetMonsterByName(monsterName)), LocalizeHelper.GetLocalizedMonsterName(MonstersManager.GetMonsterByName(materialName))));
            m_GameManager.GetEventManager().AddMonsterPowerUpListener(TutorialMonsterWasPoweredUp);
        }

        private void TutorialMonsterWasPoweredUp(MyMonster monster)
        {
            if (monster.GetName() != m_TutorialMonsterName)
            {
                return;
            }
            m_GameManager.GetEventManager().RemoveMonsterPowerUpListener(TutorialMonsterWasPoweredUp);
            TutorialStepIsDone();
        }

        // The player's statistics hear the match over after this manager (added before the player),
        // so the level is not complete yet when it is won for the first time.
        private void MatchIsOver(int victoryTeam, int myTeam, GameManager.GameMode mode, DungeonsManager.DungeonLevel level, PlayerInfo info, DungeonsManager.DungeonLevel.LevelDrop drop,
            int gesturesDrawn, int duration, bool gaveUp, int currXSpeed)
        {
            if (victoryTeam == myTeam && mode == GameManager.GameMode.BossFight && level.m_LevelOrder == RunesTutorial.StageNum
                && level.m_DungeonDifficulty.m_Difficulty == RunesTutorial.Difficulty && level.m_DungeonDifficulty.m_Dungeon.m_DungeonName == RunesTutorial.LocationName
                && !info.IsLevelComplete(level))
            {
                m_RunesTutorialWaits = true;
            }
        }

        // The runes tutorial starts back on the main screen; each step starts the next when it closes.
        private void GameModeChanged(GameManager.GameMode mode)
        {
            if (!m_RunesTutorialWaits || mode != GameManager.GameMode.Preparations)
            {
                return;
            }
            m_RunesTutorialWaits = false;
            PlayerInfo pInfo = m_GameManager.GetPlayerInfo();
            RunesTutorial.StartTutorialGiveRune(pInfo, delegate
            {
                RunesTutorial.StartTutorialEngrave(pInfo, delegate
                {
                    RunesTutorial.StartTutorialPowerUp(pInfo, RemoveArrowHint);
                });
            });
        }

        public void ShowRuneDrop(Rune rune, UnityAction closed, bool showSell)
        {
            m_WinRunes.ShowRuneDrop(rune, showSell);
            m_WinRunes.AddCloseCallback(closed);
        }

        public void PrepareRuneEngraveTutorial(UnityAction closed, MyMonster monster, Rune rune)
        {
            SwitchPage(WinMain.PageType.Monsters);
            GUIPageMonsters page = GetPageMonsters();
            page.m_ToggleSwitcher.Show((int)GUIPageMonsters.PageMode.Page_General);
            GUIMonsterButton button = page.GetMonsterButton(monster);
            if (button != null)
            {
                page.m_HeroBar.SelectMonster(button);
            }
            m_WinRunes.ShowRuneInfo(rune, delegate
            {
                RemoveArrowHint();
                closed();
            });
            MakeArrowHint(m_WinRunes.GetEngraveButton().transform);
        }

        // Shows the rune that the engrave step has just engraved (still held by the first rune info), so its power-up button is on screen.
        public void PrepareRuneUpgradeTutorial(UnityAction closed)
        {
            m_WinRunes.ShowEngravedRuneInfo(m_WinRunes.m_RuneInfo[0].m_Rune, null);
            MakeArrowHint(m_WinRunes.GetPowerUpButtonOnEngradedRunes().transform);
            m_WinRuneUpgrade.AddCloseCallback(delegate
            {
                RemoveArrowHint();
                closed();
            });
        }
        #endregion
    }
}
