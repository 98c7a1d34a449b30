using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using FENNOVO;
using UnityEngine;
using Xunit;

// Summon, power up, evolve, awaken/team/slots/rename, runes.
public class MonsterTests
{
    // The bottom bar's Monsters toggle, then the page's General/Summon/Evolution toggle.
    private static GUIPageMonsters OpenMonsters(GameManager game, GUIPageMonsters.PageMode mode)
    {
        WinMain main = game.GetGUIMan().m_WinMain;
        main.m_VertContainers[0].m_Switcher.m_ToggleSwitcher.m_Toggles[(int)WinMain.PageType.Monsters].isOn = true;
        main.m_PageMonsters.m_ToggleSwitcher.m_Toggles[(int)mode].isOn = true;
        GameHost.Run(0.2f);
        return main.m_PageMonsters;
    }

    private static void Click(GUIButtonBase button)
    {
        button.m_Button.onClick.Invoke();
        GameHost.Run(0.1f);
    }

    private static void AnswerYes(GameManager game)
    {
        Assert.True(game.GetGUIMan().m_WinQuestion.IsShown());
        Click(game.GetGUIMan().m_WinQuestion.m_BtnYes);
    }

    private static string Shown(GameManager game)
    {
        WinQuestion question = game.GetGUIMan().m_WinQuestion;
        return question.IsShown() ? question.m_Text.text : null;
    }

    private static T Cell<T>(GUIPageMonsters page, Func<T, bool> match) where T : GUIMonsterButton
    {
        return page.m_Scroll.content.GetComponentsInChildren<T>(false).First(match);
    }

    private static GUIScrollInfo Scroll(GUIPageMonsters page, string name)
    {
        return Cell<GUIScrollInfo>(page, s => s.m_Summon != null && s.m_Summon.m_Name == name);
    }

    private static void NoExceptions()
    {
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[Exception]"));
    }

    #region Summon

    [Fact]
    public void SummonWithCommonScrollOnceThenTenTimes()
    {
        GameManager game = GameRun.StartToMainScreen();
        PlayerInfo player = game.GetPlayerInfo();
        GUIPageMonsters page = OpenMonsters(game, GUIPageMonsters.PageMode.Page_Summon);
        EvolutionPage evolution = page.m_EvolutionPage;
        int before = player.GetAllMonsters().Count;

        Click(Scroll(page, "CommonScroll"));
        Click(evolution.m_BtnSummon);

        Assert.Equal(before + 1, player.GetAllMonsters().Count);
        Assert.Equal(2, player.GetResources(PlayerInfo.ResourceType.CommonScroll));
        Assert.True(game.GetGUIMan().m_WinSummon.IsShown());
        Click(game.GetGUIMan().m_WinSummon.m_BtnOk);

        // Ten more scrolls as a reward gives them, and five more slots for 50 gems.
        player.GiveResources(new BasicParams.Price(PlayerInfo.ResourceType.CommonScroll, 8));
        game.GetGUIMan().OfferHeroSlotsPurchase();
        AnswerYes(game);
        Assert.Equal(20, player.m_AvailableSlots);
        Assert.True(evolution.m_BtnSummon10x.gameObject.activeSelf);
        Click(evolution.m_BtnSummon10x);

        Assert.Equal(before + 11, player.GetAllMonsters().Count);
        Assert.Equal(0, player.GetResources(PlayerInfo.ResourceType.CommonScroll));
        Assert.Equal(before + 11, player.GetAllMonsters().Keys.Distinct().Count());
        Assert.Null(Shown(game));
        NoExceptions();
    }

