// The host: plays Unity's part for the game in src/. It sets the application paths, builds the objects
// of the first scene, registers the builder of the "GUI" scene and runs the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using FENNOVO;
using TeldeTor;
using UnityEngine;
using UnityEngine.UI;

public static class GameHost
{
    public const float FrameTime = 1f / 30f;

    // Builds the first scene (the game starts from GameManager.Awake/Start on the next frames).
    public static GameManager Boot(string persistentDataPath = null)
    {
        return Boot<GameManager>(persistentDataPath);
    }

    // The same scene with another game manager, as the test battle scene has (GameManagerForTests).
    public static T Boot<T>(string persistentDataPath) where T : GameManager
    {
        Engine.Reset();
        string dataPath = FindDataPath();
        Engine.SetPaths(dataPath, persistentDataPath ?? Path.Combine(Path.GetTempPath(), "game-persistent-data"));
        Engine.RegisterScene("GUI", BuildGuiScene);

        GameObject prefabs = NewObject("PrefabManagerUI");
        prefabs.AddComponent<PrefabManagerUI>();
        Activate(prefabs);

        GameObject animations = NewObject("AnimationsManager");
        animations.AddComponent<AnimationsManager>();
        Activate(animations);

        GameObject input = NewObject("InputController");
        input.AddComponent<InputController>();
        Activate(input);

        GameObject camera = NewObject("CameraTracker");
        camera.AddComponent<Camera>();
        camera.AddComponent<Animator>();
        camera.AddComponent<CameraTracker>();
        Activate(camera);

        GameObject root = NewObject("GameManager");
        T manager = root.AddComponent<T>();
        manager.m_Cameras = new Transform[12];
        for (int i = 0; i < manager.m_Cameras.Length; i++)
        {
            manager.m_Cameras[i] = NewChild(root, "Camera" + i).transform;
            manager.m_Cameras[i].localPosition = new Vector3(0f, 5f + i, -20f);
        }
        manager.m_PlanetLocation = new GameObject("PlanetLocation").transform;
        manager.m_MyTeamRespawns = new[] { NewRespawn(root, "MyTeam", -6f) };
        manager.m_EnemyTeamRespawns = new[] { NewRespawn(root, "EnemyTeam", 6f) };
        Activate(root);
        return manager;
    }

    // The test battle scene: the first scene with GameManagerForTests, on its flat ground of hexes.
    public static GameManagerForTests BootTestBattle(string persistentDataPath)
    {
        GameManagerForTests manager = Boot<GameManagerForTests>(persistentDataPath);
        GameObject ground = NewObject("HexGridFlat");
        ground.AddComponent<MeshFilter>();
        ground.AddComponent<MeshRenderer>();
        ground.AddComponent<HexGridFlat>();
        ground.transform.localScale = Vector3.one * 10f;
        Activate(ground);
        return manager;
    }

    // Runs frames until the game quits, the condition holds or the time has passed.
    public static bool Run(float seconds, Func<bool> until = null)
    {
        return Engine.RunUntil(() => Engine.QuitRequested || (until != null && until()), seconds, FrameTime);
    }

    // [game | test-battle | analyser] [SECONDS]
    public static int Main(string[] args)
    {
        int next = args.Length > 0 && !char.IsDigit(args[0][0]) ? 1 : 0;
        string scene = next == 1 ? args[0] : "game";
        float seconds = args.Length > next ? float.Parse(args[next], System.Globalization.CultureInfo.InvariantCulture) : 60f;
        Engine.RealTime = Environment.GetEnvironmentVariable("GAME_SERVER_URL") != null;
        switch (scene)
        {
            case "game": Boot(); break;
            case "test-battle": BootTestBattle(null); break;
            case "analyser": Boot<GameManagerAnalyser>(null); break;
            default: Console.Error.WriteLine("usage: host [game | test-battle | analyser] [SECONDS]"); return 1;
        }
        Run(seconds);
        Engine.Pause(true);
        Application.Quit();
        return 0;
    }

