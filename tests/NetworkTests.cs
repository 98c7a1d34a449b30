using System;
using System.IO;
using System.Linq;
using FENNOVO;
using Game.Network;
using StandIn;
using UnityEngine;
using Xunit;

// The jobs that talk to the game's servers (lists, account, shop, e-mail account, links), each
// against the stand-in server started in-process.
public class NetworkTests : IDisposable
{
    private StandInServer m_Server;

    // Starts the stand-in server on a copy of the shipped lists and points the game at it.
    private StandInServer StartServer(Action<string> editLists = null)
    {
        string lists = Path.Combine(GameRun.NewDataDir(), "Lists");
        Directory.CreateDirectory(lists);
        foreach (string file in Directory.GetFiles(Path.Combine(FindResources(), "Lists")))
        {
            File.Copy(file, Path.Combine(lists, Path.GetFileName(file)));
        }
        editLists?.Invoke(lists);
        m_Server = new StandInServer(lists, 0);
        m_Server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", m_Server.Url);
        Engine.RealTime = true;
        return m_Server;
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        Engine.RealTime = false;
        m_Server?.Stop();
    }

    private static string FindResources([System.Runtime.CompilerServices.CallerFilePath] string self = "")
    {
        return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(self)), "src", "Resources");
    }

    private static void Edit(string folder, string file, string from, string to)
    {
        string path = Path.Combine(folder, file);
        string text = File.ReadAllText(path);
        Assert.Contains(from, text);
        File.WriteAllText(path, text.Replace(from, to));
    }

    #region Game data lists

    // A newer English localisation on the server, its "Language" text changed.
    private static void NewerEnglish(string lists)
    {
        Edit(lists, "VersionsList.txt", "\"EN\": 3", "\"EN\": 4");
        Edit(lists, "Localization_EN.txt", "\"Language\": \"Language\"", "\"Language\": \"New Language\"");
    }

    [Fact]
    public void NewerListsAreDownloadedCachedAndUsed()
    {
        StartServer(NewerEnglish);
        string dir = GameRun.NewDataDir();
        GameRun.StartToMainScreen(dir);
        Assert.True(GameHost.Run(5f, () => LocalizeHelper.LocalizeString("Language") == "New Language"), "the newer list was not used");
        Assert.Contains("New Language", File.ReadAllText(Path.Combine(dir, "Localization_EN")));
        Assert.Equal(Loader.Versions.VersionState.Actual, Loader.State);
        Assert.True(ServicesManager.IsOnLine());
    }

    [Fact]
    public void NewerListsAreDownloadedWhenTheServerNamesAnOlderApp()
    {
        StartServer(lists =>
        {
            NewerEnglish(lists);
            Edit(lists, "VersionsList.txt", "\"Android\": \"1.1.0\"", "\"Android\": \"1.0.0\"");
        });
        GameRun.StartToMainScreen();
        Assert.True(GameHost.Run(5f, () => LocalizeHelper.LocalizeString("Language") == "New Language"), "the newer list was not used");
        Assert.True(ServicesManager.IsOnLine());
    }

    // Newer Monsters and Basic lists: the game is told once, after the last list, and applies the new Basic.
    [Fact]
    public void NewerListsNotifyAllLoadedOnceAfterTheRefresh()
    {
        StartServer(lists =>
        {
            Edit(lists, "VersionsList.txt", "\"Monsters\": 3", "\"Monsters\": 4");
            Edit(lists, "VersionsList.txt", "\"Basic\": 2", "\"Basic\": 3");
            Edit(lists, "BasicList.txt", "\"minimumResistance\": 15", "\"minimumResistance\": 16");
        });
        GameRun.ForgetEarlierGames();
        GameManager game = GameHost.Boot(GameRun.NewDataDir());
        int told = 0;
        Assert.True(GameHost.Run(120f, () => game.GetEventManager() != null));
        game.GetEventManager().AddListsLoadedListener(() => told++);
        Assert.True(GameHost.Run(120f, () => GameRun.OnMainScreen(game)));
        Assert.True(GameHost.Run(5f, () => BasicParams.m_GameConstants.MinimumResistance == 16), "the newer list was not applied");
        GameHost.Run(2f);
        Assert.Equal(1, told);
    }

    // The settings' language window: choosing a language closes it and reloads the localisation,
    // which the settings show; then back to English.
    [Fact]
    public void LanguageWindowChangesTheLanguageAndReloadsTheLocalisation()
    {
        StartServer(lists =>
        {
            Edit(lists, "VersionsList.txt", "\"EN\": 3", "\"EN\": 3, \"RU\": 1");
            File.WriteAllText(Path.Combine(lists, "Localization_RU.txt"), File.ReadAllText(Path.Combine(lists, "Localization_EN.txt")).Replace("\"Language\": \"Language\"", "\"Language\": \"Язык\""));
        });
        GUIMan gui = StartOnLine().GetGUIMan();
        DismissStory(gui);
        Click(gui.m_WinMain.m_PageMain.m_BtnSettings);
        foreach (var (language, text) in new[] { (SystemLanguage.Russian, "Язык"), (SystemLanguage.English, "Language") })
        {
            Click(gui.m_WinSettings.m_LanguageBtn);
            TextButton[] buttons = gui.m_WinLanguage.GetComponentsInChildren<TextButton>(false);
            Assert.Equal(new[] { "English", "Russian", "Portuguese", "Spanish" }, buttons.Select(button => button.m_Header.text));
            Click(buttons.Single(button => button.m_Header.text == LocalizeHelper.GetLanguageName(language)));
            Assert.False(gui.m_WinLanguage.IsShown());
            Assert.True(GameHost.Run(5f, () => gui.m_WinSettings.m_LanguageBtn.m_Header.text == text), "the localisation was not reloaded");
            Assert.Equal(language, Game.Utils.PlayerPrefsHelper.GetLanguage());
        }
    }

    #endregion

    #region Account on the game server

    // Boots on-line and waits for the version check that puts the services on-line.
    private static GameManager StartOnLine(string dir = null)
    {
        GameManager game = GameRun.StartToMainScreen(dir);
        Assert.True(GameHost.Run(5f, () => ServicesManager.IsOnLine()), "services stayed off-line");
        return game;
    }

    // Ends the tutorial and waits until the account is registered and its profile kept on the server.
    private AccountService.Account Register(GameManager game)
    {
        game.GetPlayerInfo().CompleteTutorial();
        AccountService.Account account = null;
        Assert.True(GameHost.Run(5f, () => (account = m_Server.Accounts.Find(Game.Utils.PlayerPrefsHelper.GetLogin())) != null && account.Profile != null), "no account synced");
        return account;
    }

    [Fact]
    public void AccountIsRegisteredSyncedAndRedeemsACode()
    {
        StartServer();
        GameManager game = StartOnLine();
        AccountService.Account account = Register(game);
        Assert.Equal(account.Id, game.GetPlayerInfo().GetLogin());

        m_Server.Accounts.AddCode("GIFT", new System.Text.Json.Nodes.JsonArray(new System.Text.Json.Nodes.JsonObject { ["resourceType"] = "Gems", ["resourceAmount"] = 50 }));
        PlayerInfo player = game.GetPlayerInfo();
        int gems = player.GetResources(PlayerInfo.ResourceType.Gems);
        game.GetServicesManager().GetHM().RedeemCode("GIFT");
        Assert.True(GameHost.Run(5f, () => player.GetResources(PlayerInfo.ResourceType.Gems) == gems + 50), "code gave nothing");

        game.GetServicesManager().GetHM().SyncAccDelta(player.GetLogin(), game.GetDeltaSaver().GetDelta(), false);
        Assert.True(GameHost.Run(5f, () => (int)account.Profile["playerInfoData"]["general"]["resourcesCount"][(int)PlayerInfo.ResourceType.Gems] == gems + 50), "delta not applied");
    }

    // A change of the resource drop chances is synced under its own key, not over the summon chances.
    [Fact]
    public void ResourceChancesSyncUnderTheirOwnKey()
    {
        GameManager game = GameRun.StartToMainScreen();
        game.GetDeltaSaver().GetDelta();
        game.GetPlayerInfo().m_SavedDropChances.AddResourcesChance(PlayerInfo.ResourceType.Magic, 1);
        Newtonsoft.Json.Linq.JToken chances = game.GetDeltaSaver().GetDelta()["data"]["playerInfoGeneral"]["data"]["upsert"]["savedDropChances"];
        Assert.NotNull(chances["ResourcesChances"]);
        Assert.Null(chances["summonChances"]);

        // the rune grade chances are an array of numbers, as the saved chances read them
        game.GetEventManager().RuneGradeChancesChanged(new float[6]);
        Assert.Equal(Newtonsoft.Json.Linq.JTokenType.Array, game.GetDeltaSaver().GetDelta()["data"]["playerInfoGeneral"]["data"]["upsert"]["savedDropChances"]["RunesGChances"].Type);
    }

    [Fact]
    public void OffLineAccountCallsAnswerConnectionError()
    {
        GameManager game = GameRun.StartToMainScreen();
        game.GetPlayerInfo().CompleteTutorial();
        Game.Network.ServiceResponse answer = null;
        game.GetServicesManager().GetHM().RedeemCode("GIFT", response => answer = response);
        GameHost.Run(2f, () => answer != null);
        Assert.Equal(IxvotraErrors.ConnectionError, answer.Error);
        Assert.False(Game.Utils.PlayerPrefsHelper.HasLogin());
    }

    #endregion

    #region Shop

    private static ShopParameters.Bundle Bundle(string id)
    {
        return ShopParameters.m_Purchases.SelectMany(list => list).First(bundle => bundle.m_ProductBundleId == id);
    }

    [Fact]
    public void ShopSellsBundlesAndValidatesPaidInApps()
    {
        StartServer();
        GameManager game = StartOnLine();
        PlayerInfo player = game.GetPlayerInfo();
        int gems = player.GetResources(PlayerInfo.ResourceType.Gems);
        int magic = player.GetResources(PlayerInfo.ResourceType.Magic);
        Assert.Equal(IxvotraErrors.NoError, Bundle("magic_pack").TryToBuy(player));
        Assert.Equal(gems - 10, player.GetResources(PlayerInfo.ResourceType.Gems));
        Assert.Equal(magic + 1000, player.GetResources(PlayerInfo.ResourceType.Magic));
        Assert.Equal("$0.01", Bundle("gems_small").GetPriceString());

        gems = player.GetResources(PlayerInfo.ResourceType.Gems);
        Bundle("gems_small").TryToBuy(player);
        GameHost.Run(1f);
        Assert.Equal(gems, player.GetResources(PlayerInfo.ResourceType.Gems));

        UnityEngine.Purchasing.FakeStore.PaidForTests = true;
        try
        {
            Bundle("gems_small").TryToBuy(player);
            Assert.True(GameHost.Run(5f, () => m_Server.Validation.Validated.Count == 1 && PlayerPrefs.GetInt("all_inapps", 0) == 0), "the purchase was not validated");
            Assert.Equal(gems + 100, player.GetResources(PlayerInfo.ResourceType.Gems));
        }
        finally
        {
            UnityEngine.Purchasing.FakeStore.PaidForTests = false;
        }
    }

    #endregion

    #region E-mail account

    [Fact]
    public void EmailAccountRegistersLogsInAndGetsTheChatPassword()
    {
        StartServer();
        GameManager game = StartOnLine();
        AccountService.Account account = Register(game);
        game.GetPlayerInfo().ConnectEmail("Player@Mail.example");
        Assert.True(GameHost.Run(5f, () => account.Networks.ContainsKey("email")), "the e-mail account was not bound");
        TeldetorService.EmailAccount email = m_Server.Teldetor.Find("player@mail.example");
        Assert.Equal(email.Id, Game.Utils.PlayerPrefsHelper.GetTeldetorLogin());
        Assert.Equal(email.ChatPassword, Game.Utils.PlayerPrefsHelper.GetChatPassword());

        Game.Utils.PlayerPrefsHelper.SetChatPassword("");
        game.GetServicesManager().GetTeldetor().Auth("player@mail.example", email.Password);
        Assert.True(GameHost.Run(5f, () => Game.Utils.PlayerPrefsHelper.GetChatPassword() == email.ChatPassword), "log-in gave no chat password");

        Game.Utils.PlayerPrefsHelper.SetChatPassword("");
        game.GetServicesManager().GetTeldetor().GetChatPassword(email.Id, email.Token);
        Assert.True(GameHost.Run(5f, () => Game.Utils.PlayerPrefsHelper.GetChatPassword() == email.ChatPassword), "no chat password");
    }

    #endregion

    #region Invitation and referral links

    [Fact]
    public void InvitationLinkMakesTheInviterOfTheNewAccount()
    {
        StartServer();
        string inviter = (string)m_Server.Accounts.Handle(new CommandRequest("{\"command\":\"registration\",\"data\":{}}", null)).Value["id"];
        GameManager game = StartOnLine();
        game.GetEventManager().OnDynamicLinkReceived("https://invite.example/test?dlinktype=invitation&sender=" + inviter);
        AccountService.Account account = Register(game);
        Assert.Equal(inviter, account.Inviter);

        game.GetSocialManager().ShareReferralLink();
        Assert.True(GameHost.Run(2f, () => Engine.Log.Any(line => line.Contains("ShareReferralLink: http"))), "no referral link");
    }

    // The main page's friends button: the player shares the link and, once an invited friend has
    // reached step 1's level, redeems it; its reward comes once and a second redeem is refused.
    [Fact]
    public void FriendsWindowSharesTheLinkAndRedeemsAReferralStepOnce()
    {
        StartServer();
        GameManager game = StartOnLine();
        AccountService.Account account = Register(game);
        string friendId = (string)m_Server.Accounts.Handle(new CommandRequest("{\"command\":\"registration\",\"data\":{}}", null)).Value["id"];
        AccountService.Account friend = m_Server.Accounts.Find(friendId);
        friend.Inviter = account.Id;
        friend.Profile = (System.Text.Json.Nodes.JsonObject)System.Text.Json.Nodes.JsonNode.Parse("{\"playerInfoData\":{\"general\":{\"level\":2}}}");
        PlayerInfo player = game.GetPlayerInfo();
        int gems = player.GetResources(PlayerInfo.ResourceType.Gems);

        GUIMan gui = game.GetGUIMan();
        DismissStory(gui);
        Click(gui.m_WinMain.m_PageMain.m_BtnFriends);
        WinFriends friends = gui.m_WinFriends;
        Assert.True(friends.IsShown());
        Click(friends.m_BtnShare);
        Assert.True(GameHost.Run(2f, () => Engine.Log.Any(line => line.Contains("ShareReferralLink: http"))), "no referral link");

        TextButton[] steps = null;
        Assert.True(GameHost.Run(5f, () => (steps = friends.GetComponentsInChildren<TextButton>(false).Where(button => button != friends.m_BtnShare).ToArray()).Length == 3), "no referral steps");
        string step1 = LocalizeHelper.LocalizeString("ReferralStep");
        string reward = " 50 " + LocalizeHelper.LocalizeResources(PlayerInfo.ResourceType.Gems);
        Assert.Equal(string.Format(step1, 1, 2, reward, 1), steps[0].m_Header.text);
        Click(steps[0]);
        Assert.True(GameHost.Run(5f, () => steps[0].m_Header.text == string.Format(step1, 1, 2, reward, 0)), "step 1 not redeemed");
        Assert.Equal(gems + 50, player.GetResources(PlayerInfo.ResourceType.Gems));

        Click(steps[0]);
        Assert.True(GameHost.Run(5f, () => gui.m_WinQuestion.IsShown()), "no refusal");
        Assert.Equal(LocalizeHelper.LocalizeError(IxvotraErrors.AlreadyRedeemed), gui.m_WinQuestion.m_Text.text);
        Assert.Equal(gems + 50, player.GetResources(PlayerInfo.ResourceType.Gems));
        Click(gui.m_WinQuestion.m_BtnYes);
        GameRun.Close(friends);
        Assert.False(friends.IsShown());
    }

    #endregion

    private static void Click(GUIButtonBase button)
    {
        button.m_Button.onClick.Invoke();
    }

    // The tutorial's story messages keep other windows from opening; the player reads them through.
    private static void DismissStory(GUIMan gui)
    {
        for (int i = 0; i < 20 && gui.m_WinStoryMessage.IsBusy(); i++)
        {
            Click(gui.m_WinStoryMessage.m_BtnNext);
        }
    }
}
