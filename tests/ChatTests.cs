using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using FENNOVO;
using Game.Network.Chat;
using Game.Utils;
using Matrix.Xmpp;
using Matrix.Xmpp.Client;
using Matrix.Xmpp.Muc;
using Matrix.Xmpp.Muc.User;
using TeldeTor;
using UnityEngine;
using Xunit;

public class ChatTests
{
    private const string Room = "gl_1@conference.chat.example";

    #region Chat

    // The client's licence check refuses the login: the refusal closes the client, the chat schedules a
    // reconnect that opens the client again, and pausing the game closes the chat for good.
    [Fact]
    public void ChatLoginRefusedByTheLicenceReconnectsAndClosesOnPause()
    {
        OpenSocialPage(GameRun.StartToMainScreen());
        PlayerPrefsHelper.SetTeldetorLogin("tester");
        PlayerPrefsHelper.SetChatPassword("secret");
        Chat chat = (Chat)Chat.GetInstance();

        // Resuming the game runs InitChat: configure and connect.
        Engine.Pause(true);
        Engine.Pause(false);
        Assert.True(WaitReal(() => Count("m_XmppClient_OnClose") == 1 && chat.GetState() == Chat.State.Closed));
        Assert.True(Count("licence key refused") > 0);

        Assert.True(GameHost.Run(1f, () => Count("Chat Reconnect: Closed") == 1));
        Assert.True(WaitReal(() => Count("m_XmppClient_OnClose") == 2));
        Assert.Equal(2, Count("XmppClient.Open"));
        Assert.False(chat.IsLogined());
        Assert.True(WindowsManager.GetManager().m_AllWindows[(int)WinBase.WinType.Welcome].IsVisible());

        Engine.Pause(true);
        Assert.Equal(Chat.State.ForceClosed, chat.GetState());
        GameHost.Run(1f);
        Assert.Equal(1, Count("Chat Reconnect: Closed"));
    }