    private static void BuildGuiScene()
    {
        GameObject root = NewObject("GUI");
        root.AddComponent<RectTransform>();
        root.AddComponent<Canvas>();
        GUIMan gui = root.AddComponent<GUIMan>();
        CameraTrackerUI cameraUI = root.AddComponent<CameraTrackerUI>();
        FillAll(root);

        cameraUI.m_PageCameras = new Camera[6];
        for (int i = 0; i < cameraUI.m_PageCameras.Length; i++)
        {
            cameraUI.m_PageCameras[i] = NewChild(root, "PageCamera" + i).AddComponent<Camera>();
        }
        cameraUI.m_ActiveMonster.gameObject.AddComponent<Animator>();

        // The few values of the scene that the code depends on.
        GUIPageMonsters monsters = gui.m_WinMain.m_PageMonsters;
        monsters.m_ToggleSwitcher.m_Toggles = NewToggles(monsters.m_ToggleSwitcher.gameObject, 3);
        monsters.m_Scroll.content = NewChild(monsters.m_Scroll.gameObject, "Content").AddComponent<RectTransform>();
        ((RectTransform)monsters.m_Scroll.transform).sizeDelta = new Vector2(1100f, 300f);
        GUIHeroBar heroBar = monsters.m_HeroBar;
        heroBar.m_ToggleSwitcher.m_Toggles = NewToggles(heroBar.m_ToggleSwitcher.gameObject, 4);
        foreach (Component part in new Component[] { heroBar.m_Stats, heroBar.m_ExperienceProgress, heroBar.m_BtnActivate })
        {
            part.transform.SetParent(heroBar.m_GeneralTab.transform, false);
        }
        foreach (Component part in new Component[] { heroBar.m_RevealDesc, heroBar.m_AwakePrice, heroBar.m_BtnAwake })
        {
            part.transform.SetParent(heroBar.m_RevealTab.transform, false);
        }
        heroBar.m_RTrsRuneSlots = NewChild(heroBar.m_RunesTab, "RuneSlots").AddComponent<RectTransform>();
        heroBar.m_RTrsStoredRunes = NewChild(heroBar.m_RunesTab, "StoredRunes").AddComponent<RectTransform>();
        GUIOneHeroWindow oneHero = gui.m_WinOneHero;
        foreach (GUIAbilitiesView abilities in new[] { heroBar.m_Abilities, oneHero.m_AbilitiesView })
        {
            abilities.m_AbilityNames = NewTexts(abilities.gameObject, "Name", 4);
            abilities.m_AbilityDescriptions = NewTexts(abilities.gameObject, "Description", 4);
        }
        oneHero.m_PowerUpNumbers.m_Labels = NewTexts(oneHero.m_PowerUpNumbers.gameObject, "Label", (int)MonstersManager.Characteristic.Count);
        oneHero.m_PowerUpNumbers.m_InitialNumbers = NewTexts(oneHero.m_PowerUpNumbers.gameObject, "Number", (int)MonstersManager.Characteristic.Count);
        GUIPageMain main = gui.m_WinMain.m_PageMain;
        foreach (Component button in new Component[] { main.m_BtnFriends, main.m_BtnLeaders, main.m_BtnDungeon, main.m_BtnArena })
        {
            button.transform.SetParent(main.m_TopTrm, false);
        }
        PagedSwitcher switcher = NewFilled<PagedSwitcher>(gui.m_WinMain.gameObject, "BottomBar");
        switcher.m_ToggleSwitcher.m_Toggles = NewToggles(switcher.m_ToggleSwitcher.gameObject, 5);
        gui.m_WinMain.m_VertContainers = new[] { new WinMain.VertContainer { m_Container = NewChild(gui.m_WinMain.gameObject, "Container").AddComponent<RectTransform>(), m_Switcher = switcher } };
        foreach (EvolutionPage page in root.GetComponentsInChildren<EvolutionPage>(true))
        {
            page.gameObject.AddComponent<Canvas>();
            page.m_RTrsEvolveGroup = NewChild(page.gameObject, "EvolveGroup").AddComponent<RectTransform>();
        }
        foreach (GUIMonsterStats stats in root.GetComponentsInChildren<GUIMonsterStats>(true))
        {
            stats.gameObject.AddComponent<Canvas>();
        }
        gui.m_StageName.gameObject.AddComponent<Animator>();
        gui.m_WinRuneUpgrade.m_SuccessAnim.AddComponent<Animator>();
        gui.m_WinRunes.m_RuneInfo = new[] { NewFilled<GUIRuneInfo>(gui.m_WinRunes.gameObject, "RuneInfo"), null };
        gui.m_WinSettings.m_SocialBtns = new[] { NewFilled<TextButton>(gui.m_WinSettings.gameObject, "Forum"), NewFilled<TextButton>(gui.m_WinSettings.gameObject, "GooglePlay"), NewFilled<TextButton>(gui.m_WinSettings.gameObject, "GooglePlayLeaders") };
        // Each window a player opens without a close of its own has the close button that Unity's
        // scene wires to GUIWindow.CloseWindow.
        foreach (GUIWindow window in new GUIWindow[] { gui.m_WinSettings, gui.m_WinRuneUpgrade, gui.m_WinFAQ, gui.m_WinElements, gui.m_WinLanguage, gui.m_WinPreArena, gui.m_WinAllHeroes, gui.m_WinOneHero, gui.m_WinFriends })
        {
            NewFilled<Button>(window.gameObject, "BtnClose").onClick.AddListener(window.CloseWindow);
        }
        BuildChatScreens(root);
        Activate(root);
    }

