/*
 * Runs the scripted tutorial as a state machine whose current step is the integer phase stored on
 * the player info, which persists as the player's progress. Each step change goes through
 * PrepareGameForThePhase, which records the phase and sets up waves, hints, windows and event
 * listeners. Progress comes from outside callers (PrepareNextWave when a wave is cleared,
 * TryToDropATutorialItem at a drop, ShowMessageAfterDefeatingEvee after the boss fight) and from
 * GUI and event callbacks registered here. Many steps advance by setting the phase to the next
 * enum value, so the declaration order of TutorialPhase is the order of play. Coroutines run on
 * the animations manager and wait on a static flag that the message-closed callback clears.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Analytics;
using Game.Main;
using UnityEngine;
using UnityEngine.Events;
using FENNOVO;

public class Tutorial
{
    /// <summary>
    /// Values are stored as ints on the player and compared with &lt; and &gt;=, so reordering or
    /// inserting members changes saved progress and every phase + 1 step.
    /// </summary>
    public enum TutorialPhase {
        Greetings,
        BattleStarts1,
        BattleStarts2,
        LevelingToLevel2,
        Level2,
        FightingWave1,
        FightingWave2,
        SummonTutorial,
        ActivateTutorial,
        FightingWave3,
        FightingWave4,
        SummonTutorial2,
        PowerUpTutorial,
        LevelingToLevel3,
        Level3,
        FightingWave5,
        ShowElements,
        FightingWave6,
        ElementsHint,
        FightingWave7,
        Story,
        Story2,
        
        /// <summary>
        /// Set apart from the real steps so that any stored value below it means the tutorial is
        /// still running.
        /// </summary>
        TutorialEnded = 30000
    };

    /// <summary>
    /// Starts at 1 so each member equals the wave number passed to the tutorial data.
    /// </summary>
    enum TutorialWaves {
        Wave1 = 1,
        Wave2,
        Wave3,
        Wave4,
        Wave5,
        Wave6,
    };

    private const float EnergySpeedIncrease = 4.0f;
    /// <summary>
    /// Reset to false on every phase change and at completion; set to true only in BattleStarts1,
    /// BattleStarts2 and LevelingToLevel2.
    /// </summary>
    public static bool TutorialFastEnergy = false;

    private PlayerInfo m_PlayerInfo;

    private GUIMan m_GUIMan;

    private PrefabManagerUI.PrefabInfoUIWithComponent<GUIPlayerInfo> m_ExperienceBar;
    private PrefabManagerUI.PrefabInfoUIWithComponent<GUIButtonWithPrice> m_ButtonBoss;
    /// <summary>
    /// Filled by the GUI when the black screen is made and emptied by ReturnContainers; Level2
    /// recreates it only when it is null.
    /// </summary>
    private List<PrefabManager.PrefabInfoGameObject> m_BlackBackgrounds;

    /// <summary>
    /// Gestures held back for the BattleStarts2 lesson; released on the first super-attack-ready
    /// event and then set to null so the release happens once.
    /// </summary>
    private List<GameGestures.GestureType> m_RemoveGestures;
    private PrefabManagerUI.PrefabInfoUI m_GestureHint;

    public const string dungName = "Location 01";

    /// <summary>
    /// Static and shared by every coroutine here and by both ShowVikyMessages overloads: set to
    /// true before a message is shown, cleared by StoryMessageWasClosed2, and polled by loops that
    /// wait for the player to close the message.
    /// </summary>
    private static bool m_WaitingForTheMessage;

    /// <summary>
    /// Requires the game manager and its GUI manager to be ready, since the starting phase
    /// immediately builds UI and places waves.
    /// </summary>
    public Tutorial(PlayerInfo pInfo)
    {
        m_PlayerInfo = pInfo;
        m_GUIMan = pInfo.GetGameManager().GetGUIMan();

        // Players at levels 1, 2 or 3 restart from the start of that level's block with experience
        // set to 0; any other level keeps its stored phase unchanged.
        switch (m_PlayerInfo.m_PlayerLevel) {
            case 1:
                pInfo.m_LastTutorialPhase = (int)TutorialPhase.Greetings;
                m_PlayerInfo.SetResources(PlayerInfo.ResourceType.Experience, 0);
                break;
            case 2:
                pInfo.m_LastTutorialPhase = (int)TutorialPhase.Level2;
                m_PlayerInfo.SetResources(PlayerInfo.ResourceType.Experience, 0);
                break;
            case 3:
                pInfo.m_LastTutorialPhase = (int)TutorialPhase.Level3;
                m_PlayerInfo.SetResources(PlayerInfo.ResourceType.Experience, 0);
                break;
        }
        // Re-entering the phase rebuilds its setup, so a resumed session gets the same waves and
        // hints as a fresh one.
        PrepareGameForThePhase((TutorialPhase)pInfo.m_LastTutorialPhase);

        // These two listeners live for the whole tutorial and are removed only in ClearTutorial.
        EventManager evManager = pInfo.GetEventManager();
        evManager.AddPlayerReadyToLevelUpListener(PlayerReadyToLevelUp);
        evManager.AddNewMonsterWasSummonedListener(NewMonsterWasSummoned);
    }

    /// <summary>
    /// True for every phase, including Story2, and false only for TutorialEnded (30000) or higher.
    /// </summary>
    public static bool DoINeedTutorial(int lastPhase)
    {
        return lastPhase < (int)TutorialPhase.TutorialEnded;
    }

    /// <summary>
    /// Only the first monster in the list is checked, so the list is expected to hold at least one
    /// entry.
    /// </summary>
    private void NewMonsterWasSummoned(List<MyMonster> monsters)
    {
        MyMonster summonedMonster = monsters[0];
        if (summonedMonster.GetName() == BasicParams.m_TutorialData.m_SummonedMonster) {
            // Adds max experience minus twice the per-battle tutorial experience minus one; with
            // max 100 and 20 per battle the monster gets 59.
            summonedMonster.AddExperience(summonedMonster.GetMaxExperience() - BasicParams.m_TutorialData.m_ExperienceForBattles * 2 - 1, false);
        }
    }

    /// <summary>
    /// Undoes the constructor's subscriptions; called only from CompleteTutorial.
    /// </summary>
    private void ClearTutorial()
    {
        EventManager evManager = m_PlayerInfo.GetEventManager();
        evManager.RemovePlayerReadyToLevelUpListener(PlayerReadyToLevelUp);
        evManager.RemoveNewMonsterWasSummonedListener(NewMonsterWasSummoned);
    }

    /// <summary>
    /// Started when the player can level up during LevelingToLevel2; the boss button stays hidden
    /// until the story message is closed.
    /// </summary>
    private IEnumerator PrepareForTheFirstEvee()
    {
        m_PlayerInfo.GetGameManager().StartTutorial();

        m_WaitingForTheMessage = true;
        m_GUIMan.ShowStoryMessage("tut_3", StoryMessageWasClosed2, 1);
        // Polls every 0.1-second wait until StoryMessageWasClosed2 clears the shared flag.
        while (m_WaitingForTheMessage) {
            yield return PrefabManager.Coroutine_WaitForSeconds01;
        }

        // The button was created hidden in the Greetings setup; showing it here lets
        // MeetEveeClicked start the boss fight.
        m_ButtonBoss.m_GameObject.SetActive(true);
        m_GUIMan.MakeHintForButton(m_ButtonBoss.m_Component);
        m_GUIMan.m_WinMain.PrepareHPBarForTutotialFightWithEvee();
    }

    /// <summary>
    /// Same flow for LevelingToLevel3, but the boss button already exists, so only the GUI's
    /// boss-button hint is made.
    /// </summary>
    private IEnumerator PrepareForTheSecondEvee()
    {
        m_PlayerInfo.GetGameManager().StartTutorial();

        m_WaitingForTheMessage = true;
        m_GUIMan.ShowStoryMessage("tut_evee2_1", StoryMessageWasClosed2, 1);
        m_GUIMan.AddStoryMessage("tut_evee2_2", 2);
        while (m_WaitingForTheMessage) {
            yield return PrefabManager.Coroutine_WaitForSeconds01;
        }

        m_GUIMan.MakeHintForBossButton();
    }

    /// <summary>
    /// Other phases ignore the event. StoryMessageWasClosed also calls this directly when the
    /// player is already ready to level up at the end of BattleStarts2.
    /// </summary>
    private void PlayerReadyToLevelUp(PlayerInfo playerInfo)
    {
        switch((TutorialPhase)m_PlayerInfo.m_LastTutorialPhase) {
            case TutorialPhase.LevelingToLevel2:
                AnimationsManager.m_Instance.StartCoroutine(PrepareForTheFirstEvee());
                break;
            case TutorialPhase.LevelingToLevel3:
                AnimationsManager.m_Instance.StartCoroutine(PrepareForTheSecondEvee());
                break;
        }
    }

    /// <summary>
    /// On any error the button and bar stay in place so the player can click again.
    /// </summary>
    private void MeetEveeClicked(GUIButtonBase button)
    {
        IxvotraErrors error = m_PlayerInfo.GetGameManager().TryToChallengeEvee();
        if (error != IxvotraErrors.NoError) {
            Debug.LogError("MeetEveeClicked: " + error);
            return;
        }

        // Both prefabs are released and nulled, so UpdateTutorial stops animating the button and
        // later steps must not use these fields.
        m_ButtonBoss.ReturnPrefab(this);
        m_ButtonBoss = null;
        m_ExperienceBar.ReturnPrefab(this); // because another bar will be given by game manager at the battle
        m_ExperienceBar = null;
    }

    /// <summary>
    /// Meant to be called every frame; it pulses the boss button only while it exists and is
    /// active.
    /// </summary>
    public void UpdateTutorial()
    {
        if (m_ButtonBoss != null && m_ButtonBoss.m_GameObject.activeSelf) {
            m_ButtonBoss.m_Component.AnimateForAttention(GameManager.m_LastRealTime);
        }
    }

    /************* WAVES ********************/

    private void StartWave(int waveNum)
    {
        // Places the chosen tutorial wave, then switches the game into tutorial practice so the
        // wave can be fought.
        m_PlayerInfo.GetGameManager().PlaceEnemyWave(BasicParams.m_TutorialData.GetTutorialWave(waveNum));
        m_PlayerInfo.GetGameManager().StartTutorialPractice();
    }

    /// <summary>
    /// Called when a wave is finished; it reads the current phase, starts the next wave and usually
    /// advances the phase. It returns true only for BattleStarts1, whose next wave is placed
    /// without StartWave.
    /// </summary>
    public bool PrepareNextWave()
    {
        switch((TutorialPhase)m_PlayerInfo.m_LastTutorialPhase) {
            // Moves to BattleStarts2 before the wave is placed, so the energy resets and gesture
            // setup for that phase happen first.
            case TutorialPhase.BattleStarts1:
                PrepareGameForThePhase(TutorialPhase.BattleStarts2);
                m_PlayerInfo.GetGameManager().PlaceEnemyWave(BasicParams.m_TutorialData.GetTutorialWave((int)TutorialWaves.Wave2));
                return true;
            // The phase stays LevelingToLevel2 and waves repeat until the level-up event starts
            // the boss flow.
            case TutorialPhase.LevelingToLevel2:
                AnalyticsEvents.m_Instance.SendTutorialEvent(((TutorialPhase)m_PlayerInfo.m_LastTutorialPhase).ToString());
                m_PlayerInfo.GetEventManager().AddMonsterSuperAttackIsReadyListener(SuperAttackIsRead);
                // Unity's integer Random.Range excludes the upper bound, so this picks wave 2 or
                // 3.
                StartWave(Random.Range((int)TutorialWaves.Wave2, (int)TutorialWaves.Wave4));
                return false;
            // Level2 (4) maps to wave 4 and FightingWave1 (5) to wave 5 via Wave4 plus the phase
            // offset, then the phase advances by one.
            case TutorialPhase.Level2:
            case TutorialPhase.FightingWave1:
                StartWave((int)TutorialWaves.Wave4 + (m_PlayerInfo.m_LastTutorialPhase - (int)TutorialPhase.Level2));
                PrepareGameForThePhase((TutorialPhase)(m_PlayerInfo.m_LastTutorialPhase + 1));
                return false;
            // Starts a random wave 4, 5 or 6, then moves ActivateTutorial, FightingWave3 or Level3
            // to the next enum member.
            case TutorialPhase.ActivateTutorial:
            case TutorialPhase.FightingWave3:
            case TutorialPhase.Level3:
                StartWave(Random.Range((int)TutorialWaves.Wave4, (int)TutorialWaves.Wave6 + 1));
                PrepareGameForThePhase((TutorialPhase)(m_PlayerInfo.m_LastTutorialPhase + 1));
                return false;
            // No wave is started; the elements messages and window come first, and
            // ElementsWereClosed starts the wave afterwards.
            case TutorialPhase.FightingWave5:
                PrepareGameForThePhase(TutorialPhase.ShowElements);
                return false;
            // The second pass through ElementsWereClosed, after the ElementsHint message, starts a
            // wave and moves on to FightingWave7.
            case TutorialPhase.ElementsHint:
                ElementsWereClosed();
                return false;
            // FightingWave7 + 1 is Story, which begins the story section.
            case TutorialPhase.FightingWave7:
                PrepareGameForThePhase((TutorialPhase)(m_PlayerInfo.m_LastTutorialPhase + 1));
                return false;
            // No phase change: random waves repeat until the level-up event starts the second boss
            // flow.
            case TutorialPhase.LevelingToLevel3:
                StartWave(Random.Range((int)TutorialWaves.Wave4, (int)TutorialWaves.Wave6 + 1));
                return false;
        }

        // Phases not listed start no wave.
        return false;
    }

    /**************** ITEMS *****************/

    private IEnumerator VikyTellsAboutScroll(bool firstSummon)
    {
        // The 3-second wait comes before the flag is set, so the drop is visible before the
        // message appears.
        yield return new WaitForSeconds(3.0f);
        m_WaitingForTheMessage = true;
        m_GUIMan.ShowStoryMessage("tut_6", StoryMessageWasClosed2, 0);

        // The drop is cleared and the containers restored while the message is still open.
        m_PlayerInfo.GetGameManager().ClearDrop();
        ReturnContainers();

        while (m_WaitingForTheMessage) {
            yield return PrefabManager.m_WaitForEndOfFrame;
        }

        // The same coroutine serves both scroll drops; the flag picks SummonTutorial for
        // FightingWave2 and SummonTutorial2 for FightingWave4.
        PrepareGameForThePhase((TutorialPhase)((firstSummon) ? (int)TutorialPhase.SummonTutorial : (int)TutorialPhase.SummonTutorial2));
    }

    /// <summary>
    /// Waits two one-second steps and then uses StoryMessageWasClosed, so closing the message goes
    /// through the phase switch rather than just clearing the flag.
    /// </summary>
    private IEnumerator ShowMessageWithDelay(string message, int animId, PrefabManager.CharacterName character = PrefabManager.CharacterName.Viky)
    {
        yield return PrefabManager.Coroutine_WaitForSeconds1;
        yield return PrefabManager.Coroutine_WaitForSeconds1;
        m_GUIMan.ShowStoryMessage(message, StoryMessageWasClosed, animId, character);
    }

    /// <summary>
    /// Called at a drop; returns a single common scroll only in FightingWave2 and FightingWave4,
    /// and null otherwise, including in phases that only show a message.
    /// </summary>
    public BasicParams.Price TryToDropATutorialItem()
    {
        switch((TutorialPhase)m_PlayerInfo.m_LastTutorialPhase) {
            // Closing this message is what ends BattleStarts2 in StoryMessageWasClosed.
            case TutorialPhase.BattleStarts2:
                m_PlayerInfo.GetGameManager().StartTutorial();
                AnimationsManager.m_Instance.StartCoroutine(ShowMessageWithDelay("tut_2", 2));
                break;
            // Moves straight to ElementsHint, so when the message is closed StoryMessageWasClosed
            // takes its default branch and resumes practice.
            case TutorialPhase.FightingWave6:
                m_PlayerInfo.GetGameManager().StartTutorial();
                PrepareGameForThePhase((TutorialPhase)(m_PlayerInfo.m_LastTutorialPhase + 1));
                AnimationsManager.m_Instance.StartCoroutine(ShowMessageWithDelay("tut_elements_4", 0, PrefabManager.CharacterName.Scira));
                break;
            // Switches to the game page before the scroll is handed out and before the message
            // coroutine starts.
            case TutorialPhase.FightingWave2:
            case TutorialPhase.FightingWave4:
                m_GUIMan.SwitchPage(WinMain.PageType.Game);
                AnimationsManager.m_Instance.StartCoroutine(VikyTellsAboutScroll(m_PlayerInfo.m_LastTutorialPhase == (int)TutorialPhase.FightingWave2));
                return new BasicParams.Price(PlayerInfo.ResourceType.CommonScroll, 1);
        }

        return null;
    }

    /**************** GESTURES *****************/

    private void SuperAttackIsRead(MonsterOnTheField monsterOnTheField)
    {
        // Unsubscribes first, so the hint is shown for only the first super attack after each
        // subscription.
        m_PlayerInfo.GetEventManager().RemoveMonsterSuperAttackIsReadyListener(SuperAttackIsRead);

        // In LevelingToLevel2 an arrow is attached to the ready monster's gesture object and a
        // small gesture message is shown. The other path, reached from BattleStarts2, shows the
        // full gesture message instead.
        if (m_PlayerInfo.m_LastTutorialPhase == (int)TutorialPhase.LevelingToLevel2) {
            Transform targetTransform = monsterOnTheField.GetGestureObject().transform;

            m_GestureHint = PrefabManagerUI.GetInstantiatedPrefab(PrefabManagerUI.GUIPrefabs.ArrowBtn, PrefabManagerUI.GetPrefabInfoUI, null, this, targetTransform, PrefabManager.LoadObjType.Prefab) as PrefabManagerUI.PrefabInfoUI;
            m_GestureHint.m_RectTransform.anchoredPosition = PrefabManager.Vector2Zero;
            (m_GestureHint.m_Initializer as GUIArrowHelper).ChangeSkullAndShieldState(false, false);

            m_PlayerInfo.GetGameManager().StartTutorial();
            m_PlayerInfo.GetEventManager().AddMonsterSuperAttackWasCastedListener(SuperAttackWasCasted);
            m_GUIMan.ShowSmallGestureMessage("tut_gesture2");
        }
        else {
            // Gives back the gestures held since BattleStarts2, once.
            if (m_RemoveGestures != null) {
                BattleManager.ReleaseAllTutorialGestures(m_RemoveGestures);
                m_RemoveGestures = null;
            }
            m_PlayerInfo.GetGameManager().StartTutorial();
            m_PlayerInfo.GetEventManager().AddMonsterSuperAttackWasCastedListener(SuperAttackWasCasted);
            m_GUIMan.ShowGestureMessage("tut_gesture");
        }
    }

    /// <summary>
    /// Ends the gesture lesson: removes the arrow if there is one, unsubscribes and resumes
    /// practice.
    /// </summary>
    private void SuperAttackWasCasted(MonsterOnTheField monsterOnTheField)
    {
        // The analytics event is sent only for the first gesture lesson, not the LevelingToLevel2
        // one.
        if (m_PlayerInfo.m_LastTutorialPhase == (int)TutorialPhase.BattleStarts2) {
            AnalyticsEvents.m_Instance.SendTutorialEvent("DrawFirstGesture");
        }

        if (m_GestureHint != null) {
            m_GestureHint.ReturnPrefab(this);
            m_GestureHint = null;
        }

        m_PlayerInfo.GetEventManager().RemoveMonsterSuperAttackWasCastedListener(SuperAttackWasCasted);
        m_PlayerInfo.GetGameManager().StartTutorialPractice();
    }

    /********* TUTORIAL MESSAGES *********/

    private void ElementsWereClosed()
    {
        // Used both as the elements window's close callback (ShowElements to FightingWave6) and
        // from PrepareNextWave (ElementsHint to FightingWave7); each call starts a random wave 4
        // to 6.
        StartWave(Random.Range((int)TutorialWaves.Wave4, (int)TutorialWaves.Wave6 + 1));
        PrepareGameForThePhase((TutorialPhase)(m_PlayerInfo.m_LastTutorialPhase + 1));
    }

    /// <summary>
    /// Callback for messages whose closing must move the tutorial forward; the action depends on
    /// the phase at the time of closing.
    /// </summary>
    private void StoryMessageWasClosed()
    {
        switch((TutorialPhase)m_PlayerInfo.m_LastTutorialPhase) {
            // Ends the first battle: the game switches to its after-battle mode and the tutorial
            // enters LevelingToLevel2.
            case TutorialPhase.BattleStarts2:
                m_GUIMan.GetGameManager().SetGameMode(GameManager.GameMode.MyTeamWon_CleaningAfterBattle);
                PrepareGameForThePhase(TutorialPhase.LevelingToLevel2);
                if (m_ExperienceBar != null) {
                    m_ExperienceBar.m_GameObject.SetActive(true); // to prevent if the hero became level 2
                    AnimationsManager.AnimateRectTransform(m_ExperienceBar.m_RectTransform);
                }
                // Because we can't reset exp while battle
                if (m_PlayerInfo.IsReadyForLevelUp()) {
                    PlayerReadyToLevelUp(m_PlayerInfo);
                }
                // Starts the LevelingToLevel2 waves and subscribes for the gesture hint.
                PrepareNextWave();
                break;
            // Closing the opening messages starts the first battle with fast energy.
            case TutorialPhase.Greetings:
                PrepareGameForThePhase(TutorialPhase.BattleStarts1);
                m_PlayerInfo.GetGameManager().StartTutorialPractice();
                break;
            case TutorialPhase.ShowElements:
                AnimationsManager.m_Instance.StartCoroutine(OpenElementsWithDelay());
                break;
            case TutorialPhase.Story:
                AnimationsManager.m_Instance.StartCoroutine(WaitFrameToOpenStoryWindow());
                break;
            // Story2 is set when the story battle starts, so this message is the last step and
            // completes the tutorial.
            case TutorialPhase.Story2:
                CompleteTutorial();
                break;
            default:
                m_PlayerInfo.GetGameManager().StartTutorialPractice();
                break;
        }
    }

    /// <summary>
    /// Called when the short match-over window is closed; the delay lets it finish before the next
    /// message.
    /// </summary>
    private void WinMatchOverClosed()
    {
        AnimationsManager.m_Instance.StartCoroutine(ShowMatchOverWithDelay());
    }

    /// <summary>
    /// Keeps trying each frame until the GUI accepts the message; its closing reaches
    /// StoryMessageWasClosed while the phase is Story2.
    /// </summary>
    private IEnumerator ShowMatchOverWithDelay()
    {
        yield return PrefabManager.Coroutine_WaitForSeconds05;
        // ShowStoryMessage returns false when the message cannot be shown yet, and the loop
        // retries on the next frame.
        while (!m_GUIMan.ShowStoryMessage("tut_exp_1", StoryMessageWasClosed, 0, PrefabManager.CharacterName.Scira)) {
            yield return PrefabManager.m_WaitForEndOfFrame;
        }
        m_GUIMan.AddStoryMessage("tut_exp_2", 2, PrefabManager.CharacterName.Scira);
    }

    /// <summary>
    /// Unsubscribes on its first call, so only the first match after the story battle starts gets
    /// the short match-over window.
    /// </summary>
    private void MatchOver(int victoryTeam, int myTeam, GameManager.GameMode mode, DungeonsManager.DungeonLevel level, PlayerInfo info, DungeonsManager.DungeonLevel.LevelDrop drop, int gesturesDrawn, int duration, bool gaveUp, int currXSpeed)
    {
        m_PlayerInfo.GetEventManager().RemoveMatchOverListener(MatchOver);

        m_GUIMan.MakeShortMatchOver(WinMatchOverClosed);
    }

    /// <summary>
    /// Runs when the story battle begins: listens for its end and sets Story2 so the final message
    /// completes the tutorial.
    /// </summary>
    private void BattleWithDuarStarted()
    {
        m_PlayerInfo.GetEventManager().AddMatchOverListener(MatchOver);
        PrepareGameForThePhase(TutorialPhase.Story2);
    }

    /// <summary>
    /// After the new-story window is closed, the story tutorial is prepared for this dungeon's
    /// "Stage 1".
    /// </summary>
    private void NewStoryWindowWasClosed()
    {
        m_GUIMan.PrepareStoryTutorial(BattleWithDuarStarted, dungName, "Stage 1");
    }

    /// <summary>
    /// After a half-second wait, looks up the story dungeon named dungName and retries each frame
    /// until the GUI shows its window.
    /// </summary>
    private IEnumerator WaitFrameToOpenStoryWindow()
    {
        yield return PrefabManager.Coroutine_WaitForSeconds05;

        // If the dungeon is missing, an error is logged and the tutorial does not move past Story.
        DungeonsManager.Dungeon dungeon = DungeonsManager.GetDungeonByName(DungeonsManager.DungeonType.Story, dungName);
        if (dungeon != null) {
            while (!m_GUIMan.ShowNewStory(dungeon, NewStoryWindowWasClosed)) {
                yield return PrefabManager.m_WaitForEndOfFrame;
            }
        }
        else {
            Debug.LogError("NO STORY FOUND FOR TUTORIAL");
        }
    }

    /// <summary>
    /// Retries each frame until the elements window opens; closing it calls ElementsWereClosed.
    /// </summary>
    private IEnumerator OpenElementsWithDelay()
    {
        yield return PrefabManager.Coroutine_WaitForSeconds05;

        while (!m_GUIMan.OpenWindow(GUIWindow.WinType.WinElements, GUIWindow.PrepareType.VisAndLocked, false, true, ElementsWereClosed)) {
            yield return PrefabManager.m_WaitForEndOfFrame;
        }
    }

    /// <summary>
    /// True from player level 2 upward.
    /// </summary>
    public bool CanShowPlayerInfoBar()
    {
        return m_PlayerInfo.m_PlayerLevel >= 2;
    }

    /// <summary>
    /// True for Story, Story2 and TutorialEnded, since all are at or above Story.
    /// </summary>
    public bool CanShowDungeonButton(int phase)
    {
        return phase >= (int)TutorialPhase.Story;
    }

    /// <summary>
    /// Static so it can serve as the close callback for the static ShowVikyMessages coroutines as
    /// well.
    /// </summary>
    private static void StoryMessageWasClosed2()
    {
        m_WaitingForTheMessage = false;
    }

    /// <summary>
    /// Restores the GUI containers and returns every black background to the GUI manager, then
    /// nulls the list.
    /// </summary>
    private void ReturnContainers()
    {
        m_GUIMan.ReturnContainers();
        if (m_BlackBackgrounds != null) {
            for (int i = 0; i < m_BlackBackgrounds.Count; i++) {
                m_BlackBackgrounds[i].ReturnPrefab(m_GUIMan);
            }
            m_BlackBackgrounds = null;
        }
    }

    /// <summary>
    /// Arguments come in (message, animation id) pairs: the first pair is shown with the
    /// flag-clearing callback and the rest are queued.
    /// </summary>
    public static IEnumerator ShowVikyMessages(GUIMan guiMan, params object[] arg)
    {
        m_WaitingForTheMessage = true;
        guiMan.ShowStoryMessage((string)arg[0], StoryMessageWasClosed2, (int)arg[1]);

        // Runs from 1 to Length/2 - 1, so six arguments queue the pairs at indexes 2 and 4; a
        // trailing odd argument is ignored.
        for (int i = 1; i < arg.Length / 2; i++) {
            int mult = i * 2;
            guiMan.AddStoryMessage((string)arg[mult], (int)arg[mult + 1]);
        }

        while (m_WaitingForTheMessage) {
            yield return PrefabManager.m_WaitForEndOfFrame;
        }
    }

    /// <summary>
    /// The same flow for a list of talks, each with its own speaker; the list must have at least
    /// one entry.
    /// </summary>
    public static IEnumerator ShowVikyMessages(GUIMan guiMan, List<DungeonsManager.Talk> talks)
    {
        m_WaitingForTheMessage = true;
        guiMan.ShowStoryMessage(talks[0].Message, StoryMessageWasClosed2, talks[0].AnimId, talks[0].Talker);

        for (int i = 1; i < talks.Count; i++) {
            guiMan.AddStoryMessage(talks[i].Message, talks[i].AnimId, talks[i].Talker);
        }

        while(m_WaitingForTheMessage) {
            yield return PrefabManager.m_WaitForEndOfFrame;
        }
    }

    /// <summary>
    /// Run by the caller after a boss win. The phase still shows which boss it was, so the matching
    /// messages play and then Level2 or Level3 begins; other phases do nothing.
    /// </summary>
    public IEnumerator ShowMessageAfterDefeatingEvee(MonoBehaviour script)
    {
        switch((TutorialPhase)m_PlayerInfo.m_LastTutorialPhase) {
            case TutorialPhase.LevelingToLevel2:
                yield return script.StartCoroutine(
                    ShowVikyMessages(m_GUIMan,
                        "tut_4", 1,
                        "tut_4_1", 0,
                        "tut_4_2", 1
                    )
                );
                PrepareGameForThePhase(TutorialPhase.Level2);
                break;
            case TutorialPhase.LevelingToLevel3:
                yield return script.StartCoroutine(
                    ShowVikyMessages(m_GUIMan,
                        "tut_evee2_3", 1,
                        "tut_evee2_4", 2
                    )
                );
                PrepareGameForThePhase(TutorialPhase.Level3);
                break;
        }
    }

    /************** SUMMON ************/

    private IEnumerator VikyTellsAboutSummon()
    {
        // The flag is set before the switch, so in any phase other than the two summon phases it
        // stays true with no message shown.
        m_WaitingForTheMessage = true;

        switch((TutorialPhase)m_PlayerInfo.m_LastTutorialPhase) {
            case TutorialPhase.SummonTutorial:
                m_GUIMan.ShowStoryMessage("tut_7", StoryMessageWasClosed2, 1);

                while (m_WaitingForTheMessage) {
                    yield return PrefabManager.m_WaitForEndOfFrame;
                }
                PrepareGameForThePhase(TutorialPhase.ActivateTutorial);
                break;
            case TutorialPhase.SummonTutorial2:
                m_GUIMan.ShowStoryMessage("tut_8", StoryMessageWasClosed2, 1);

                while (m_WaitingForTheMessage) {
                    yield return PrefabManager.m_WaitForEndOfFrame;
                }
                PrepareGameForThePhase(TutorialPhase.PowerUpTutorial);
                break;
        }
    }

    /// <summary>
    /// Callback for the summon step, handed to the GUI by the SummonTutorial setup.
    /// </summary>
    private void MonsterWasSummoned()
    {
        AnimationsManager.m_Instance.StartCoroutine(VikyTellsAboutSummon());
    }

    /// <summary>
    /// Gives the monster the summon step should produce: the first tutorial monster in
    /// SummonTutorial, the second in SummonTutorial2, and null in any other phase.
    /// </summary>
    public Monster GetMonsterForSummon()
    {
        switch((TutorialPhase)m_PlayerInfo.m_LastTutorialPhase) {
            case TutorialPhase.SummonTutorial:
                return MonstersManager.GetMonsterByName(BasicParams.m_TutorialData.m_SummonedMonster);
            case TutorialPhase.SummonTutorial2:
                return MonstersManager.GetMonsterByName(BasicParams.m_TutorialData.m_SummonedMonster2);
        }

        return null;
    }

    /******** ACTIVATING ********/

    private void MonsterWasActivated()
    {
        // In ActivateTutorial this starts a random wave 4 to 6 and moves on to FightingWave3.
        PrepareNextWave();
    }

    /******** POWER UP **********/

    private IEnumerator ShowMessageAfterPoweringUp()
    {
        // After both power-up messages are closed the phase moves to LevelingToLevel3, whose setup
        // starts the next wave.
        m_WaitingForTheMessage = true;

        m_GUIMan.ShowStoryMessage("tut_9", StoryMessageWasClosed2, 2);
        m_GUIMan.AddStoryMessage("tut_10", 1);
        while (m_WaitingForTheMessage) {
            yield return PrefabManager.m_WaitForEndOfFrame;
        }
        PrepareGameForThePhase(TutorialPhase.LevelingToLevel3);
    }

    /// <summary>
    /// Callback handed to the GUI by the PowerUpTutorial setup.
    /// </summary>
    private void MonsterWasPoweredUp()
    {
        AnimationsManager.m_Instance.StartCoroutine(ShowMessageAfterPoweringUp());
    }

    /*************** COMPLETE TUTORIAL ****************/

    private void CompleteTutorial()
    {
        // Sets the phase directly instead of through PrepareGameForThePhase, so no phase setup
        // runs. Every phase check and DoINeedTutorial then treat the tutorial as done.
        m_PlayerInfo.m_LastTutorialPhase = (int)TutorialPhase.TutorialEnded;
        ClearTutorial();
        m_PlayerInfo.CompleteTutorial();
        m_PlayerInfo.GetGameManager().SaveProgress();
        m_PlayerInfo.GetGameManager().StartTutorialPractice();

        AnalyticsEvents.m_Instance.SendTutorialEvent(TutorialPhase.TutorialEnded.ToString());

        TutorialFastEnergy = false;
    }

    /// <summary>
    /// Central step change: records the phase first, so any callback or nested PrepareNextWave call
    /// sees the new value, then runs that phase's setup.
    /// </summary>
    private void PrepareGameForThePhase(TutorialPhase phase)
    {
        m_PlayerInfo.m_LastTutorialPhase = (int)phase;
        Debug.Log("PrepareGameForThePhase " + phase);
        // Fast energy is off by default in each phase; only the phases below that need it turn it
        // back on.
        TutorialFastEnergy = false;

        // Custom analytics events are sent for four phases; other phases send no custom event,
        // though some below send tutorial events.
        switch(phase) {
            case TutorialPhase.FightingWave1:
            case TutorialPhase.FightingWave2:
            case TutorialPhase.SummonTutorial:
            case TutorialPhase.ActivateTutorial:
                AnalyticsEvents.m_Instance.SendCustomEvent(phase.ToString());
                break;
        }

        // Phases without a case only record the phase; what happens next is left to callbacks and
        // outside calls.
        switch(phase) {
            // Entry point for new players: wave 1 is placed and paused behind a black screen, and
            // the opening messages lead to BattleStarts1 when closed.
            case TutorialPhase.Greetings:
                AnalyticsEvents.m_Instance.SendTutorialEvent(phase.ToString());

                m_PlayerInfo.GetGameManager().PlaceEnemyWave(BasicParams.m_TutorialData.GetTutorialWave((int)TutorialWaves.Wave1));
                m_PlayerInfo.GetGameManager().StartTutorial();

                // Kept so ReturnContainers can give the backgrounds back later.
                m_BlackBackgrounds = m_GUIMan.MakeBlackScreenAndHideContainers(true);
                m_GUIMan.ShowStoryMessage("tut_1", StoryMessageWasClosed, 2);
                m_GUIMan.AddStoryMessage("tut_1_1", 1);

                // The experience bar and boss button are both created hidden under the main
                // window; if that window is missing, neither exists.
                WinMain main = m_GUIMan.GetWindowByType(GUIWindow.WinType.Main) as WinMain;
                if (main != null) {
                    m_ExperienceBar = PrefabManagerUI.GetInstantiatedPrefab(PrefabManagerUI.GUIPrefabs.TutorialExperience, PrefabManagerUI.GetPrefabInfoUIWithComponent<GUIPlayerInfo>, null, this, main.m_RectTransform, PrefabManager.LoadObjType.Prefab) as PrefabManagerUI.PrefabInfoUIWithComponent<GUIPlayerInfo>;
                    // Moves the bar down by half its own height; a 60-unit-tall bar ends up at y =
                    // -30.
                    m_ExperienceBar.m_RectTransform.anchoredPosition = new Vector2(0, -m_ExperienceBar.m_RectTransform.sizeDelta.y / 2.0f);
                    m_ExperienceBar.m_GameObject.SetActive(false);
                    m_ExperienceBar.m_Component.m_PlayerName.text = LocalizeHelper.LocalizeString("Level") + " " + m_PlayerInfo.m_PlayerLevel;
                    m_ExperienceBar.m_Component.PrepareForTutorial(main);

                    m_ButtonBoss = PrefabManagerUI.GetInstantiatedPrefab(PrefabManagerUI.GUIPrefabs.BtnBoss, PrefabManagerUI.GetPrefabInfoUIWithComponent<GUIButtonWithPrice>, null, this, main.m_RectTransform, PrefabManager.LoadObjType.Prefab) as PrefabManagerUI.PrefabInfoUIWithComponent<GUIButtonWithPrice>;
                    m_ButtonBoss.m_RectTransform.anchoredPosition = new Vector2(0, -130.0f);
                    m_ButtonBoss.m_GameObject.SetActive(false);
                    m_ButtonBoss.m_Component.TurnOffPrice();
                    m_ButtonBoss.m_Component.m_OnBtnClickClbck += MeetEveeClicked;
                }
                break;
            // Resets the energy bar of every non-null monster on the player's team before fast
            // energy is turned on.
            case TutorialPhase.BattleStarts1: // wave 1
                AnalyticsEvents.m_Instance.SendTutorialEvent(phase.ToString());

                // to prevent quick losing
                List<MonsterOnTheField> myTeamMonsters = m_PlayerInfo.GetGameManager().GetMyTeamMonsters();
                for (int i = 0; i < myTeamMonsters.Count; i++) {
                    if (myTeamMonsters[i] != null) {
                        myTeamMonsters[i].ResetEnergyBar();
                    }
                }
                TutorialFastEnergy = true;
                break;
            case TutorialPhase.BattleStarts2: // wave 2 - first scroll message
                List<MonsterOnTheField> myTeamMonsters2 = m_PlayerInfo.GetGameManager().GetMyTeamMonsters();
                // Starts at index 1, so the first monster keeps its energy and can reach its super
                // attack for the gesture lesson.
                for (int i = 1; i < myTeamMonsters2.Count; i++) {
                    if (myTeamMonsters2[i] != null) {
                        myTeamMonsters2[i].ResetEnergyBar();
                    }
                }

                // Sets up the TickLeft gesture for the lesson and keeps what must be released
                // later; SuperAttackIsRead releases it.
                m_RemoveGestures = BattleManager.PrepareGesturesForTutorial(GameGestures.GestureType.TickLeft);
                m_PlayerInfo.GetEventManager().AddMonsterSuperAttackIsReadyListener(SuperAttackIsRead);
                TutorialFastEnergy = true;
                break;
            case TutorialPhase.LevelingToLevel2:
                TutorialFastEnergy = true;
                break;
            case TutorialPhase.SummonTutorial:
            case TutorialPhase.SummonTutorial2:
                m_PlayerInfo.GetGameManager().StartTutorial();
                m_GUIMan.PrepareSummonTutorial(MonsterWasSummoned, 0f);
                break;
            case TutorialPhase.ActivateTutorial:
                m_PlayerInfo.GetGameManager().StartTutorial();
                m_GUIMan.PrepareHeroActivationTutorial(MonsterWasActivated, BasicParams.m_TutorialData.m_SummonedMonster);
                break;
            case TutorialPhase.PowerUpTutorial:
                m_PlayerInfo.GetGameManager().StartTutorial();
                m_GUIMan.PreparePowerUpTutorial(MonsterWasPoweredUp, BasicParams.m_TutorialData.GetPowerUpMonster(), BasicParams.m_TutorialData.m_SummonedMonster2);
                break;
            // Starts the first wave at once through PrepareNextWave and shows the game page.
            case TutorialPhase.LevelingToLevel3:
                PrepareNextWave();
                m_GUIMan.SwitchPage(WinMain.PageType.Game);
                break;
            // Recreates the black screen only if ReturnContainers has cleared it, then moves the
            // HP bar back to its parent.
            case TutorialPhase.Level2:
                if (m_BlackBackgrounds == null) {
                    m_BlackBackgrounds = m_GUIMan.MakeBlackScreenAndHideContainers(false);
                }
                m_GUIMan.m_WinMain.PrepareHPBarToItsParent();
                break;
            // The story messages close through StoryMessageWasClosed, which then opens the story
            // window.
            case TutorialPhase.Story:
                m_PlayerInfo.GetGameManager().StartTutorial();
                m_GUIMan.ShowStoryMessage("tut_story_1", StoryMessageWasClosed, 1);
                m_GUIMan.AddStoryMessage("tut_story_2", 0);
                break;
            // Three messages are queued; closing them opens the elements window after a short
            // delay.
            case TutorialPhase.ShowElements:
                m_PlayerInfo.GetGameManager().StartTutorial();
                m_GUIMan.ShowStoryMessage("tut_elements_1", StoryMessageWasClosed, 0);
                m_GUIMan.AddStoryMessage("tut_elements_2", 0, PrefabManager.CharacterName.Scira);
                m_GUIMan.AddStoryMessage("tut_elements_3", 2, PrefabManager.CharacterName.Scira);
                break;
        }
    }
}
