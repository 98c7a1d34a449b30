using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game the way the host does, each time with its own data folder.
public static class GameRun
{
    public static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // Boots the game and runs it until the splash is gone and the player's team stands on the planet.
    public static GameManager StartToMainScreen(string dataDir = null)
    {
        ForgetEarlierGames();
        GameManager game = GameHost.Boot(dataDir ?? NewDataDir());
        bool reached = GameHost.Run(120f, () => OnMainScreen(game));
        Assert.True(reached, "the game did not reach its main screen: player " + (game.GetPlayerInfo() != null) + " gui " + (game.GetGUIMan() != null) + " splash " + game.m_Splash.gameObject.activeSelf + " team " + (game.GetPlayerInfo() != null && TeamSize(game.GetPlayerInfo()) > 0) + "\n" + string.Join("\n", Engine.Log.GetRange(Math.Max(0, Engine.Log.Count - 30), Math.Min(30, Engine.Log.Count))));
        return game;
    }

    // A profile past the tutorial: the tutorial's own end (PlayerInfo.CompleteTutorial, SetPlayerPlanet) runs
    // on a new profile, the game saves it and starts again from the same folder.
    public static GameManager StartPastTutorial()
    {
        string dir = NewDataDir();
        GameManager game = StartToMainScreen(dir);
        PlayerInfo player = game.GetPlayerInfo();
        player.m_LastTutorialPhase = (int)TutorialNew.TutorialPhase.TutorialEnded;
        player.CompleteTutorial();
        player.SetPlayerPlanet(1, 1);
        game.SaveProgress();
        return StartToMainScreen(dir);
    }

    // Wins a stage of the player's story planet from the battle button, two strong monsters joining the team.
    public static void WinStoryStage(GameManager game, int stage)
    {
        PlayerInfo player = game.GetPlayerInfo();
        for (int i = 0; i < 2 && Array.IndexOf(player.m_ActivatedMonsters, null) >= 0; i++)
        {
            MyMonster strong;
            player.SummonHero("Golem_Fire", 6, 40, GeneralQuality.Legendary, out strong);
            player.ActivateMonster(strong, Array.IndexOf(player.m_ActivatedMonsters, null));
        }
        player.SetPlayerPlanetLevel(stage);
        game.GetGUIMan().m_WinMain.m_PageMain.m_BtnMeetEvee.m_Button.onClick.Invoke();
        Assert.True(GameHost.Run(200f, () => game.m_GameMode == GameManager.GameMode.WaitingForActionsFromPlayer), "no match over: " + game.m_GameMode);
        Assert.Equal(LocalizeHelper.LocalizeString("Victory"), game.GetGUIMan().m_WinMatchOver.m_Header.text);
    }

    // A device runs one game a process; these statics would keep the listeners, store and quests of
    // the games that earlier tests started in this one.
    public static void ForgetEarlierGames()
    {
        System.Reflection.BindingFlags statics = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
        InputController.m_OnGestureClbck = null;
        typeof(SoundManager).GetField("m_LastTimeClick", statics).SetValue(null, 0f);
        typeof(QuestsManager).GetField("m_QuestsHolder", statics).SetValue(null, null);
        typeof(LocalizeHelper).GetField("m_EventManager", statics).SetValue(null, null);
        typeof(ShopParameters).GetField("m_Store", statics).SetValue(null, null);
        typeof(Game.Network.HeroMasters.InApp.StoreBase).GetField("m_Instance", statics).SetValue(null, null);
        typeof(Game.Network.HeroMasters.InApp.UnityStore).GetField("m_StoreController", statics).SetValue(null, null);
    }

    // Presses the close button that the host's scene gives the window.
    public static void Close(FENNOVO.GUIWindow window)
    {
        window.transform.Find("BtnClose").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    public static int TeamSize(PlayerInfo player)
    {
        return System.Array.FindAll(player.m_ActivatedMonsters, monster => monster != null).Length;
    }

    public static bool OnMainScreen(GameManager game)
    {
        return game != null && game.GetPlayerInfo() != null && game.GetGUIMan() != null
            && !game.m_Splash.gameObject.activeSelf && TeamSize(game.GetPlayerInfo()) > 0;
    }
}