    // The chat screens (src/TeldeTor) of the GUI scene: TeldeTorMain reads the game's event manager in
    // Start, so it lives in a scene loaded after the lists. Its window manager holds one window per
    // WinBase.WinType in that order and starts hidden (the Social page shows it); the icon buffer
    // holds the profile icons, which the icon selection offers.
    private static void BuildChatScreens(GameObject parent)
    {
        GameObject chat = NewChild(parent, "TeldeTor");
        chat.AddComponent<RectTransform>();
        TeldeTorMain main = chat.AddComponent<TeldeTorMain>();
        main.m_PrefabBuffer = NewChild(chat, "PrefabsBuffer").AddComponent<RectTransform>();
        PrefabsBuffer buffer = main.m_PrefabBuffer.gameObject.AddComponent<PrefabsBuffer>();
        buffer.m_Icons = main.m_PrefabBuffer.gameObject.AddComponent<IconsList>();
        buffer.m_Icons.m_AllIcons = new List<Sprite>();
        for (int i = 0; i < 4; i++)
        {
            buffer.m_Icons.m_AllIcons.Add(new Sprite { name = "Icon" + i });
        }
        main.m_WinManager = NewWindow<WindowsManager>(chat, "WindowsManager");
        main.m_WinManager.m_VisibleAtStart = false;
        GameObject windows = main.m_WinManager.gameObject;
        MainMenu menu = NewWindow<MainMenu>(windows, "MainMenu");
        menu.m_Buttons = new[] { NewFilled<ButtonTextIcon>(menu.gameObject, "Profile"), NewFilled<ButtonTextIcon>(menu.gameObject, "Global") };
        IconSelectionWindow icons = NewWindow<IconSelectionWindow>(windows, "IconSelection");
        icons.m_Icons = buffer.m_Icons;
        main.m_WinManager.m_AllWindows = new[]
        {
            NewWindow<WelcomeWindow>(windows, "Welcome"), NewWindow<MainWindow>(windows, "Main"), NewWindow<WinBase>(windows, "Loader"),
            NewWindow<ProfileWindow>(windows, "Profile"), menu, icons
        };
        FillAll(chat);
    }

    private static T NewWindow<T>(GameObject parent, string name) where T : WinBase
    {
        GameObject obj = NewChild(parent, name);
        obj.AddComponent<RectTransform>();
        obj.AddComponent<Canvas>();
        obj.AddComponent<GraphicRaycaster>();
        return obj.AddComponent<T>();
    }

    private static Text[] NewTexts(GameObject parent, string name, int count)
    {
        Text[] texts = new Text[count];
        for (int i = 0; i < count; i++)
        {
            texts[i] = NewFilled<Text>(parent, name + i);
        }
        return texts;
    }

    private static ComplexToggle_New[] NewToggles(GameObject parent, int count)
    {
        ComplexToggle_New[] toggles = new ComplexToggle_New[count];
        for (int i = 0; i < count; i++)
        {
            toggles[i] = NewFilled<ComplexToggle_New>(parent, "Toggle" + i);
            toggles[i].m_PrefabUIObject = NewFilled<TextToggle>(toggles[i].gameObject, "Label");
            toggles[i].Index = i;
        }
        return toggles;
    }

    private static T NewFilled<T>(GameObject parent, string name) where T : Component
    {
        GameObject obj = NewChild(parent, name);
        obj.AddComponent<RectTransform>();
        T component = obj.AddComponent<T>();
        FillAll(obj);
        return component;
    }

    // Gives every script in the tree the values Unity would deserialize, until nothing new is made.
    private static void FillAll(GameObject root)
    {
        for (int pass = 0; pass < 8; pass++)
        {
            int before = root.GetComponentsInChildren<Component>(true).Length;
            foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                SerializedFields.Fill(script);
            }
            if (root.GetComponentsInChildren<Component>(true).Length == before)
            {
                return;
            }
        }
    }

    private static TeamRespawnLocation NewRespawn(GameObject parent, string name, float z)
    {
        GameObject obj = NewChild(parent, name);
        obj.transform.localPosition = new Vector3(0f, 0f, z);
        TeamRespawnLocation respawn = obj.AddComponent<TeamRespawnLocation>();
        respawn.m_MobsRespawn = new Transform[5];
        for (int i = 0; i < respawn.m_MobsRespawn.Length; i++)
        {
            respawn.m_MobsRespawn[i] = NewChild(obj, "Slot" + i).transform;
            respawn.m_MobsRespawn[i].localPosition = new Vector3((i - 2) * 1.5f, 0f, i < 3 ? 0f : Math.Sign(z) * 1.5f);
        }
        respawn.m_HeroesInLine = new[] { 3, 2 };
        return respawn;
    }

    private static GameObject NewObject(string name)
    {
        GameObject obj = new GameObject(name);
        obj.SetActive(false);
        return obj;
    }

    private static GameObject NewChild(GameObject parent, string name)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent.transform, false);
        return obj;
    }

    private static void Activate(GameObject obj)
    {
        FillAll(obj);
        obj.SetActive(true);
    }

    // The checkout's src/ above the program, else above this source file (a build output kept elsewhere).
    private static string FindDataPath([CallerFilePath] string sourceFile = "")
    {
        foreach (string start in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(sourceFile) })
        {
            for (string dir = start; !string.IsNullOrEmpty(dir); dir = Path.GetDirectoryName(dir))
            {
                if (Directory.Exists(Path.Combine(dir, "src", "Resources")))
                {
                    return Path.Combine(dir, "src");
                }
            }
        }
        return Application.dataPath;
    }
}
