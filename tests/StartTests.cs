using System.Linq;
using FENNOVO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewProfileReachesTheMainScreenWithItsTeam()
    {
        GameManager game = GameRun.StartToMainScreen();

        PlayerInfo player = game.GetPlayerInfo();
        Assert.Equal(0, player.m_PlayerLevel);
        Assert.NotNull(player.m_TutorialNew);
        Assert.True(game.GetGUIMan().m_WinMain.gameObject.activeSelf);
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[Exception]"));
    }

    // The device pauses and resumes the game while it is still loading, before the player exists.
    [Fact]
    public void PauseAndResumeWhileLoadingKeepsTheGameGoing()
    {
        GameRun.ForgetEarlierGames();
        GameManager game = GameHost.Boot(GameRun.NewDataDir());
        GameHost.Run(GameHost.FrameTime);
        Assert.Null(game.GetPlayerInfo());
        Engine.Pause(true);
        Engine.Pause(false);
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[Exception]"));
        Assert.True(GameHost.Run(120f, () => GameRun.OnMainScreen(game)));
    }

    // A key missing from the localisation shows as "!!!key".
    private static void NoMissingText(GameManager game)
    {
        Text missing = game.GetGUIMan().GetComponentsInChildren<Text>(true).FirstOrDefault(t => t.text != null && t.text.Contains("!!!"));
        Assert.True(missing == null, missing == null ? null : missing.name + ": " + missing.text);
    }

    // The tutorial's first message, the main window's pages, the dungeon window and a story battle's match over.
    [Fact]
    public void ScreensShowNoMissingText()
    {
        GameManager game = GameRun.StartToMainScreen();
        Assert.True(game.GetGUIMan().m_WinStoryMessage.IsBusy());
        NoMissingText(game);

        game = GameRun.StartPastTutorial();
        WinMain main = game.GetGUIMan().m_WinMain;
        foreach (Toggle toggle in main.m_VertContainers[0].m_Switcher.m_ToggleSwitcher.m_Toggles.Concat(main.m_PageMonsters.m_ToggleSwitcher.m_Toggles))
        {
            toggle.isOn = true;
            GameHost.Run(0.2f);
            NoMissingText(game);
        }
        main.m_VertContainers[0].m_Switcher.m_ToggleSwitcher.m_Toggles[(int)WinMain.PageType.Game].isOn = true;
        GUIPageMain page = main.GetPageByType<GUIPageMain>();
        page.m_BtnDungeon.m_Button.onClick.Invoke();
        NoMissingText(game);
        game.GetGUIMan().m_WinDungeons.m_BtnClose.m_Button.onClick.Invoke();

        page.m_TglPlay.m_Toggle.isOn = true;
        page.m_BtnMeetEvee.m_Button.onClick.Invoke();
        Assert.True(GameHost.Run(120f, () => game.GetGUIMan().m_WinMatchOver.gameObject.activeSelf));
        NoMissingText(game);
    }
}
