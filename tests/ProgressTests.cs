using System;
using System.Collections.Generic;
using System.Linq;
using FENNOVO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ProgressTests
{
    private readonly ITestOutputHelper m_Out;

    public ProgressTests(ITestOutputHelper output)
    {
        m_Out = output;
    }

    private static void Press(GUIButtonBase button)
    {
        button.m_Button.onClick.Invoke();
    }

    // Plays one step of the tutorial the way the player would; returns what it did.
    private static string PlayerStep(GameManager game)
    {
        GUIMan gui = game.GetGUIMan();
        PlayerInfo player = game.GetPlayerInfo();
        if (gui.m_WinStoryMessage.IsBusy())
        {
            Press(gui.m_WinStoryMessage.m_BtnNext);
            return "next";
        }
        if (gui.m_WinQuestion.gameObject.activeSelf)
        {
            string text = gui.m_WinQuestion.m_Text.text;
            Press(gui.m_WinQuestion.m_BtnYes);
            return "yes: " + text;
        }
        foreach (MonsterOnTheField monster in game.GetMyTeamMonsters())
        {
            HPBar bar = monster == null ? null : monster.GetGestureObject().GetComponentInParent<HPBar>();
            if (bar != null && bar.m_GestureObject.activeSelf)
            {
                Sprite sprite = bar.m_GestureImage.sprite;
                string name = sprite == null ? "" : sprite.name.Substring(sprite.name.LastIndexOf('/') + 1);
                GameGestures.GestureType type;
                if (Enum.TryParse(name, out type) && type != GameGestures.GestureType.Locked)
                {
                    InputController.m_OnGestureClbck(new GameGestures.GestureTouch { type = type });
                    return "gesture " + type;
                }
            }
        }
        // The player follows the tutorial's arrow.
        foreach (GUIArrowHelper arrow in gui.GetComponentsInChildren<GUIArrowHelper>(true))
        {
            if (!arrow.gameObject.activeInHierarchy)
            {
                continue;
            }
            GUIButtonBase target = arrow.transform.parent == null ? null : arrow.transform.parent.GetComponentInParent<GUIButtonBase>();
            if (target == null || !target.gameObject.activeInHierarchy)
            {
                continue;
            }
            EvolutionPage evolution = gui.m_WinMain.GetPageByType<GUIPageMonsters>().m_EvolutionPage;
            if (target == evolution.m_BtnSummon && evolution.GetSummonSelected() == null)
            {
                GUIScrollInfo scroll = gui.GetComponentsInChildren<GUIScrollInfo>().FirstOrDefault();
                if (scroll != null)
                {
                    Press(scroll);
                    return "scroll";
                }
            }
            GUIPageMonsters monsters = gui.m_WinMain.m_PageMonsters;
            GUIMonsterButton monsterButton = target as GUIMonsterButton;
            if (monsterButton != null && monsters.m_HeroBar.gameObject.activeInHierarchy && monsters.m_HeroBar.GetMyMonsterSelected() == monsterButton.m_MyMonster)
            {
                Press(monsters.m_HeroBar.m_BtnActivate);
                return "activate " + monsterButton.m_MyMonster.GetName();
            }
            if (monsterButton != null && !monsters.m_HeroBar.gameObject.activeInHierarchy)
            {
                // Power up: the screen names the monster and its material ("Akia + Goblin").
                GUIMonsterButton main = monsters.GetMonsterButtonByName(BasicParams.m_TutorialData.GetPowerUpMonster());
                if (evolution.GetMyMonsterSelected() != null && evolution.GetMyMonsterSelected() != main.m_MyMonster)
                {
                    Press(evolution.m_MainSlot);
                    return "clear main slot";
                }
                if (evolution.GetMyMonsterSelected() == null)
                {
                    Press(main);
                    return "main " + main.m_MyMonster.GetName();
                }
                if (evolution.GetMyMonsterSelectedMaterials().All(m => m == null))
                {
                    GUIMonsterButton material = monsters.m_Scroll.content.GetComponentsInChildren<GUIMonsterButton>().First(b => b.m_MyMonster != null && b.m_MyMonster.GetName() == "Goblin_Fire" && !player.IsMonsterActive(b.m_MyMonster));
                    Press(material);
                    return "material " + material.m_MyMonster.GetName();
                }
                Press(evolution.m_BtnPower);
                return "power up";
            }
            Press(target);
            return "arrow " + target.name + " " + target.GetType().Name;
        }
        GUIPageMain page = gui.m_WinMain.GetPageByType<GUIPageMain>();
        if (page.m_BtnMeetEvee.gameObject.activeInHierarchy && (game.m_GameMode == GameManager.GameMode.Preparations))
        {
            Press(page.m_BtnMeetEvee);
            return "battle";
        }
        return null;
    }

    [Fact]
    public void Explore()
    {
        GameManager game = GameRun.StartToMainScreen();
        EvolutionPage evo = game.GetGUIMan().m_WinMain.m_PageMonsters.m_EvolutionPage;
        if (evo.m_RTrsEvolveGroup == evo.transform)
        {
            evo.m_RTrsEvolveGroup = new GameObject("EvolveGroup", typeof(RectTransform)).GetComponent<RectTransform>();
            evo.m_RTrsEvolveGroup.SetParent(evo.transform, false);
        }
        ((RectTransform)game.GetGUIMan().m_WinMain.m_PageMonsters.m_Scroll.transform).sizeDelta = new Vector2(1000f, 300f);
        string last = null;
        m_Out.WriteLine("evo active at start " + game.GetGUIMan().m_WinMain.m_PageMonsters.m_EvolutionPage.gameObject.activeSelf);
        for (int i = 0; i < 1600; i++)
        {
            GameHost.Run(0.25f);
            string did = PlayerStep(game);
            if (game.m_GameMode == GameManager.GameMode.BossFight && Time.time % 5f < 0.25f)
            {
                foreach (int team in new[] { 0, 1 })
                    m_Out.WriteLine("  team " + team + ": " + string.Join(" | ", game.GetBattleManager().GetFullTeam(team).Where(m => m != null && m.m_MyMonster != null).Select(m => m.m_MyMonster.GetName() + " g" + m.m_MyMonster.m_Grade + " l" + m.m_MyMonster.m_Level + " hp " + m.GetHitpoints() + "/" + m.GetMaxHitpoints() + " atk " + m.m_MyMonster.GetFullCharacteristics(MonstersManager.Characteristic.Attack) + " def " + m.m_MyMonster.GetFullCharacteristics(MonstersManager.Characteristic.Defense) + " spd " + m.m_MyMonster.GetFullCharacteristics(MonstersManager.Characteristic.Speed))));
            }
            if (did != null || last != null)
            {
                m_Out.WriteLine(Time.time.ToString("F1") + " evo " + game.GetGUIMan().m_WinMain.m_PageMonsters.m_EvolutionPage.gameObject.activeSelf + " " + did + " mode " + game.m_GameMode + " phase " + (TutorialNew.TutorialPhase)game.GetPlayerInfo().m_LastTutorialPhase);
            }
            last = did;
        }
        m_Out.WriteLine("END " + Time.time + " mode " + game.m_GameMode + " phase " + (TutorialNew.TutorialPhase)game.GetPlayerInfo().m_LastTutorialPhase + " quit " + Engine.QuitRequested + " story " + game.GetGUIMan().m_WinStoryMessage.IsBusy());
        m_Out.WriteLine("want " + BasicParams.m_TutorialData.m_SummonedMonster2 + " buttons: " + string.Join(",", game.GetGUIMan().m_WinMain.m_PageMonsters.m_Scroll.content.GetComponentsInChildren<GUIMonsterButton>(true).Select(b => (b.m_MyMonster == null ? "null" : b.m_MyMonster.GetName()) + ":" + b.gameObject.activeInHierarchy)));
        for (Transform t = game.GetGUIMan().m_WinMain.m_PageMonsters.m_Scroll.transform; t != null; t = t.parent) m_Out.WriteLine("rect " + t.name + " " + ((t as RectTransform) == null ? "-" : (t as RectTransform).rect.ToString()) + " pos " + t.position);
        m_Out.WriteLine("monsters: " + string.Join(",", game.GetPlayerInfo().m_SortedListOfMonsters.Select(m => m.GetName())) + " page " + game.GetGUIMan().m_WinMain.GetCurrentPage());
        foreach (GUIArrowHelper arrow in game.GetGUIMan().GetComponentsInChildren<GUIArrowHelper>(true))
        {
            m_Out.WriteLine("arrow at " + (arrow.transform.parent == null ? "-" : arrow.transform.parent.name) + " active " + arrow.gameObject.activeInHierarchy + " self " + arrow.gameObject.activeSelf);
            for (Transform t = arrow.transform; t != null; t = t.parent) m_Out.WriteLine("   " + t.name + " " + t.gameObject.activeSelf);
        }
        foreach (string line in Engine.Log.Where(l => !l.Contains("Analytics") && !l.Contains("Infinario")).Skip(Math.Max(0, Engine.Log.Count - 200)))
        {
            m_Out.WriteLine(line);
        }
    }
}