    // Behind the licence: the client's events, given the server's data, log the chat in, join the global
    // room, show its messages in the chat window and send what the player types; a message from a room
    // the player is not in is dropped.
    [Fact]
    public void GlobalRoomJoinedReceivesAndSendsBehindTheLicence()
    {
        GameManager game = GameRun.StartToMainScreen();
        OpenSocialPage(game);
        PlayerPrefsHelper.SetTeldetorLogin("tester");
        Chat chat = (Chat)Chat.GetInstance();
        chat.SetEventManager(game.GetEventManager());
        chat.Configure("tester", "secret");
        XmppClient client = (XmppClient)typeof(Chat).GetField("_xmppClient", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(chat);

        Raise(client, "OnPresence", new PresenceEventArgs(new Presence { From = "tester@chat.example/game" }));
        Raise(client, "OnPresence", new PresenceEventArgs(new Presence { From = Room + "/tester" }));
        Raise(client, "OnMessage", new MessageEventArgs(GroupChat(Room + "/other", "hello all")));
        Raise(client, "OnMessage", new MessageEventArgs(GroupChat("guild_7@conference.chat.example/other", "not for you")));
        GameHost.Run(1f);

        Assert.True(chat.IsLogined());
        MainWindow main = (MainWindow)WindowsManager.GetManager().m_AllWindows[(int)WinBase.WinType.Main];
        Assert.True(main.IsVisible());
        Assert.Equal(Room, main.m_GlobalChat.m_Room.GetName());
        Assert.Equal(new[] { "Other: hello all" }, Lines(main.m_GlobalChat));
        Assert.DoesNotContain(Engine.Log.ToArray(), line => line.StartsWith("[Exception]"));

        main.m_GlobalChat.m_Input.text = "hi";
        main.m_GlobalChat.m_SendBtn.onClick.Invoke();
        Assert.Contains(Engine.Log.ToArray(), line => line.StartsWith("[Log] XmppClient.Send") && line.Contains("to=\"" + Room + "\"") && line.Contains("\"t\": \"hi\""));

        // Sent out of the room, the chat screens go back to the welcome screen; an invitation joins it again.
        Raise(client, "OnPresence", new PresenceEventArgs(new Presence { From = Room + "/tester", Type = PresenceType.Unavailable, MucUser = new X { Item = new Item(Affiliation.Member) } }));
        GameHost.Run(0.5f);
        Assert.Null(main.m_GlobalChat.m_Room);
        Assert.True(WindowsManager.GetManager().m_AllWindows[(int)WinBase.WinType.Welcome].IsVisible());
        X invitation = new X();
        invitation.Add(new Invite { From = "other@chat.example" });
        Raise(client, "OnMessage", new MessageEventArgs(new Message { From = Room, XMucUser = invitation }));
        GameHost.Run(0.5f);
        Raise(client, "OnPresence", new PresenceEventArgs(new Presence { From = Room + "/tester" }));
        GameHost.Run(0.5f);
        Assert.True(main.IsVisible());
        Assert.Equal(Room, main.m_GlobalChat.m_Room.GetName());

        Engine.Pause(true);
        Assert.Equal(Chat.State.ForceClosed, chat.GetState());
    }

    #endregion

    #region Chat screens

    // The chat screens show only while the bottom bar's Social page is shown.
    [Fact]
    public void ChatScreensShowOnlyOnTheSocialPage()
    {
        GameManager game = GameRun.StartToMainScreen();
        WindowsManager manager = WindowsManager.GetManager();
        WinBase welcome = manager.m_AllWindows[(int)WinBase.WinType.Welcome];
        Assert.False(welcome.IsVisible());
        Assert.False(manager.GetComponent<UnityEngine.Canvas>().enabled);

        OpenSocialPage(game);
        Assert.True(welcome.IsVisible());
        Assert.True(manager.GetComponent<UnityEngine.Canvas>().enabled);

        game.GetGUIMan().m_WinMain.m_VertContainers[0].m_Switcher.m_ToggleSwitcher.m_Toggles[(int)WinMain.PageType.Game].isOn = true;
        Assert.False(welcome.IsVisible());
        Assert.False(manager.GetComponent<UnityEngine.Canvas>().enabled);
    }

    // The player walks the chat screens: welcome, menu, profile with its icon, icon selection (two
    // choices) and back, the global chat window; the invite button opens the game's friends window.
    [Fact]
    public void ChatScreensMenuProfileIconAndGlobalWindow()
    {
        GameManager game = GameRun.StartToMainScreen();
        OpenSocialPage(game);
        WindowsManager manager = WindowsManager.GetManager();
        WinBase welcome = manager.m_AllWindows[(int)WinBase.WinType.Welcome];
        MainMenu menu = (MainMenu)manager.m_AllWindows[(int)WinBase.WinType.MainMenu];
        ProfileWindow profile = (ProfileWindow)manager.m_AllWindows[(int)WinBase.WinType.Profile];
        Assert.True(welcome.IsVisible());

        welcome.m_MenuBtn.onClick.Invoke();
        Assert.True(menu.IsVisible());
        Assert.Same(PrefabsBuffer.GetIconById(0), menu.m_Buttons[0].m_Image.sprite);

        menu.m_Buttons[0].m_Button.onClick.Invoke();
        Assert.True(profile.IsVisible());
        Assert.Equal(game.GetPlayerInfo().PlayerName, profile.m_PlayerName.text);
        WinBase icons = manager.m_AllWindows[(int)WinBase.WinType.IconSelection];
        foreach (int icon in new[] { 2, 1 })
        {
            profile.m_PictureBtn.m_Button.onClick.Invoke();
            Assert.True(icons.IsVisible());
            ButtonIcon[] buttons = icons.GetComponentsInChildren<ButtonIcon>(false);
            Assert.Equal(4, buttons.Length);
            Assert.Same(PrefabsBuffer.GetIconById(icon), buttons[icon].m_Image.sprite);
            buttons[icon].m_Button.onClick.Invoke();
            Assert.True(profile.IsVisible());
            Assert.Same(PrefabsBuffer.GetIconById(icon), profile.m_PictureBtn.m_Image.sprite);
            Assert.Equal(icon, PlayerPrefs.GetInt("UN_Icon", 0));
        }

        profile.m_MenuBtn.onClick.Invoke();
        Assert.Same(PrefabsBuffer.GetIconById(1), menu.m_Buttons[0].m_Image.sprite);
        menu.m_Buttons[1].m_Button.onClick.Invoke();
        Assert.True(manager.m_AllWindows[(int)WinBase.WinType.Main].IsVisible());

        // The player reads the tutorial's story messages before the invite window can open.
        GUIMan gui = game.GetGUIMan();
        for (int i = 0; i < 20 && gui.m_WinStoryMessage.IsBusy(); i++)
        {
            gui.m_WinStoryMessage.m_BtnNext.m_Button.onClick.Invoke();
        }
        manager.m_InviteBtn.m_Button.onClick.Invoke();
        Assert.True(gui.m_WinFriends.IsShown());
    }

    // Sign-in with a malformed e-mail: Next shows the error and the welcome screen stays on the e-mail step.
    [Fact]
    public void WelcomeNextWithAnInvalidEmailShowsTheError()
    {
        GameManager game = GameRun.StartToMainScreen();
        OpenSocialPage(game);
        WelcomeWindow welcome = (WelcomeWindow)WindowsManager.GetManager().m_AllWindows[(int)WinBase.WinType.Welcome];

        welcome.m_LoginInput.text = "not-an-email";
        welcome.m_LoginNextButton.onClick.Invoke();

        Assert.True(game.GetGUIMan().m_WinQuestion.IsShown());
        Assert.True(welcome.m_LoginInput.gameObject.activeSelf);
        Assert.False(welcome.m_PasswordInput.gameObject.activeSelf);
    }

    #endregion

    // The bottom bar's Social page, which shows the chat screens.
    private static void OpenSocialPage(GameManager game)
    {
        game.GetGUIMan().m_WinMain.m_VertContainers[0].m_Switcher.m_ToggleSwitcher.m_Toggles[(int)WinMain.PageType.Social].isOn = true;
    }

    private static Message GroupChat(string from, string text)
    {
        string body = "{\"mt\":1,\"d\":{\"mi\":\"AAAA\",\"pi\":\"other\",\"pn\":\"Other\",\"e\":\"\",\"pl\":\"android\",\"ii\":1,\"sd\":{\"t\":\"" + text + "\"}}}";
        return new Message { Type = MessageType.GroupChat, From = from, Body = body };
    }

    private static string[] Lines(ChatWindow window)
    {
        return window.m_Content.GetComponentsInChildren<UnityEngine.UI.Text>(false).Select(text => text.text).ToArray();
    }

    // Raises an event of the chat client as the connected client would.
    private static void Raise(XmppClient client, string name, object args)
    {
        Delegate handler = (Delegate)typeof(XmppClient).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(client);
        handler.DynamicInvoke(client, args);
    }

    private static int Count(string text)
    {
        // The client's thread may be adding a line while the log is copied.
        return Engine.Log.ToArray().Count(line => line != null && line.Contains(text));
    }

    // Waits in real time, running no frames, for the client's events raised off the main thread.
    private static bool WaitReal(Func<bool> until)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!until())
        {
            if (watch.ElapsedMilliseconds > 5000)
            {
                return false;
            }
            Thread.Sleep(5);
        }
        return true;
    }
}
