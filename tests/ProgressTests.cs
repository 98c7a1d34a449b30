using System;
using System.IO;
using System.Linq;
using FENNOVO;
using Game.Events;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Jobs 1 (saved profile), 3 (save, load, reset), 24 (tutorial), 25 (pause and resume).
public class ProgressTests
{
    private static void Press(GUIButtonBase button)
    {
        button.m_Button.onClick.Invoke();
    }

    private static TutorialNew.TutorialPhase Phase(GameManager game)
    {
        return (TutorialNew.TutorialPhase)game.GetPlayerInfo().m_LastTutorialPhase;
    }

    // The host's GUI scene leaves these two at their blank values; the scene gives them real ones.
    // One tap of a player who follows the tutorial: Next, OK, the gesture shown over a hero, the
    // button under the tutorial's arrow, and on the monsters page what the arrow asks for.
    private static bool PlayerStep(GameManager game)
    {
        GUIMan gui = game.GetGUIMan();
        PlayerInfo player = game.GetPlayerInfo();
        if (gui.m_WinStoryMessage.IsBusy())
        {
            Press(gui.m_WinStoryMessage.m_BtnNext);
            return true;
        }
        if (gui.m_WinQuestion.gameObject.activeSelf)
        {
            Press(gui.m_WinQuestion.m_BtnYes);
            return true;
        }
        foreach (MonsterOnTheField monster in game.GetMyTeamMonsters())
        {
            HPBar bar = monster == null ? null : monster.GetGestureObject().GetComponentInParent<HPBar>();
            GameGestures.GestureType type;
            if (bar != null && bar.m_GestureObject.activeSelf && bar.m_GestureImage.sprite != null
                && Enum.TryParse(Path.GetFileName(bar.m_GestureImage.sprite.name), out type) && type != GameGestures.GestureType.Locked)
            {
                InputController.m_OnGestureClbck(new GameGestures.GestureTouch { type = type });
                return true;
            }
        }
        GUIPageMonsters monsters = gui.m_WinMain.m_PageMonsters;
        EvolutionPage evolution = monsters.m_EvolutionPage;
        foreach (GUIArrowHelper arrow in gui.GetComponentsInChildren<GUIArrowHelper>())
        {
            GUIButtonBase target = arrow.transform.parent.GetComponentInParent<GUIButtonBase>();
            if (target == null || !target.gameObject.activeInHierarchy)
            {
                continue;
            }
            GUIMonsterButton hero = target as GUIMonsterButton;
            GUIScrollInfo scroll = monsters.m_Scroll.content.GetComponentsInChildren<GUIScrollInfo>().FirstOrDefault();
            if (target == evolution.m_BtnSummon && evolution.GetSummonSelected() == null && scroll != null)
            {
                Press(scroll);
            }
            else if (hero != null && monsters.m_HeroBar.gameObject.activeInHierarchy && monsters.m_HeroBar.GetMyMonsterSelected() == hero.m_MyMonster)
            {
                Press(monsters.m_HeroBar.m_BtnActivate);
            }
            else if (hero != null && !monsters.m_HeroBar.gameObject.activeInHierarchy)
            {
                // Power up: the monster under the arrow, then the material the screen names after it.
                string material = gui.m_SmallMessage.m_Text.text.Split('+').Last().Trim();
                if (evolution.GetMyMonsterSelected() != null && evolution.GetMyMonsterSelected() != hero.m_MyMonster)
                {
                    Press(evolution.m_MainSlot);
                }
                else if (evolution.GetMyMonsterSelected() == null)
                {
                    Press(hero);
                }
                else if (evolution.GetMyMonsterSelectedMaterials().All(m => m == null))
                {
                    Press(monsters.m_Scroll.content.GetComponentsInChildren<GUIMonsterButton>().First(b => b != hero && b.m_MyMonster != null && LocalizeHelper.GetLocalizedMonsterName(b.m_MyMonster.m_Monster) == material && !player.IsMonsterActive(b.m_MyMonster)));
                }
                else
                {
                    Press(evolution.m_BtnPower);
                }
            }
            else
            {
                Press(target);
            }
            return true;
        }
        return false;
    }

    private static bool PlayUntil(GameManager game, float seconds, Func<bool> done)
    {
        for (float t = 0f; t < seconds; t += 0.25f)
        {
            if (done())
            {
                return true;
            }
            GameHost.Run(0.25f);
            PlayerStep(game);
        }
        return done();
    }

    private static void CloseLikeADevice()
    {
        Engine.Pause(true);
        Application.Quit();
    }