    [Fact]
    public void SummonTenTimesIsRefusedWithoutScrollsOrSlotsAndTakesNothing()
    {
        GameManager game = GameRun.StartToMainScreen();
        PlayerInfo player = game.GetPlayerInfo();
        // 11 monsters in a storage of 15
        MyMonster added;
        while (player.GetAllMonsters().Count < 11)
        {
            player.SummonHero("Goblin_Fire", 1, 1, GeneralQuality.Common, out added);
        }
        GUIPageMonsters page = OpenMonsters(game, GUIPageMonsters.PageMode.Page_Summon);
        int before = player.GetAllMonsters().Count;

        Click(Scroll(page, "CommonScroll"));
        Click(page.m_EvolutionPage.m_BtnSummon10x);
        Assert.Equal(LocalizeHelper.LocalizeError(IxvotraErrors.NotEnoughScrolls), Shown(game));
        Click(game.GetGUIMan().m_WinQuestion.m_BtnYes);

        player.GiveResources(new BasicParams.Price(PlayerInfo.ResourceType.CommonScroll, 7));
        Click(page.m_EvolutionPage.m_BtnSummon10x);
        Assert.Equal(LocalizeHelper.LocalizeError(IxvotraErrors.NotEnoughSlotsForHeroes), Shown(game));
        Assert.Equal(10, player.GetResources(PlayerInfo.ResourceType.CommonScroll));
        Assert.Equal(before, player.GetAllMonsters().Count);
        Assert.False(game.GetGUIMan().m_WinSummon.IsShown());
        Click(game.GetGUIMan().m_WinQuestion.m_BtnYes);

        // the storage is not full, and its "more slots" cell offers slots
        Assert.True(player.GetAllMonsters().Count < player.m_AvailableSlots);
        page = OpenMonsters(game, GUIPageMonsters.PageMode.Page_General);
        Click(Cell<GUIMonsterButton>(page, b => b.m_MyMonster == null));
        Assert.Equal(string.Format(LocalizeHelper.LocalizeString("BuySlots"), 5, 50, LocalizeHelper.LocalizeResources(PlayerInfo.ResourceType.Gems)), Shown(game));
        NoExceptions();
    }

    // Each element scroll gives monsters of its elements alone, at every grade its chances give.
    [Fact]
    public void ElementScrollsGiveMonstersOfTheirElements()
    {
        GameManager game = GameRun.StartPastTutorial();
        PlayerInfo player = game.GetPlayerInfo();
        player.m_AvailableSlots = 1000;
        foreach (string name in new[] { "AirScroll", "EarthScroll", "LightScroll", "DarkScroll", "DarkAndLightScroll" })
        {
            BasicParams.SummonClass.ScrollSummon summon = (BasicParams.SummonClass.ScrollSummon)BasicParams.m_SummonClass.m_Summons.First(s => s.m_Name == name);
            player.GiveResources(new BasicParams.Price(summon.m_Price.m_Resourses[0].m_Type, 30));
            int[] before = player.GetAllMonsters().Keys.ToArray();
            Assert.Equal(IxvotraErrors.NoError, player.SummonHero(summon, 30));
            foreach (MyMonster monster in player.GetAllMonsters().Values.Where(m => !before.Contains(m.m_InstanceId)))
            {
                Assert.True(summon.m_ElementType[(int)monster.GetElementType()] > 0, name + " gave " + monster.GetName());
            }
        }
        NoExceptions();
    }

    #endregion

    #region Power up

    private static GUIMonsterButton MonsterCell(GUIPageMonsters page, MyMonster monster)
    {
        return Cell<GUIMonsterButton>(page, b => !(b is GUIScrollInfo) && b.m_MyMonster == monster);
    }

    private static MyMonster SummonOne(GameManager game)
    {
        GUIPageMonsters page = OpenMonsters(game, GUIPageMonsters.PageMode.Page_Summon);
        int[] before = game.GetPlayerInfo().GetAllMonsters().Keys.ToArray();
        Click(Scroll(page, "CommonScroll"));
        Click(page.m_EvolutionPage.m_BtnSummon);
        Click(game.GetGUIMan().m_WinSummon.m_BtnOk);
        return game.GetPlayerInfo().GetAllMonsters().Values.Single(m => !before.Contains(m.m_InstanceId));
    }

