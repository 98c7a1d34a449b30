using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENNOVO;
using Game.Events;
using Game.GameCenter;
using Game.Utils;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// Events, Google Play, settings and analytics.
public class ServicesTests : IDisposable
{
    private StandInServer m_Server;

    public void Dispose()
    {
        if (GameCenter.Instance.IsLoggedIn())
        {
            GameCenter.Instance.Logout();
        }
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        Engine.RealTime = false;
        m_Server?.Stop();
    }

    private static void Click(GUIButtonBase button)
    {
        button.m_Button.onClick.Invoke();
    }

    private static int LogCount(string text)
    {
        return Engine.Log.Count(line => line.Contains(text));
    }

    private static string ResourcesDir([System.Runtime.CompilerServices.CallerFilePath] string self = "")
    {
        return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(self)), "src", "Resources");
    }

    // The shipped events list, edited, as a newer list from the server would replace it.
    private static void LoadEvents(GameManager game, Action<JObject> edit)
    {
        JObject root = JObject.Parse(File.ReadAllText(Path.Combine(ResourcesDir(), "Lists", "Events.txt")));
        edit(root);
        var events = (List<GameEventInfo>)JsonConvert.DeserializeObject(root.ToString(), typeof(List<GameEventInfo>), new GameEventsConverter());
        game.GetGameEventsManager().LoadEvents(events);
        game.GetPlayerInfo().CheckEvents();
    }

    private static ScoresEvent Scores(PlayerInfo player)
    {
        return (ScoresEvent)player.GetPlayerActiveEvents().Events.Single(ev => ev.EventName == "Scores_Event");
    }

    private static void CompleteEventQuest(GameManager game, int questId)
    {
        PlayerInfo player = game.GetPlayerInfo();
        QuestsManager.QuestBase quest = player.m_PlayerQuests.GetQuestsByType(QuestsManager.QuestListType.EventsQuests).m_ActiveQuests[questId];
        game.GetEventManager().QuestCompleted(quest, player);
    }

    #region Events

    [Fact]
    public void LoginBonusesAreGivenOnceAtTheStart()
    {
        GameManager game = GameRun.StartToMainScreen();
        PlayerInfo player = game.GetPlayerInfo();

        DailyBonusEvent daily = player.GetPlayerActiveEvents().GetDailyBonusEvent();
        Assert.Equal("DailyBonus_1", Assert.Single(daily.ActiveEvents).EventName);
        Assert.True(((OnLoginResourcesEvent)daily.ActiveEvents[0]).Claimed);
        Assert.True(((OnLoginResourcesEvent)player.GetPlayerActiveEvents().Events.Single(ev => ev.EventName == "LoginGift")).Claimed);

        int magic = player.GetResources(PlayerInfo.ResourceType.Magic);
        int energy = player.GetResources(PlayerInfo.ResourceType.Energy);
        player.CheckEvents();
        GameHost.Run(1f, null);
        Assert.Equal(magic, player.GetResources(PlayerInfo.ResourceType.Magic));
        Assert.Equal(energy, player.GetResources(PlayerInfo.ResourceType.Energy));
        Assert.Equal(1, LogCount("Analytics.CustomEvent: OnLoginResources {eventName: DailyBonus_1"));
    }

    [Fact]
    public void LocalEventsStartAndBoostersExtend()
    {
        GameManager game = GameRun.StartToMainScreen();
        PlayerInfo player = game.GetPlayerInfo();

        player.StartLocalEvent("Booster_Exp");
        PlayerEvent booster = Assert.Single(player.GetPlayerActiveEvents(GameEventType.Multiplier));
        Assert.Equal(2f, ((MultiplierEventInfo)booster.Info).GetMultiplier(PlayerInfo.ResourceType.Experience));
        DateTime end = ((OneTimeEventTiming)booster.EventTiming).To;
        player.StartLocalEvent("Booster_Exp");
        Assert.Single(player.GetPlayerActiveEvents(GameEventType.Multiplier));
        Assert.Equal(end.AddDays(1), ((OneTimeEventTiming)booster.EventTiming).To);

        int gems = player.GetResources(PlayerInfo.ResourceType.Gems);
        player.StartLocalEvent("Bundle_Week");
        BundleEvent bundle = Assert.Single(player.GetPlayerActiveEvents().GetBundleEvents());
        Assert.True(((OnLoginResourcesEvent)Assert.Single(bundle.ActiveEvents)).Claimed);
        Assert.True(player.GetResources(PlayerInfo.ResourceType.Gems) > gems);
    }

    [Fact]
    public void ScoresEventCountsEventQuestsAndPaysItsRewards()
    {
        GameManager game = GameRun.StartToMainScreen();
        PlayerInfo player = game.GetPlayerInfo();
        ScoresEvent scores = Scores(player);
        Assert.Equal(3, scores.ActiveEvents.Count);
        player.CheckEvents(); // as the game does every minute
        int raised = 0;
        game.GetEventManager().AddQuestEventPointsChangeListener((ev, points) => raised++);

        CompleteEventQuest(game, 401);
        Assert.Equal(20, scores.TotalPoints);
        Assert.Equal(1, raised);
        Assert.Equal(IxvotraErrors.NotEnoughPoints, scores.ClaimReward(0));

        CompleteEventQuest(game, 403);
        Assert.Equal(50, scores.TotalPoints);
        int magic = player.GetResources(PlayerInfo.ResourceType.Magic);
        Assert.Equal(IxvotraErrors.NoError, scores.ClaimReward(0));
        Assert.Equal(magic + 1000, player.GetResources(PlayerInfo.ResourceType.Magic));
        Assert.Equal(IxvotraErrors.AlreadyClaimed, scores.ClaimReward(0));
        Assert.Equal(IxvotraErrors.NotEnoughPoints, scores.ClaimReward(1));
        Assert.Equal(1, LogCount("Analytics.CustomEvent: ScoreEventClaimed {eventName: Scores_Event"));
    }

    [Fact]
    public void ScoresEventWithoutLimitsStillCountsPoints()
    {
        GameManager game = GameRun.StartToMainScreen();
        LoadEvents(game, root =>
        {
            JObject pms = (JObject)root["Scores_Event"]["params"];
            pms.Remove("maxPoints");
            pms.Remove("dailyPointsMax");
        });

        CompleteEventQuest(game, 401);
        Assert.Equal(20, Scores(game.GetPlayerInfo()).TotalPoints);
        Assert.Equal(20, Scores(game.GetPlayerInfo()).TodayPoints);
    }

    [Fact]
    public void MonthlyAndWeeklyEventsWithoutTheirDayFallBackToTheFirst()
    {
        GameManager game = GameRun.StartToMainScreen();
        LoadEvents(game, root =>
        {
            foreach (string periodicity in new[] { "Monthly", "Weekly" })
            {
                JObject gift = (JObject)root["LoginGift"].DeepClone();
                gift["params"]["name"] = periodicity + "Gift";
                gift["params"]["gameEventPeriodicity"] = periodicity;
                root[periodicity + "Gift"] = gift;
            }
        });
        PlayerInfo player = game.GetPlayerInfo();
        Assert.Equal(DateTime.Now.Day == 1, player.GetPlayerActiveEvents().Events.Any(ev => ev.EventName == "MonthlyGift"));
        Assert.Equal(DateTime.Now.DayOfWeek == DayOfWeek.Sunday, player.GetPlayerActiveEvents().Events.Any(ev => ev.EventName == "WeeklyGift"));

        Engine.Pause(true); // schedules the notifications of the coming login gifts
        Engine.Pause(false);
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[Exception]"));
    }

    #endregion

    #region Google Play

    // The tutorial's story messages keep other windows from opening; the player reads them through.
    private static void DismissStory(GUIMan gui)
    {
        for (int i = 0; i < 20 && gui.m_WinStoryMessage.IsBusy(); i++)
        {
            Click(gui.m_WinStoryMessage.m_BtnNext);
        }
    }

    private WinSettings OpenSettings(GameManager game)
    {
        DismissStory(game.GetGUIMan());
        Click(game.GetGUIMan().m_WinMain.m_PageMain.m_BtnSettings);
        WinSettings settings = game.GetGUIMan().m_WinSettings;
        Assert.True(settings.gameObject.activeSelf);
        return settings;
    }

    [Fact]
    public void GooglePlaySignsInBindsShowsLeaderboardsAndSignsOut()
    {
        m_Server = new StandInServer(Path.Combine(ResourcesDir(), "Lists"), 0);
        m_Server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", m_Server.Url);
        Engine.RealTime = true;
        GameManager game = GameRun.StartToMainScreen();
        game.GetServicesManager().GetHM().Registration();
        Assert.True(GameHost.Run(20f, () => PlayerPrefsHelper.HasLogin()), "not registered");

        WinSettings settings = OpenSettings(game);
        Click(settings.m_SocialBtns[1]);
        Assert.True(GameHost.Run(20f, () => GameCenter.Instance.WasRegisteredSuccessfully()), "not bound");
        Assert.True(GameCenter.Instance.IsLoggedIn());
        Assert.True(settings.m_SocialBtns[2].gameObject.activeSelf);

        MyMonster monster;
        game.GetPlayerInfo().SummonHero("Golem_Fire", 3, 1, GeneralQuality.Common, out monster);
        Assert.True(GameHost.Run(2f, () => LogCount("to LEADERBOARD_ID_HEROES: True") == 1));
        Click(settings.m_SocialBtns[2]);
        Assert.Contains(Engine.Log, line => line.Contains("ShowLeaderboardUI: all leaderboards (LEADERBOARD_ID_HEROES)"));

        Click(settings.m_SocialBtns[1]);
        Click(game.GetGUIMan().m_WinQuestion.m_BtnYes);
        Assert.False(GameCenter.Instance.IsLoggedIn());
        Assert.True(GameHost.Run(20f, () => !settings.m_SocialBtns[2].gameObject.activeSelf), "not unbound");
        Assert.False(GameCenter.Instance.WasRegisteredSuccessfully());
    }

    // A second device signs in to the account bound to the first device's profile and loads that one.
    [Fact]
    public void GooglePlayOnASecondDeviceLoadsTheOtherProgress()
    {
        m_Server = new StandInServer(Path.Combine(ResourcesDir(), "Lists"), 0);
        m_Server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", m_Server.Url);
        Engine.RealTime = true;
        string[] logins = new string[2];
        GameManager game = null;
        for (int device = 0; device < 2; device++)
        {
            game = GameRun.StartToMainScreen();
            game.GetServicesManager().GetHM().Registration();
            Assert.True(GameHost.Run(20f, () => PlayerPrefsHelper.HasLogin()), "not registered");
            logins[device] = PlayerPrefsHelper.GetLogin();
            if (GameCenter.Instance.IsLoggedIn())
            {
                GameCenter.Instance.Logout();
            }
            Click(OpenSettings(game).m_SocialBtns[1]);
            Assert.True(GameHost.Run(20f, () => GameCenter.Instance.WasRegisteredSuccessfully() || game.GetGUIMan().m_WinQuestion.gameObject.activeSelf), "no answer to the bind");
        }
        Assert.NotEqual(logins[0], logins[1]);
        Click(game.GetGUIMan().m_WinQuestion.m_BtnYes);
        Assert.True(GameHost.Run(20f, () => PlayerPrefsHelper.GetLogin() == logins[0]), "other progress not loaded");
        Assert.DoesNotContain(Engine.Log, line => line.Contains("WrongAccount"));
    }

    [Fact]
    public void GooglePlayBindFailsOffLine()
    {
        GameManager game = GameRun.StartToMainScreen();
        Click(OpenSettings(game).m_SocialBtns[1]);
        Assert.True(GameHost.Run(5f, () => LogCount("OnBound: ConnectionError") == 1));
        Assert.True(GameCenter.Instance.IsLoggedIn());
        Assert.False(GameCenter.Instance.WasRegisteredSuccessfully());
    }

    #endregion

    #region Settings

    [Fact]
    public void SettingsChangeVolumesCameraQualityAndOpenTheirWindows()
    {
        GameManager game = GameRun.StartToMainScreen();
        GUIMan gui = game.GetGUIMan();
        WinSettings settings = OpenSettings(game);

        settings.m_SoundsVolume.m_Slider.value = 0.25f;
        settings.m_MusicVolume.m_Slider.value = 0.75f;
        settings.m_CameraToggle.isOn = !settings.m_CameraToggle.isOn;
        bool camera = settings.m_CameraToggle.isOn;
        settings.m_HQToggle.isOn = !settings.m_HQToggle.isOn;
        Assert.Equal(0.25f, PlayerPrefsHelper.GetSoundsVolume());
        Assert.Equal(0.75f, PlayerPrefsHelper.GetMusicVolume());
        Assert.Equal(camera, CameraTracker.CanAnimateCamera());
        Assert.Equal(settings.m_HQToggle.isOn, CameraTracker.m_Instance.IsHighQuality());

        Click(settings.m_SocialBtns[0]);
        Click(settings.m_PrivacyPolicy);
        Assert.Equal(2, LogCount("Application.OpenURL: http"));
        Click(settings.m_SendLogsBtn);
        Click(settings.m_SendLogsBtn);
        Assert.Equal(1, LogCount("SEND Logs"));
        GameHost.Run(11f, null);
        Assert.Equal("Send Logs", settings.m_SendLogsBtn.m_Header.text);

        Click(settings.m_TutorialBtn);
        Click(gui.m_WinQuestion.m_BtnYes);
        Assert.Equal(1, LogCount("Analytics.CustomEvent: TutorialRequested"));
        Click(gui.m_WinQuestion.m_BtnYes); // the "no tutorial" message
        DismissStory(gui);

        // Each window closes with its close button: FAQ and language go back to the settings,
        // the elements window (which closed the settings) back to the main screen.
        Click(settings.m_FAQBtn);
        Assert.True(gui.m_WinFAQ.gameObject.activeSelf);
        Assert.Equal(1, LogCount("Analytics.CustomEvent: OpenFAQ"));
        GameRun.Close(gui.m_WinFAQ);
        Assert.False(gui.m_WinFAQ.gameObject.activeSelf);
        Assert.True(settings.gameObject.activeSelf);
        Click(settings.m_LanguageBtn);
        Assert.True(gui.m_WinLanguage.gameObject.activeSelf);
        GameRun.Close(gui.m_WinLanguage);
        Assert.True(settings.gameObject.activeSelf);
        Click(settings.m_ShowElements);
        Assert.True(gui.m_WinElements.gameObject.activeSelf);
        Assert.False(settings.gameObject.activeSelf);
        GameRun.Close(gui.m_WinElements);
        Assert.False(gui.m_WinElements.gameObject.activeSelf);
        GameRun.Close(OpenSettings(game));
        Assert.False(settings.gameObject.activeSelf);
        Assert.True(gui.m_WinMain.gameObject.activeSelf);
    }

    // All windows closed over the tutorial's greeting (its second message queued): other windows open again.
    [Fact]
    public void WindowsOpenAfterAllAreClosedOverAQueuedStoryMessage()
    {
        GUIMan gui = GameRun.StartToMainScreen().GetGUIMan();
        Assert.True(gui.m_WinStoryMessage.IsBusy());
        gui.CloseAllWindowsButMain();
        Assert.False(gui.m_WinStoryMessage.gameObject.activeSelf);
        Click(gui.m_WinMain.m_PageMain.m_BtnSettings);
        Assert.True(gui.m_WinSettings.gameObject.activeSelf);
    }

    [Fact]
    public void SaveButtonSavesTheProgress()
    {
        GameManager game = GameRun.StartToMainScreen();
        game.GetPlayerInfo().CompleteTutorial();
        Game.Utils.Saves.GameSaver.ClearSave();
        Click(OpenSettings(game).m_SaveBtn);
        Assert.NotNull(Game.Utils.Saves.GameSaver.LoadProgress());
    }

    #endregion

    #region Analytics

    [Fact]
    public void AnalyticsHearTheNewPlayerAndItsBonuses()
    {
        GameManager game = GameRun.StartToMainScreen();
        foreach (string sdk in new[] { "Infinario[YOUR_INFINARIO_PROJECT_TOKEN]: Track NewPlayer", "Analytics.CustomEvent: NewPlayer", "FirebaseAnalytics.LogEvent: NewPlayer" })
        {
            Assert.Equal(1, LogCount(sdk));
        }
        Assert.Contains(Engine.Log, line => line.Contains("Analytics.CustomEvent: OnLoginResources {eventName: DailyBonus_1, myLevel: 0") && line.Contains("parentName: DailyBonus, platform: Android"));
    }

    #endregion
}
