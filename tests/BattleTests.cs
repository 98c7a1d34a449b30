using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENNOVO;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The battles: story, dungeons, Evee, arena, the battle controls and the gesture super attack, each
// driven from the main screen the way the player starts them.
public class BattleTests : IDisposable
{
    private StandInServer m_Server;

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        m_Server?.Stop();
    }

    private static void Press(GUIButtonBase button)
    {
        button.m_Button.onClick.Invoke();
    }

    private static GUIPageMain MainPage(GameManager game)
    {
        return game.GetGUIMan().m_WinMain.GetPageByType<GUIPageMain>();
    }

    // A profile past the tutorial whose two summoned monsters have joined the team.
    private static GameManager StartPastTutorial()
    {
        GameManager game = GameRun.StartPastTutorial();
        PlayerInfo player = game.GetPlayerInfo();
        foreach (string name in new[] { BasicParams.m_TutorialData.m_SummonedMonster, BasicParams.m_TutorialData.m_SummonedMonster2 })
        {
            MyMonster summoned;
            player.SummonHero(MonstersManager.GetMonsterByName(name), GeneralQuality.Common, out summoned);
            Assert.Equal(IxvotraErrors.NoError, player.ActivateMonster(summoned, Array.IndexOf(player.m_ActivatedMonsters, null)));
        }
        return game;
    }

    // Flips the auto-play toggle of the main page as the player taps it.
    private static void TapAutoPlay(GameManager game)
    {
        Toggle toggle = MainPage(game).m_TglPlay.m_Toggle;
        toggle.isOn = !toggle.isOn;
    }

    private static bool RunToMatchOver(GameManager game, float seconds = 40f)
    {
        return GameHost.Run(seconds, () => game.m_GameMode == GameManager.GameMode.WaitingForActionsFromPlayer);
    }

    private static int Experience(PlayerInfo player)
    {
        return player.m_ActivatedMonsters.Where(m => m != null).Sum(m => m.GetExperience());
    }

    private static void AssertNoExceptions()
    {
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[Exception]"));
    }

    #region Story battle

    [Fact]
    public void StoryBattleFromTheBattleButtonWinsTheStageWithExperienceDropAndProgress()
    {
        GameManager game = StartPastTutorial();
        PlayerInfo player = game.GetPlayerInfo();
        TapAutoPlay(game);
        Press(MainPage(game).m_BtnSpeed);
        Press(MainPage(game).m_BtnSpeed);
        int energy = player.GetCurrentEnergy();
        int magic = player.GetResources(PlayerInfo.ResourceType.Magic);
        Assert.Equal(1, player.GetPlayerPlanetLevel());

        Press(MainPage(game).m_BtnMeetEvee);
        Assert.Equal(GameManager.GameMode.PrepareForDungeon, game.m_GameMode);
        Assert.Equal(energy - 10, player.GetCurrentEnergy());
        Assert.True(GameHost.Run(10f, () => game.m_GameMode == GameManager.GameMode.BossFight), "no fight: " + game.m_GameMode);
        Assert.True(RunToMatchOver(game), "no match over: " + game.m_GameMode);

        WinMatchOver over = game.GetGUIMan().m_WinMatchOver;
        Assert.True(over.gameObject.activeSelf);
        Assert.Equal(LocalizeHelper.LocalizeString("Victory"), over.m_Header.text);
        Assert.True(player.GetResources(PlayerInfo.ResourceType.Magic) > magic);
        Assert.True(Experience(player) > 0);
        Assert.Equal(2, player.GetPlayerPlanetLevel());

        // the match over window's Next launches the next stage
        Assert.True(over.m_BtnNext.gameObject.activeSelf);
        Press(over.m_BtnNext);
        Assert.Equal(GameManager.GameMode.PrepareForDungeon, game.m_GameMode);
        Assert.Equal("Stage 2", game.m_LaunchingLevel.m_LevelName);

        // its second wave comes after the first is beaten, the team healed between them
        Assert.True(GameHost.Run(20f, () => game.m_DungeonWave == 2 && game.m_GameMode == GameManager.GameMode.BossFight), "no second wave: " + game.m_GameMode);
        Assert.Equal(2, game.GetMyEnemyTeamMonsters().Count(m => m != null));
        AssertNoExceptions();
    }

    // A team fresh from the tutorial plays the planet's stages in turn (Next, or Replay after a defeat),
    // growing with their experience; winning the last for the first time levels the player up, shows the
    // level-up popup and opens the next planet.
    [Fact]
    public void PlayingThePlanetThroughWinsItsLastStageLevelsUpAndOpensTheNextPlanet()
    {
        GameManager game = StartPastTutorial();
        PlayerInfo player = game.GetPlayerInfo();
        TapAutoPlay(game);
        player.GiveResources(new BasicParams.Price(PlayerInfo.ResourceType.Energy, 300));
        Press(MainPage(game).m_BtnMeetEvee);
        WinMatchOver over = game.GetGUIMan().m_WinMatchOver;
        for (int tries = 0; tries < 20; tries++)
        {
            Assert.True(RunToMatchOver(game, 200f), "no match over: " + game.m_GameMode);
            if (player.GetPlayerPlanet() != 1)
            {
                break;
            }
            Press(over.m_BtnNext.gameObject.activeSelf ? over.m_BtnNext : over.m_BtnReplay);
        }
        Assert.Equal("Stage 7", game.m_LaunchingLevel.m_LevelName);
        Assert.Equal(2, player.GetPlayerPlanet());
        Assert.Equal(1, player.GetPlayerPlanetLevel());
        Assert.Equal(1, player.m_PlayerLevel);
        FENNOVO.GUILevelUp popup = game.GetGUIMan().GetComponentInChildren<FENNOVO.GUILevelUp>();
        Assert.Equal(player.GetPlayerLevelForUI().ToString(), popup.m_LevelNumber.text);
        GameHost.Run(4f);
        Assert.False(popup.gameObject.activeInHierarchy);

        // back from the match over, the new planet is announced and the world travels there
        MeshRenderer planet = game.m_PlanetLocation.GetComponentInChildren<HexGridEditable>().GetComponent<MeshRenderer>();
        Assert.Contains("PlanetMaterial1", planet.sharedMaterial.name);
        Press(over.m_BtnBack);
        Assert.True(GameHost.Run(5f, () => game.m_GameMode == GameManager.GameMode.Preparations), "not back: " + game.m_GameMode);
        WinQuestion announcement = game.GetGUIMan().m_WinQuestion;
        Assert.EndsWith(LocalizeHelper.LocalizeString(DungeonsManager.GetDungeonByNumber(DungeonsManager.DungeonType.Story, 2).m_DungeonName), announcement.m_Text.text);
        // the runes tutorial that stage 4's first win left waiting opens its rune drop under the announcement
        WinRunes runes = game.GetGUIMan().m_WinRunes;
        Assert.True(GameHost.Run(5f, () => runes.IsShown()), "no rune given");
        Assert.True(announcement.gameObject.activeInHierarchy);
        Press(announcement.m_BtnYes);
        Assert.True(GameHost.Run(10f, () => !game.m_Splash.gameObject.activeSelf && planet.sharedMaterial.name.Contains("PlanetMaterial2")), "still " + planet.sharedMaterial.name);
        Assert.Equal(GameManager.GameMode.Preparations, game.m_GameMode);

        // then the tutorial goes on: the drop taken, Engrave asks its question
        Game.Main.Rune rune = runes.m_RuneInfo[0].m_Rune;
        Press(runes.m_RuneInfo[0].m_BtnDropTake);
        GameHost.Run(0.2f);
        Press(runes.m_RuneInfo[0].m_BtnEngrave);
        Assert.True(announcement.gameObject.activeInHierarchy);
        Assert.Equal(LocalizeHelper.LocalizeString("EngraveConfirm"), announcement.m_Text.text);
        Press(announcement.m_BtnYes);
        Assert.Contains(player.m_SortedListOfMonsters, monster => monster.GetRune(rune.Slot) == rune);
        AssertNoExceptions();
    }

    #endregion

    #region Dungeons

    [Fact]
    public void DungeonWindowLaunchesALevelThenMatchOverReplaysAndGoesBack()
    {
        GameManager game = StartPastTutorial();
        PlayerInfo player = game.GetPlayerInfo();
        GUIPageMain page = MainPage(game);
        int energy = player.GetCurrentEnergy();

        Press(page.m_BtnDungeon);
        WinDungeons window = game.GetGUIMan().m_WinDungeons;
        Assert.True(window.gameObject.activeSelf);
        TextButton level = window.GetComponentsInChildren<TextButton>().First(b => b != window.m_BtnClose && b != window.m_LevelButton);
        Press(level);
        Assert.False(window.gameObject.activeSelf);
        DungeonsManager.DungeonLevel launched = game.m_LaunchingLevel;
        Assert.Equal(DungeonsManager.DungeonType.Dungeon, launched.m_DungeonDifficulty.m_Dungeon.m_DungeonType);
        Assert.Equal(energy - 10, player.GetCurrentEnergy());
        Assert.True(GameHost.Run(10f, () => game.m_GameMode == GameManager.GameMode.BossFight), "no fight: " + game.m_GameMode);
        game.GiveUp();

        WinMatchOver over = game.GetGUIMan().m_WinMatchOver;
        Assert.True(over.gameObject.activeSelf);
        // a Replay refused for want of energy shows why and leaves the window, its Replay and Back
        BasicParams.Price allEnergy = new BasicParams.Price(PlayerInfo.ResourceType.Energy, player.GetCurrentEnergy());
        Assert.Equal(IxvotraErrors.NoError, player.TryToTakeResources(allEnergy));
        Press(over.m_BtnReplay);
        Assert.Equal(LocalizeHelper.LocalizeError(IxvotraErrors.NotEnoughEnergy), game.GetGUIMan().m_WinQuestion.m_Text.text);
        Press(game.GetGUIMan().m_WinQuestion.m_BtnYes);
        Assert.True(over.IsShown());
        player.GiveResources(allEnergy);
        Press(over.m_BtnReplay);
        Assert.Same(launched, game.m_LaunchingLevel);
        Assert.Equal(GameManager.GameMode.PrepareForDungeon, game.m_GameMode);
        Assert.Equal(energy - 20, player.GetCurrentEnergy());

        Assert.True(GameHost.Run(10f, () => game.m_GameMode == GameManager.GameMode.BossFight), "no fight: " + game.m_GameMode);
        game.GiveUp();
        Assert.True(over.gameObject.activeSelf);
        Press(over.m_BtnBack);
        Assert.True(GameHost.Run(5f, () => game.m_GameMode == GameManager.GameMode.Preparations), "not back: " + game.m_GameMode);
        AssertNoExceptions();
    }

    #endregion

    #region Evee

    [Fact]
    public void EveeChallengeNeedsTheExperienceThenFightsTheFirstEvee()
    {
        GameManager game = StartPastTutorial();
        PlayerInfo player = game.GetPlayerInfo();
        Assert.Equal(IxvotraErrors.NotEnoughExperience, game.TryToChallengeEvee());
        Assert.Equal(GameManager.GameMode.Preparations, game.m_GameMode);

        player.GiveResources(new BasicParams.Price(PlayerInfo.ResourceType.Experience, BasicParams.GetExperienceTheNextPlayerLevel(player.m_PlayerLevel)));
        Assert.True(player.IsReadyForLevelUp());
        Assert.Equal(IxvotraErrors.NoError, game.TryToChallengeEvee());
        Assert.Equal("Evee 1", game.m_LaunchingLevel.m_LevelName);
        Assert.True(GameHost.Run(10f, () => game.m_GameMode == GameManager.GameMode.BossFight), "no fight: " + game.m_GameMode);
        Assert.Equal(game.m_LaunchingLevel.m_DungeonWaves[0].m_DungeonMonsters.Count, game.GetMyEnemyTeamMonsters().Count(m => m != null));
        game.GiveUp();
        Assert.True(game.GetGUIMan().m_WinMatchOver.gameObject.activeSelf);
        AssertNoExceptions();
    }

    #endregion

    #region Arena

    // The main page's arena button opens the arena window: its search is refused without arena
    // energy and off-line, as the game shows errors; on-line a cancelled search finds nobody, and a
    // search finds an opponent, closes the window and the battle changes the rating.
    [Fact]
    public void ArenaWindowSearchesCancelsAndTheBattleChangesTheRating()
    {
        GameManager game = StartPastTutorial();
        PlayerInfo player = game.GetPlayerInfo();
        GUIMan gui = game.GetGUIMan();
        WinPreArena arena = gui.m_WinPreArena;
        int arenaEnergy = player.GetCurrentArenaEnergy();
        Press(MainPage(game).m_BtnArena);
        Assert.True(arena.IsShown());
        Assert.Equal(LocalizeHelper.LocalizeString("ArenaEnergy") + ": " + arenaEnergy + "/" + player.GetMaxArenaEnergy(), arena.m_Energy.text);
        Assert.Equal(LocalizeHelper.LocalizeString("ArenaRating") + ": 0", arena.m_Rating.text);

        BasicParams.Price allEnergy = new BasicParams.Price(PlayerInfo.ResourceType.ArenaEnergy, arenaEnergy);
        Assert.Equal(IxvotraErrors.NoError, player.TryToTakeResources(allEnergy));
        Press(arena.m_BtnSearch);
        Assert.Equal(LocalizeHelper.LocalizeError(IxvotraErrors.NotEnoughArenaEnergy), gui.m_WinQuestion.m_Text.text);
        Press(gui.m_WinQuestion.m_BtnYes);
        player.GiveResources(allEnergy);
        Press(arena.m_BtnSearch);
        Assert.Equal(LocalizeHelper.LocalizeError(IxvotraErrors.ConnectionError), gui.m_WinQuestion.m_Text.text);
        Press(gui.m_WinQuestion.m_BtnYes);

        m_Server = new StandInServer(Path.Combine(Application.dataPath, "Resources", "Lists"), 0);
        m_Server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", m_Server.Url);

        // a cancelled search finds nobody
        Press(arena.m_BtnSearch);
        Assert.True(arena.m_BtnCancel.gameObject.activeSelf);
        Press(arena.m_BtnCancel);
        GameHost.Run(3f);
        Assert.Equal(GameManager.GameMode.Preparations, game.m_GameMode);
        Assert.True(arena.m_BtnSearch.gameObject.activeSelf);
        Assert.Equal(arenaEnergy, player.GetCurrentArenaEnergy());

        Press(arena.m_BtnSearch);
        Assert.True(GameHost.Run(10f, () => game.IsArenaBattle()), "no arena battle: " + game.m_GameMode);
        Assert.False(arena.IsShown());
        Assert.Equal(arenaEnergy - 1, player.GetCurrentArenaEnergy());
        // one opponent for each slot of the player's team
        Assert.Equal(game.GetMyTeamMonsters().Count, game.GetMyEnemyTeamMonsters().Count(m => m != null));

        Press(MainPage(game).m_BtnSpeed);
        Press(MainPage(game).m_BtnSpeed);
        Assert.True(RunToMatchOver(game, 70f), "no match over: " + game.m_GameMode);
        WinMatchOver over = game.GetGUIMan().m_WinMatchOver;
        Assert.Equal(LocalizeHelper.LocalizeString("Arena"), over.m_LevelName.text);
        bool victory = over.m_Header.text == LocalizeHelper.LocalizeString("Victory");
        Assert.Equal(victory ? BasicParams.m_GameConstants.m_ArenaWinRating : 0, player.GetResources(PlayerInfo.ResourceType.ArenaRating));
        Assert.Equal(victory ? BasicParams.m_GameConstants.m_ArenaWinPoints : BasicParams.m_GameConstants.m_ArenaLosePoints, player.GetResources(PlayerInfo.ResourceType.ArenaPoints));
        AssertNoExceptions();
    }

    #endregion

    #region Battle controls

    [Fact]
    public void SpeedAutoPlayAndGiveUpFromTheBattleScreen()
    {
        GameManager game = StartPastTutorial();
        GUIPageMain page = MainPage(game);
        Press(page.m_BtnMeetEvee);
        Assert.True(GameHost.Run(10f, () => game.m_GameMode == GameManager.GameMode.BossFight), "no fight: " + game.m_GameMode);

        // the page's top bar hides for the battle, the controls stay on the screen
        Assert.False(page.m_TopTrm.gameObject.activeSelf);
        Assert.DoesNotContain(new GUIButtonBase[] { page.m_BtnFriends, page.m_BtnLeaders, page.m_BtnDungeon, page.m_BtnArena }, button => button.gameObject.activeInHierarchy);
        Assert.True(page.m_BtnSpeed.gameObject.activeInHierarchy && page.m_TglPlay.gameObject.activeInHierarchy && page.m_BtnSettings.gameObject.activeInHierarchy);
        Press(page.m_BtnSpeed);
        Assert.Equal(2f, Time.timeScale);
        Press(page.m_BtnSpeed);
        Assert.Equal(3f, Time.timeScale);
        Assert.Equal("x3", page.m_BtnSpeed.m_Header.text);
        Assert.False(game.IsAutoPlay());
        TapAutoPlay(game);
        Assert.True(game.IsAutoPlay());

        Press(page.m_BtnSettings);
        WinSettings settings = game.GetGUIMan().m_WinSettings;
        Assert.True(settings.m_GiveUpBtn.gameObject.activeSelf);
        Press(settings.m_GiveUpBtn);
        Press(game.GetGUIMan().m_WinQuestion.m_BtnYes);

        Assert.Equal(GameManager.GameMode.WaitingForActionsFromPlayer, game.m_GameMode);
        Assert.Equal(LocalizeHelper.LocalizeString("Defeat"), game.GetGUIMan().m_WinMatchOver.m_Header.text);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, game.GetPlayerInfo().GetPlayerPlanetLevel());
        AssertNoExceptions();
    }

    #endregion

    #region Gesture super attack

    // The strokes of each gesture in screen pixels (1080 x 1920): a line, or two legs meeting in a corner.
    private static Vector2[] GestureStroke(string gesture)
    {
        Vector2 from, corner, to;
        switch (gesture)
        {
            case "TickUp": from = new Vector2(240, 800); corner = new Vector2(540, 1200); to = new Vector2(840, 800); break;
            case "TickDown": from = new Vector2(240, 1200); corner = new Vector2(540, 800); to = new Vector2(840, 1200); break;
            case "TickLeft": from = new Vector2(740, 1300); corner = new Vector2(340, 960); to = new Vector2(740, 620); break;
            case "TickRight": from = new Vector2(340, 1300); corner = new Vector2(740, 960); to = new Vector2(340, 620); break;
            default: from = new Vector2(200, 1000); corner = new Vector2(540, 1000); to = new Vector2(880, 1000); break;
        }
        return Enumerable.Range(0, 8).Select(i => Vector2.Lerp(from, corner, i / 8f))
            .Concat(Enumerable.Range(0, 9).Select(i => Vector2.Lerp(corner, to, i / 8f))).ToArray();
    }

    // One finger on the screen for the stroke, a frame a point.
    private static void Draw(Vector2[] stroke)
    {
        for (int i = 0; i < stroke.Length; i++)
        {
            TouchPhase phase = i == 0 ? TouchPhase.Began : i == stroke.Length - 1 ? TouchPhase.Ended : TouchPhase.Moved;
            InputQueue.Enqueue(new Touch { fingerId = 3, position = stroke[i], phase = phase });
        }
    }

    [Fact]
    public void DrawingTheShownGestureCastsTheMonstersSuperAttack()
    {
        GameManager game = StartPastTutorial();
        Press(MainPage(game).m_BtnMeetEvee);
        MonsterOnTheField ready = null;
        Assert.True(GameHost.Run(30f, () => (ready = game.GetMyTeamMonsters().FirstOrDefault(m => m != null && m.IsSuperPowerReady())) != null), "no super attack ready: " + game.m_GameMode);

        MonsterOnTheField casted = null;
        game.GetEventManager().AddMonsterSuperAttackWasCastedListener(monster => casted = monster);
        string gesture = ready.GetGestureObject().GetComponentInParent<HPBar>().m_GestureImage.sprite.name.Split('/').Last();
        Draw(GestureStroke(gesture));
        Assert.True(GameHost.Run(2f, () => casted != null), "no super attack cast for " + gesture);
        Assert.Same(ready, casted);
        Assert.False(ready.IsSuperPowerReady());
        Assert.True(game.GetBattleManager().m_UsedGestures > 0);
        AssertNoExceptions();

        // A gesture that the tutorial holds back for no monster is read and casts nothing.
        var reserved = BattleManager.PrepareGesturesForTutorial(GameGestures.GestureType.TickLeft);
        BattleManager.ReleaseAllTutorialGestures(reserved.GetRange(1, reserved.Count - 1));
        int used = game.GetBattleManager().m_UsedGestures;
        Draw(GestureStroke(reserved[0].ToString()));
        Assert.True(GameHost.Run(2f, () => game.GetBattleManager().m_UsedGestures > used), "the gesture was not read");
        BattleManager.ReleaseGesture(reserved[0]);
        AssertNoExceptions();
    }

    // Skills that change their targets' bars: the energy fills up to the super attack, and the attack
    // bar moves by its own value.
    [Fact]
    public void SkillsChangeTheEnergyAndAttackBarsOfTheirTargets()
    {
        GameManager game = StartPastTutorial();
        Press(MainPage(game).m_BtnMeetEvee);
        Assert.True(GameHost.Run(10f, () => game.m_GameMode == GameManager.GameMode.BossFight), "no fight: " + game.m_GameMode);
        MonsterOnTheField[] team = game.GetMyTeamMonsters().Where(m => m != null && !m.IsSuperPowerReady()).ToArray();

        new AttackLogic.ActionChangeEnergyBar { m_Value = 100 }.Perform(null, new List<MonsterOnTheField> { team[0] });
        Assert.True(team[0].IsSuperPowerReady());

        float attack = team[1].GetAttackTimer();
        new AttackLogic.ActionChangeAttackAndEnergyBar { m_Attack = 30, m_Energy = 100 }.Perform(null, new List<MonsterOnTheField> { team[1] });
        Assert.Equal(Mathf.Min(attack + 30, 100), team[1].GetAttackTimer());
        Assert.True(team[1].IsSuperPowerReady());
        AssertNoExceptions();
    }

    #endregion
}