    [Fact]
    public void PowerUpATeamMonsterWithASummonedOne()
    {
        GameManager game = GameRun.StartToMainScreen();
        PlayerInfo player = game.GetPlayerInfo();
        MyMonster material = SummonOne(game);
        MyMonster target = player.m_ActivatedMonsters.First(m => m != null);
        int exp = MonstersManager.GetExpForMonsterAsMaterial(material);
        int price = MonstersManager.GetPowerUpPrice(target.m_Grade, material.m_Grade).m_Resourses[0].m_Amount;
        int magic = player.GetResources(PlayerInfo.ResourceType.Magic);
        int materialId = material.m_InstanceId;
        game.GetDeltaSaver().GetDelta();

        GUIPageMonsters page = OpenMonsters(game, GUIPageMonsters.PageMode.Page_Evolution);
        Click(MonsterCell(page, target));
        Click(MonsterCell(page, material));
        Assert.True(page.m_EvolutionPage.m_BtnPower.gameObject.activeSelf);
        Click(page.m_EvolutionPage.m_BtnPower);
        AnswerYes(game);

        Assert.False(player.GetAllMonsters().ContainsKey(materialId));
        Assert.True(target.m_Level > 1 || target.GetExperience() == exp);
        Assert.Equal(magic - price, player.GetResources(PlayerInfo.ResourceType.Magic));
        Assert.Null(Shown(game));

        // The sync deletes the material's id, and the next monster gets an id of its own.
        Assert.Contains(materialId, game.GetDeltaSaver().GetDelta()["data"]["monsters"]["data"]["delete"].Values<int>());
        MyMonster next = SummonOne(game);
        Assert.NotEqual(materialId, next.m_InstanceId);
        NoExceptions();
    }

    // After saves, a power-up with two materials syncs each material's deletion once.
    [Fact]
    public void PowerUpAfterSavesDeletesEachMaterialOnce()
    {
        GameManager game = GameRun.StartToMainScreen();
        PlayerInfo player = game.GetPlayerInfo();
        MyMonster a, b;
        player.SummonHero("Goblin_Fire", 1, 1, GeneralQuality.Common, out a);
        player.SummonHero("Goblin_Fire", 1, 1, GeneralQuality.Common, out b);
        player.GiveResources(new BasicParams.Price(PlayerInfo.ResourceType.Magic, 100000));
        game.SaveProgress();
        game.SaveProgress();
        game.GetDeltaSaver().GetDelta();
        Assert.Equal(IxvotraErrors.NoError, player.PowerUpHero(player.m_ActivatedMonsters.First(m => m != null), new System.Collections.Generic.List<MyMonster> { a, b }));
        Assert.Equal(new[] { a.m_InstanceId, b.m_InstanceId }, game.GetDeltaSaver().GetDelta()["data"]["monsters"]["data"]["delete"].Values<int>());
    }

    [Fact]
    public void PowerUpRefusesATeamMonsterAsMaterialAndTakesNothing()
    {
        GameManager game = GameRun.StartToMainScreen();
        PlayerInfo player = game.GetPlayerInfo();
        MyMonster[] team = player.m_ActivatedMonsters.Where(m => m != null).ToArray();
        int magic = player.GetResources(PlayerInfo.ResourceType.Magic);
        int count = player.GetAllMonsters().Count;

        GUIPageMonsters page = OpenMonsters(game, GUIPageMonsters.PageMode.Page_Evolution);
        Click(MonsterCell(page, team[0]));
        Click(MonsterCell(page, team[1]));
        Click(page.m_EvolutionPage.m_BtnPower);
        AnswerYes(game);

        Assert.Equal(LocalizeHelper.LocalizeError(IxvotraErrors.CantUseActviveMonster), Shown(game));
        Assert.Equal(count, player.GetAllMonsters().Count);
        Assert.Equal(magic, player.GetResources(PlayerInfo.ResourceType.Magic));
        Assert.Equal(1, team[0].m_Level);
        NoExceptions();
    }

    #endregion

    #region Evolve

    [Fact]
    public void EvolveAMaxLevelMonsterWithOneOfItsGrade()
    {
        GameManager game = GameRun.StartToMainScreen();
        PlayerInfo player = game.GetPlayerInfo();
        // A reward monster at its grade's top level, and one more of grade 1 (as rewards give them).
        MyMonster target;
        MyMonster material;
        player.SummonHero("Goblin_Fire", 1, MonstersManager.GetMaxLevelForGrade(1), GeneralQuality.Common, out target);
        player.SummonHero("Slime_Fire", 1, 1, GeneralQuality.Common, out material);
        int magic = player.GetResources(PlayerInfo.ResourceType.Magic);
        int price = MonstersManager.GetEvolvePrice(1).m_Resourses[0].m_Amount;

        GUIPageMonsters page = OpenMonsters(game, GUIPageMonsters.PageMode.Page_Evolution);
        Click(MonsterCell(page, target));
        Assert.True(page.m_EvolutionPage.m_BtnEvolve.gameObject.activeSelf);
        Click(MonsterCell(page, material));
        Click(page.m_EvolutionPage.m_BtnEvolve);
        AnswerYes(game);

        Assert.Null(Shown(game));
        Assert.Equal(2, target.m_Grade);
        Assert.Equal(1, target.m_Level);
        Assert.False(player.GetAllMonsters().ContainsValue(material));
        Assert.Equal(magic - price, player.GetResources(PlayerInfo.ResourceType.Magic));
        NoExceptions();
    }

