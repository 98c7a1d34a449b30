using System;
using System.Linq;
using FENNOVO;
using UnityEngine;
using Xunit;

public class WorldTests
{
    private static HexGridEditable Planet(GameManager game)
    {
        return game.m_PlanetLocation.GetComponentInChildren<HexGridEditable>();
    }

    // The key of the planet's cell under a world position.
    private static int CellUnder(HexGridEditable planet, Vector3 position)
    {
        Vector3 local = planet.transform.InverseTransformPoint(position).normalized;
        return planet.GetSortedKeys().OrderBy(key => (planet.GetHexForKey(key).m_CenterPoint.normalized - local).sqrMagnitude).First();
    }

    // The test battle scene: the host's first scene with GameManagerForTests in place of GameManager.
    // The team walks the planet's roads to the story battle, then travels to the next planet.
    [Fact]
    public void TeamWalksTheRoadsToTheBattleAndTravelsToTheNextPlanet()
    {
        GameManager game = GameRun.StartToMainScreen();
        HexGridEditable planet = Planet(game);
        int start = CellUnder(planet, game.m_Transform.position);
        Assert.True(planet.IsRoad(start));

        Assert.Equal(IxvotraErrors.NoError, game.TryToLaunchStoryBattle());
        int log = Engine.Log.Count;
        Assert.True(GameHost.Run(5f, () => game.IsRunning(GameManager.MyTeamNumber)));
        var cells = new System.Collections.Generic.List<int>();
        Assert.True(GameHost.Run(20f, () =>
        {
            int cell = CellUnder(planet, game.m_Transform.position);
            if (cells.Count == 0 || cells[cells.Count - 1] != cell) cells.Add(cell);
            return !game.IsRunning(GameManager.MyTeamNumber);
        }));
        Assert.All(cells, cell => Assert.True(planet.IsRoad(cell)));
        Assert.NotEqual(start, cells[cells.Count - 1]);
        Assert.True(GameHost.Run(5f, () => game.m_GameMode == GameManager.GameMode.BossFight));

        game.GetPlayerInfo().SetPlayerPlanet(2, 0);
        game.TravelToNewPlanet();
        Assert.True(GameHost.Run(10f, () => !game.m_Splash.gameObject.activeSelf));
        Assert.Contains("PlanetMaterial2", planet.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.True(planet.IsRoad(CellUnder(planet, game.m_Transform.position)));
        LODObject[] trees = planet.GetComponentsInChildren<LODObject>();
        Assert.Equal(planet.m_CellsWithTrees.Count, trees.Length);
        Assert.All(trees, tree => Assert.True(tree.m_HighQuality.activeSelf));
    }

    // A story battle plays the dungeon music, shakes the camera on critical hits (replayed until
    // one falls, at most three battles) and settles it again.
    [Fact]
    public void StoryBattlePlaysDungeonMusicAndShakesTheCamera()
    {
        GameManager game = GameRun.StartPastTutorial();
        AudioSource music = PrefabManager.GetSoundManager().GetComponents<AudioSource>().First(source => source.loop);
        Assert.Equal(IxvotraErrors.NoError, game.TryToLaunchStoryBattle());
        float shake = 0f;
        for (int battle = 0; battle < 3 && shake == 0f; battle++)
        {
            if (battle > 0)
            {
                Assert.True(GameHost.Run(10f, () => game.m_GameMode == GameManager.GameMode.WaitingForActionsFromPlayer));
                game.GetGUIMan().m_WinMatchOver.m_BtnReplay.m_Button.onClick.Invoke();
            }
            Assert.True(GameHost.Run(20f, () => game.m_GameMode == GameManager.GameMode.BossFight));
            Assert.Contains("DungeonMusic", music.clip.name);
            Assert.True(music.isPlaying);
            GameHost.Run(60f, () =>
            {
                shake = Mathf.Max(shake, CameraTracker.m_RealCameraTrm.localPosition.magnitude);
                return game.m_GameMode != GameManager.GameMode.BossFight;
            });
        }
        Assert.True(shake > 0f);
        Assert.False(music.isPlaying);
        GameHost.Run(3f);
        Assert.Equal(Vector3.zero, CameraTracker.m_RealCameraTrm.localPosition);
    }

    // A tap asks for the click, a story or small message for the message sound.
    [Fact]
    public void TapsAndMessagesPlayTheirSounds()
    {
        GameManager game = GameRun.StartToMainScreen(); // the tutorial's greeting is read
        SoundManager sounds = PrefabManager.GetSoundManager();
        AudioSource source = sounds.GetComponents<AudioSource>().First(s => !s.loop);
        GUIPageMain page = game.GetGUIMan().m_WinMain.m_PageMain;
        Assert.NotNull(sounds.m_ButtonClick);
        Assert.Same(sounds.m_ShowMessage, source.lastOneShot);
        page.m_BtnSettings.m_Button.onClick.Invoke();
        Assert.Same(sounds.m_ButtonClick, source.lastOneShot);
        page.m_TglPlay.m_Toggle.isOn = !page.m_TglPlay.m_Toggle.isOn; // "Auto play: On" on the screen
        Assert.Same(sounds.m_ShowMessage, source.lastOneShot);
    }

    // The HP bars over the monsters follow the damage and the battle labels pop up over them.
    [Fact]
    public void StoryBattleShowsHPBarsAndBattleLabels()
    {
        GameManager game = GameRun.StartToMainScreen();
        Assert.Equal(IxvotraErrors.NoError, game.TryToLaunchStoryBattle());
        int log = Engine.Log.Count;
        Assert.True(GameHost.Run(10f, () => game.m_GameMode == GameManager.GameMode.BossFight));

        float lowestHP = 1f;
        int labels = 0;
        GameHost.Run(30f, () =>
        {
            foreach (HPBar bar in UnityEngine.Object.FindObjectsOfType<HPBar>())
            {
                lowestHP = Mathf.Min(lowestHP, bar.m_ImageHP.fillAmount);
                labels = Math.Max(labels, bar.m_LabelsParent.childCount);
            }
            return game.m_GameMode != GameManager.GameMode.BossFight;
        });
        Assert.NotEqual(GameManager.GameMode.BossFight, game.m_GameMode);
        Assert.True(lowestHP < 1f);
        Assert.True(labels > 0);
    }

    // Landscape edits on the running game's planet pay energy, refuse what they can't do, undo and revert.
    [Fact]
    public void PlanetEditsPayEnergyAndUndoAndRevert()
    {
        GameManager game = GameRun.StartToMainScreen();
        HexGridEditable planet = Planet(game);
        var cells = planet.GetSortedKeys().Select(key => planet.GetHexForKey(key) as HexGridSphereWithSkirts.PointInfoSkirt)
            .Where(hex => hex.m_PointsCount == 6 && !planet.IsRoad(hex.m_MyKey) && !planet.m_CellsWithTrees.Contains(hex.m_MyKey) && hex.m_HexHeight == 0).Take(2).ToList();
        Assert.Same(cells[0], planet.GetClosestPoint(cells[0].m_CenterPoint, false));
        planet.SetEnergy(3);

        Assert.Equal(HexGridEditable.Errors.None, planet.Edit_ChangeHeight(cells[0], 1));
        Assert.Equal(1, cells[0].m_HexHeight);
        Assert.Equal(HexGridEditable.Errors.CantAddRoadOnMountain, planet.Edit_ChangeRoad(cells[0]));
        Assert.Equal(HexGridEditable.Errors.None, planet.Edit_ChangeRoad(cells[1]));
        Assert.True(planet.IsRoad(cells[1].m_MyKey));
        Assert.Equal(0, planet.EnergyCount);
        Assert.Equal(HexGridEditable.Errors.NoEnoughEnergy, planet.Edit_ChangeHeight(cells[0], 1));

        planet.UndoOperation();
        Assert.False(planet.IsRoad(cells[1].m_MyKey));
        Assert.Equal(1, planet.EnergyCount);
        planet.RevertEverything();
        GameHost.Run(2f);
        Assert.Equal(0, cells[0].m_HexHeight);
        Assert.False(planet.AreThereAnyChanges());
        Assert.Equal(3, planet.EnergyCount);
    }

    // A tap with the mouse at the centre of an OnGUI rect (GUI y counts from the top, the mouse from the bottom).
    private static void Tap(Rect rect)
    {
        Vector2 position = new Vector2(rect.x + rect.width / 2f, Screen.height - rect.y - rect.height / 2f);
        InputQueue.PushMouse(position, true);
        InputQueue.PushMouse(position, false);
        GameHost.Run(1f, () => InputQueue.Count == 0);
    }

    // The test battle scene (host "test-battle") starts with Morth in every slot on its flat
    // ground; its buttons randomize the armies and choose a slot's monster, and the armies fight.
    [Fact]
    public void TestBattleSceneFightsTheArmiesChosenOnItsButtonsOnFlatGround()
    {
        GameManager game = GameHost.BootTestBattle(GameRun.NewDataDir());
        HexGridFlat ground = UnityEngine.Object.FindObjectOfType<HexGridFlat>();
        Assert.True(GameHost.Run(20f, () => ground.IsInitialized() && UnityEngine.Object.FindObjectsOfType<HPBar>().Length == 10));
        Assert.Equal(31 * 13, ground.GetAllHexes().Count);
        Assert.All(ground.GetAllHexes().Values, hex => Assert.Equal(0f, hex.m_CenterPoint.y));
        Assert.Equal(GameManager.GameMode.TestMode, game.m_GameMode);

        Tap(new Rect(0, Screen.height - 150, 100, 50));
        string[] names = Enumerable.Range(0, 15).Select(key => PlayerPrefs.GetString(key.ToString(), null)).Where(name => name != null).ToArray();
        Assert.Equal(10, names.Length);
        Tap(new Rect(100, Screen.height - 100, 100, 50));
        Tap(new Rect(300, 100, 100, 50));
        Assert.Equal(MonstersManager.m_AllMonsters.Keys.ElementAt(3), PlayerPrefs.GetString("11"));

        float lowestHP = 1f;
        GameHost.Run(20f, () =>
        {
            foreach (HPBar bar in UnityEngine.Object.FindObjectsOfType<HPBar>()) lowestHP = Mathf.Min(lowestHP, bar.m_ImageHP.fillAmount);
            return lowestHP < 1f;
        });
        Assert.True(lowestHP < 1f);
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[Exception]"));
    }

    // The analyser (host "analyser") offers Start once a grade and an element are on; with grades 3 and 4 and the Fire and Earth elements (one pair each) switched on, it
    // plays every pair of heroes against every pair to the end and writes its sheet, whose tallies add up.
    [Fact]
    public void AnalyserPlaysItsRoundRobinAndWritesTheSheet()
    {
        string dir = GameRun.NewDataDir();
        GameManager game = GameHost.Boot<GameManagerAnalyser>(dir);
        Assert.True(GameHost.Run(20f, () => GameManager.GetGameManager() == game && !PrefabManager.IsLoadingAnything()));
        GameHost.Run(0.5f);
        Rect start = new Rect(0, 100, 100, 50);
        Tap(start); // no grade and no element on: no Start
        Tap(new Rect(200, 0, 100, 50));
        Tap(new Rect(300, 0, 100, 50));
        Tap(start); // no element on: no Start
        foreach (ElementType element in new[] { ElementType.Fire, ElementType.Earth })
        {
            Tap(new Rect((int)element * 100, 50, 100, 50));
        }
        Tap(start);
        Assert.True(GameHost.Run(60f, () => Engine.Log.Any(line => line.Contains("Finished completly"))));
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[Exception]"));

        int battles = Engine.Log.Count(line => line.Contains("Match duration"));
        Assert.Equal(2, battles);
        string[][] rows = System.IO.File.ReadAllLines(System.IO.Path.Combine(dir, "BattlesResults.csv")).Select(row => row.Split(';')).ToArray();
        Assert.Equal(new[] { "Grade 3", "Grade 4" }, rows.Where(row => row.Length == 1).Select(row => row[0]));
        Func<int, int> tally = column => rows.Where(row => row.Length > 1 && row[column] != "").Sum(row => int.Parse(row[column + 1]) + int.Parse(row[column + 2]));
        Assert.Equal(2 * battles, tally(1));
        Assert.Equal(4 * battles, tally(7));
    }
}
