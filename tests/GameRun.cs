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