    [Fact]
    public void EvolveRefusesAMaterialOfAnotherGrade()
    {
        GameManager game = GameRun.StartToMainScreen();
        PlayerInfo player = game.GetPlayerInfo();
        MyMonster target;
        MyMonster material;
        player.SummonHero("Goblin_Fire", 1, MonstersManager.GetMaxLevelForGrade(1), GeneralQuality.Common, out target);
        player.SummonHero("Golem_Fire", 2, 1, GeneralQuality.Common, out material);
        int magic = player.GetResources(PlayerInfo.ResourceType.Magic);

        GUIPageMonsters page = OpenMonsters(game, GUIPageMonsters.PageMode.Page_Evolution);
        Click(MonsterCell(page, target));
        Click(MonsterCell(page, material));
        Click(page.m_EvolutionPage.m_BtnEvolve);
        AnswerYes(game);

        Assert.Equal(string.Format(LocalizeHelper.LocalizeString("WrongGrade"), 1), Shown(game));
        Assert.Equal(1, target.m_Grade);
        Assert.True(player.GetAllMonsters().ContainsValue(material));
        Assert.Equal(magic, player.GetResources(PlayerInfo.ResourceType.Magic));
        NoExceptions();
    }

    #endregion

    #region Awaken, team, slots, rename

    // The hero bar's General/Abilities/Reveal/Runes toggle.
    private static GUIHeroBar Tab(GUIPageMonsters page, GUIHeroBar.HeroBarType type)
    {
        page.m_HeroBar.m_ToggleSwitcher.m_Toggles[(int)type].isOn = true;
        GameHost.Run(0.1f);
        return page.m_HeroBar;
    }