    #region Tutorial

    [Fact]
    public void TutorialGreetsWinsTheFirstFightAndSavesNothingWhileItRuns()
    {
        GameManager game = GameRun.StartToMainScreen();
        Assert.Equal(TutorialNew.TutorialPhase.Greetings, Phase(game));
        Assert.True(game.GetGUIMan().m_WinStoryMessage.IsBusy());
        Assert.False(game.GetGUIMan().m_WinMain.m_PageMain.m_BtnMeetEvee.gameObject.activeSelf); // until the tutorial shows it

        Assert.True(PlayUntil(game, 30f, () => Phase(game) == TutorialNew.TutorialPhase.GoToSecondWave));
        game.SaveProgress();

        Assert.False(game.GetPlayerInfo().CanSaveProgress());
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "save.sv")));
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[Exception]"));
    }

    // The first win of Location 01's stage 4 starts the runes tutorial back on the main screen: a rune
    // given, engraved on the monster that has a free slot, then the power-up window under its arrow.
    [Fact]
    public void RunesTutorialFollowsTheFirstWinOfItsStage()
    {
        GameManager game = GameRun.StartPastTutorial();
        GUIMan gui = game.GetGUIMan();
        WinRunes runes = gui.m_WinRunes;
        GameRun.WinStoryStage(game, RunesTutorial.StageNum);
        Assert.Equal(RunesTutorial.LocationName, game.m_LaunchingLevel.m_DungeonDifficulty.m_Dungeon.m_DungeonName);
        Assert.False(runes.IsShown());
        Press(gui.m_WinMatchOver.m_BtnBack);
        Assert.True(GameHost.Run(10f, () => runes.IsShown()), "no rune given");
        Assert.True(runes.m_RuneInfo[0].m_Drop.activeSelf);
        Game.Main.Rune rune = runes.m_RuneInfo[0].m_Rune;

        Press(runes.m_RuneInfo[0].m_BtnDropTake);
        Assert.NotNull(runes.m_RuneInfo[0].m_BtnEngrave.GetComponentInChildren<GUIArrowHelper>());
        GameHost.Run(0.2f);
        Press(runes.m_RuneInfo[0].m_BtnEngrave);
        Press(gui.m_WinQuestion.m_BtnYes);
        Assert.Contains(game.GetPlayerInfo().m_SortedListOfMonsters, monster => monster.GetRune(rune.Slot) == rune);

        // the engraved rune shows, its power-up button under the arrow
        Assert.True(runes.m_RuneInfo[1].m_Shown);
        Assert.Same(rune, runes.m_RuneInfo[1].m_Rune);
        Assert.NotNull(runes.m_RuneInfo[1].m_BtnPowerUp.GetComponentInChildren<GUIArrowHelper>());
        Press(runes.m_RuneInfo[1].m_BtnPowerUp);
        GameRun.Close(gui.m_WinRuneUpgrade);
        Assert.Null(gui.GetComponentInChildren<GUIArrowHelper>());
        Press(runes.m_RuneInfo[1].m_ExitBtn);
        Assert.False(runes.IsShown());

        // a later win of the same stage gives no more
        GameRun.WinStoryStage(game, RunesTutorial.StageNum);
        Press(gui.m_WinMatchOver.m_BtnBack);
        GameHost.Run(3f);
        Assert.False(runes.IsShown());
    }

    #endregion

    #region The saved profile, loaded at the next start; reset

    [Fact]
    public void TutorialPlayedThroughIsSavedAndTheNextStartsLoadItUntilTheProfileIsReset()
    {
        string dir = GameRun.NewDataDir();
        GameManager game = GameRun.StartToMainScreen(dir);
        Assert.True(PlayUntil(game, 400f, () => Phase(game) == TutorialNew.TutorialPhase.TutorialEnded), "tutorial stuck at " + Phase(game));
        GameHost.Run(2f);
        int monsters = game.GetPlayerInfo().GetAllMonsters().Count;
        CloseLikeADevice();
        Assert.True(File.Exists(Path.Combine(dir, "save.sv")));

        game = GameRun.StartToMainScreen(dir);
        PlayerInfo player = game.GetPlayerInfo();
        Assert.Null(player.m_TutorialNew);
        Assert.Equal(GameManager.GameMode.Preparations, game.m_GameMode);
        Assert.Equal(monsters, player.GetAllMonsters().Count);
        Assert.Contains(player.m_ActivatedMonsters, m => m != null && m.GetName() == BasicParams.m_TutorialData.m_SummonedMonster2);
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[Exception]"));

        game.ResetProfile();
        Assert.True(Engine.QuitRequested);
        Assert.False(File.Exists(Path.Combine(dir, "save.sv")));
        game = GameRun.StartToMainScreen(dir);
        Assert.NotNull(game.GetPlayerInfo().m_TutorialNew);
        Assert.Equal(0, game.GetPlayerInfo().m_PlayerLevel);
    }

    // Every monster's key ends in "_Fire" (MonstersManager.GetMonsterByName); one of another element
    // keeps its element and stats through a save and the next start, and a stored rune its prefix.
    [Fact]
    public void MonsterOfAnotherElementKeepsItThroughASave()
    {
        GameManager game = GameRun.StartPastTutorial();
        string dir = Application.persistentDataPath;
        MyMonster summoned;
        game.GetPlayerInfo().SummonHero(MonstersManager.GetMonsterByName("GoblinWater_Fire"), GeneralQuality.Common, out summoned);
        // a stored rune whose prefix is the first characteristic at the bottom of its range
        Game.Main.Rune rune;
        do
        {
            rune = Game.Main.Rune.GenerateRune(GeneralQuality.Common, 1, 2, RuneType.Power);
        }
        while (rune.PrefixStat == null || rune.PrefixStat.Characteristic != Game.Main.Rune.RuneCharacteristic.HPPlus);
        rune.PrefixStat.m_HiddenValue = new Game.Utils.Types.ProtectedInt(0);
        game.GetPlayerInfo().AddRuneFromOutside(rune);
        game.SaveProgress();

        game = GameRun.StartToMainScreen(dir);
        MyMonster loaded = game.GetPlayerInfo().GetAllMonsters()[summoned.m_InstanceId];
        Assert.Equal(ElementType.Water, loaded.GetElementType());
        Assert.Equal("GoblinWater_Fire", loaded.GetName());
        Game.Main.Rune.RuneStat prefix = game.GetPlayerInfo().GetAllRunes().Single().PrefixStat;
        Assert.Equal(Game.Main.Rune.RuneCharacteristic.HPPlus, prefix.Characteristic);
        Assert.Equal(0, prefix.HiddenValue);
    }

    // A saved player who starts on the next day: the save tells of yesterday. The profile loads (its
    // events are saved while the Scores event's children have no info yet) and the day's bonus is paid.
    [Fact]
    public void SavedPlayerStartingTheNextDayGetsTheSecondDailyBonus()
    {
        GameManager game = GameRun.StartPastTutorial();
        string save = Path.Combine(Application.persistentDataPath, "save.sv");
        CloseLikeADevice();
        JObject data = JObject.Parse(File.ReadAllText(save));
        JObject general = (JObject)data["playerInfoData"]["general"];
        general["login_day"] = general.Value<int>("login_day") - 1;
        foreach (JObject ev in data["playerInfoData"]["events"].Where(ev => ev["currentDay"] != null))
        {
            ev["currentDay"] = ev.Value<int>("currentDay") - 1;
        }
        File.WriteAllText(save, data.ToString());

        game = GameRun.StartToMainScreen(Path.GetDirectoryName(save));
        PlayerEvent bonus = Assert.Single(game.GetPlayerInfo().GetPlayerActiveEvents().GetDailyBonusEvent().ActiveEvents);
        Assert.Equal("DailyBonus_2", bonus.EventName);
        Assert.True(((OnLoginResourcesEvent)bonus).Claimed);
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[Exception]"));
    }

    #endregion

    #region Pause and resume

    [Fact]
    public void PauseBooksTheRemindersAndResumeCancelsThem()
    {
        GameRun.StartToMainScreen();
        int before = Engine.Log.Count;
        Engine.Pause(true);
        string[] paused = Engine.Log.Skip(before).ToArray();
        before = Engine.Log.Count;
        Engine.Pause(false);
        GameHost.Run(1f);
        string[] resumed = Engine.Log.Skip(before).ToArray();
        Assert.Contains(paused, line => line.Contains("SetNotification(1, 86400000,"));
        Assert.Contains(paused, line => line.Contains("SetNotification(3, 604800000,"));
        Assert.Contains(paused, line => line.Contains("SetNotification(4, "));
        Assert.Contains(resumed, line => line.Contains("ClearPendingNotifications(3)"));
        Assert.DoesNotContain(resumed, line => line.Contains("SetNotification("));
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[Exception]"));
    }

    #endregion
}