    [Fact]
    public void TeamSlotsFromTheHeroBarThenAwakenTwoFromTheRevealTabAndRename()
    {
        GameManager game = GameRun.StartToMainScreen();
        PlayerInfo player = game.GetPlayerInfo();
        MyMonster monster = SummonOne(game);
        MyMonster other = player.m_ActivatedMonsters.First(m => m != null);
        int team = GameRun.TeamSize(player);

        GUIPageMonsters page = OpenMonsters(game, GUIPageMonsters.PageMode.Page_General);
        Click(MonsterCell(page, monster));
        Assert.Equal(monster, page.m_HeroBar.GetMyMonsterSelected());
        Click(page.m_HeroBar.m_BtnActivate);
        Assert.True(player.IsMonsterActive(monster));
        Assert.Equal(team + 1, GameRun.TeamSize(player));
        Click(page.m_HeroBar.m_BtnActivate);
        Assert.False(player.IsMonsterActive(monster));
        Assert.Equal(team, GameRun.TeamSize(player));

        GUIHeroBar bar = Tab(page, GUIHeroBar.HeroBarType.Abilities);
        Assert.Equal(monster.GetAbilities().Select(a => LocalizeHelper.LocalizeSpellName(a.m_Name)), bar.m_Abilities.m_AbilityNames.Where(t => t.gameObject.activeSelf).Select(t => t.text));

        // Awakening is refused without the stones, then done with the elements a reward gives.
        Tab(page, GUIHeroBar.HeroBarType.Reveal);
        Assert.Equal(LocalizeHelper.LocalizeEnum(GUIHeroBar.HeroBarType.Reveal), ((TextToggle)bar.m_ToggleSwitcher.m_Toggles[2].m_PrefabUIObject).m_Text.text);
        Assert.True(bar.m_RevealTab.activeSelf && !bar.m_GeneralTab.activeSelf);
        BasicParams.Price.OneResource stones = MonstersManager.GetAwakePrice(monster.m_Monster).m_Resourses[0];
        Assert.Contains(stones.m_Amount + " " + LocalizeHelper.LocalizeResources(stones.m_Type), bar.m_AwakePrice.text);
        Click(bar.m_BtnAwake);
        Assert.Equal(LocalizeHelper.LocalizeError(IxvotraErrors.NotEnoughResources), Shown(game));
        Click(game.GetGUIMan().m_WinQuestion.m_BtnYes);
        Assert.False(monster.IsAwakened());

        int[] resources = player.GetRealResources();
        player.GiveResources(MonstersManager.GetAwakePrice(monster.m_Monster));
        player.GiveResources(MonstersManager.GetAwakePrice(other.m_Monster));
        Click(bar.m_BtnAwake);
        Assert.False(bar.m_BtnAwake.gameObject.activeSelf);
        Click(MonsterCell(page, other));
        Click(bar.m_BtnAwake);
        Assert.True(monster.IsAwakened() && other.IsAwakened());
        Assert.Equal(resources, player.GetRealResources());
        Assert.Null(Shown(game));

        int gems = player.GetResources(PlayerInfo.ResourceType.Gems);
        // The first new name is free, the next costs gems.
        Assert.Equal(IxvotraErrors.NoError, player.ChangeName("First"));
        Assert.Equal(gems, player.GetResources(PlayerInfo.ResourceType.Gems));
        Assert.Equal(IxvotraErrors.NoError, player.ChangeName("Second"));
        Assert.Equal("Second", player.PlayerName);
        Assert.Equal(gems - BasicParams.m_GameConstants.m_ChangeNamePrice, player.GetResources(PlayerInfo.ResourceType.Gems));
        NoExceptions();
    }

    [Fact]
    public void SlotsAndRenameRefusedWithoutResourcesTakeNothing()
    {
        GameManager game = GameRun.StartToMainScreen();
        PlayerInfo player = game.GetPlayerInfo();
        int gems = player.GetResources(PlayerInfo.ResourceType.Gems);

        Assert.Equal(IxvotraErrors.NameLength, player.ChangeName("Al"));
        Assert.Equal(IxvotraErrors.NoError, player.ChangeName("First"));
        Assert.Equal(IxvotraErrors.TheSameName, player.ChangeName("First"));

        player.TakeResources(PlayerInfo.ResourceType.Gems, gems - 10);
        Assert.Equal(IxvotraErrors.NotEnoughGems, player.ChangeName("Second"));
        Assert.Equal(IxvotraErrors.NotEnoughGems, player.PurchaseSlotExpansion(BasicParams.GetPriceForExtention(0).m_OriginalPrice));
        Assert.Equal(10, player.GetResources(PlayerInfo.ResourceType.Gems));
        Assert.Equal("First", player.PlayerName);
        Assert.Equal(15, player.m_AvailableSlots);
        NoExceptions();
    }

    #endregion

    #region All heroes and the one-hero window

    // The Monsters page's button opens every monster of the lists; tapping one shows it in the
    // one-hero window, whose close goes back to the list.
    [Fact]
    public void AllHeroesWindowShowsEveryMonsterAndTheTappedOne()
    {
        GameManager game = GameRun.StartPastTutorial();
        GUIMan gui = game.GetGUIMan();
        Click(OpenMonsters(game, GUIPageMonsters.PageMode.Page_General).m_ElementsBtn);
        Assert.True(gui.m_WinAllHeroes.IsShown());
        Monster[] all = MonstersManager.m_AllMonsters.Values.ToArray();
        TextButton[] heroes = gui.m_WinAllHeroes.GetComponentsInChildren<TextButton>(false);
        Assert.Equal(all.Select(LocalizeHelper.GetLocalizedMonsterName), heroes.Select(hero => hero.m_Header.text));

        foreach (int i in new[] { 0, all.Length - 1 })
        {
            Click(heroes[i]);
            Assert.True(gui.m_WinOneHero.IsShown());
            MyMonster shown = gui.m_WinOneHero.m_MonsterInfo.m_MyMonster;
            Assert.Same(all[i], shown.m_Monster);
            Assert.Equal(LocalizeHelper.LocalizeSpellName(shown.GetAbilities()[0].m_Name), gui.m_WinOneHero.m_AbilitiesView.m_AbilityNames[0].text);
            Assert.Equal(shown.GetBaseCharacteristics(MonstersManager.Characteristic.Hitpoints).ToString(), gui.m_WinOneHero.m_PowerUpNumbers.m_InitialNumbers[0].text);
            GameRun.Close(gui.m_WinOneHero);
            Assert.False(gui.m_WinOneHero.IsShown());
            Assert.True(gui.m_WinAllHeroes.IsShown());
        }
        GameRun.Close(gui.m_WinAllHeroes);
        Assert.False(gui.m_WinAllHeroes.IsShown());
        NoExceptions();
    }

    #endregion

    #region Runes

    // A rune as a won level drops it.
    private static Game.Main.Rune DropRune(GameManager game, int slot)
    {
        DungeonsManager.DungeonLevel.LevelDrop drop = DungeonsManager.DungeonLevel.m_LevelDrop;
        drop.ClearDrop();
        drop.m_Rune = Game.Main.Rune.GenerateRune(GeneralQuality.Magic, 1, slot, RuneType.Endurance);
        game.GetPlayerInfo().AddDropFromLevel(drop);
        Assert.False(drop.m_CancelledDrop);
        return drop.m_Rune;
    }

    // A team monster selected on the monsters page, its hero bar on the Runes tab.
    private static MyMonster SelectTeamMonster(GameManager game)
    {
        GUIPageMonsters page = OpenMonsters(game, GUIPageMonsters.PageMode.Page_General);
        MyMonster monster = game.GetPlayerInfo().m_ActivatedMonsters.First(m => m != null);
        Click(MonsterCell(page, monster));
        Tab(page, GUIHeroBar.HeroBarType.Runes);
        return monster;
    }

    // Taps the rune's icon among the runes tab's slots or storage, as the next frame shows them.
    private static void TapRune(RectTransform group, Game.Main.Rune rune)
    {
        GameHost.Run(0.1f);
        Click(group.GetComponentsInChildren<GUIRuneIcon>(false).First(icon => icon.m_Rune == rune));
    }

    private static int Magic(PlayerInfo player)
    {
        return player.GetResources(PlayerInfo.ResourceType.Magic);
    }

    [Fact]
    public void RunesOfADropEngravedUpgradedTakenOffAndSoldFromTheRunesTab()
    {
        GameManager game = GameRun.StartToMainScreen();
        PlayerInfo player = game.GetPlayerInfo();
        FENNOVO.GUIMan gui = game.GetGUIMan();
        WinRunes runes = gui.m_WinRunes;
        GUIHeroBar bar = gui.m_WinMain.m_PageMonsters.m_HeroBar;
        Game.Main.Rune first = DropRune(game, 1);
        bool closed = false;
        gui.ShowRuneDrop(first, () => closed = true, true);
        Click(runes.m_RuneInfo[0].m_BtnDropTake);
        Assert.True(closed);
        Game.Main.Rune second = DropRune(game, 2);

        // Engrave both from the storage on the monster the hero bar shows.
        MyMonster monster = SelectTeamMonster(game);
        foreach (Game.Main.Rune rune in new[] { first, second })
        {
            TapRune(bar.m_RTrsStoredRunes, rune);
            Click(runes.m_RuneInfo[0].m_BtnEngrave);
            AnswerYes(game);
            Assert.Equal(rune, monster.GetRune(rune.Slot));
        }
        Assert.Empty(player.GetRunesByType(RuneType.Endurance));

        // Upgrade the first: refused without magic, then once, then x10 (tries until one succeeds).
        TapRune(bar.m_RTrsRuneSlots, first);
        Click(runes.m_RuneInfo[1].m_BtnPowerUp);
        WinRuneUpgrade upgrade = gui.m_WinRuneUpgrade;
        Assert.True(upgrade.IsShown());
        int magic = Magic(player);
        player.TakeResources(PlayerInfo.ResourceType.Magic, magic - 50);
        Click(upgrade.m_PowerUpBtn);
        Assert.Equal(LocalizeHelper.LocalizeError(IxvotraErrors.NotEnoughMagic), Shown(game));
        Click(gui.m_WinQuestion.m_BtnYes);
        Assert.Equal(0, first.Level);
        player.GiveResources(new BasicParams.Price(PlayerInfo.ResourceType.Magic, magic - 50));
        Click(upgrade.m_PowerUpBtn);
        GameHost.Run(3f);
        Assert.Equal(1, first.Level);
        Assert.Equal(magic - 100, Magic(player));
        Click(upgrade.m_PowerUpBtn10x);
        Assert.True(GameHost.Run(25f, () => first.Level == 2));
        GameHost.Run(3f);
        Assert.Equal(0, (magic - 100 - Magic(player)) % 200);
        upgrade.CloseWindow();
        Click(runes.m_RuneInfo[1].m_ExitBtn);

        // Take the second off for its price, then sell it from the storage.
        magic = Magic(player);
        TapRune(bar.m_RTrsRuneSlots, second);
        Click(runes.m_RuneInfo[1].m_TakeOff);
        AnswerYes(game);
        Assert.Null(monster.GetRune(second.Slot));
        Assert.Equal(magic - BasicParams.GetRunesInfo().GetTakeOffPrice(1).m_Resourses[0].m_Amount, Magic(player));

        magic = Magic(player);
        TapRune(bar.m_RTrsStoredRunes, second);
        Click(runes.m_RuneInfo[0].m_BtnSell);
        AnswerYes(game);
        Assert.Empty(player.GetAllRunes());
        Assert.Equal(magic + second.GetSellingPrice(), Magic(player));
        Assert.Equal(first, monster.GetRune(first.Slot));
        Assert.Null(Shown(game));
        NoExceptions();
    }

    [Fact]
    public void RuneUpgradeAtMaxLevelAndTakeOffIntoAFullStorageOrWithoutMagicAreRefused()
    {
        GameManager game = GameRun.StartToMainScreen();
        PlayerInfo player = game.GetPlayerInfo();
        FENNOVO.GUIMan gui = game.GetGUIMan();
        Game.Main.Rune rune = DropRune(game, 1);
        MyMonster monster = SelectTeamMonster(game);
        Assert.Equal(IxvotraErrors.NoError, player.PutOnRune(rune, monster));
        while (rune.Level < BasicParams.GetRunesInfo().GetLevelUpsInfo().GetMaxLevel())
        {
            rune.LevelUpRuneConfirmed();
        }

        int magic = Magic(player);
        TapRune(gui.m_WinMain.m_PageMonsters.m_HeroBar.m_RTrsRuneSlots, rune);
        Click(gui.m_WinRunes.m_RuneInfo[1].m_BtnPowerUp);
        Click(gui.m_WinRuneUpgrade.m_PowerUpBtn);
        Assert.Equal(LocalizeHelper.LocalizeError(IxvotraErrors.MaxRuneLevel), Shown(game));
        Assert.Equal(magic, Magic(player));
        Click(gui.m_WinQuestion.m_BtnYes);
        gui.m_WinRuneUpgrade.CloseWindow();

        // A full storage refuses the rune before its price is taken.
        while (player.HasSpaceInRuneStorage())
        {
            player.AddRuneFromOutside(Game.Main.Rune.GenerateRune(GeneralQuality.Common, 1, 2, RuneType.Power));
        }
        Click(gui.m_WinRunes.m_RuneInfo[1].m_TakeOff);
        AnswerYes(game);
        Assert.Equal(LocalizeHelper.LocalizeError(IxvotraErrors.RunesStorageIsFull), Shown(game));
        Assert.Equal(magic, Magic(player));
        Click(gui.m_WinQuestion.m_BtnYes);
        player.SellRune(player.GetRunesByType(RuneType.Power)[0]);

        player.TakeResources(PlayerInfo.ResourceType.Magic, Magic(player));
        Click(gui.m_WinRunes.m_RuneInfo[1].m_TakeOff);
        AnswerYes(game);
        Assert.Equal(LocalizeHelper.LocalizeError(IxvotraErrors.NotEnoughMagic), Shown(game));
        Assert.Equal(rune, monster.GetRune(rune.Slot));
        NoExceptions();
    }

    #endregion
}
