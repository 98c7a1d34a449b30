/*
 * Shows the player's monsters, or the summon scrolls, in one virtualized scroll, and switches
 * between three modes picked by a toggle switcher. Each mode change rebuilds the scroll.
 * UpdateMonsters feeds it the sorted monster list plus an optional add-slot cell, and
 * UpdateScrolls feeds it the summons allowed in the store. The scroll then calls back through
 * IScrollHost (ShowScrollElement, HideScrollElement, ClearScrollElements) to create and return the
 * prefab cells, which are tracked in m_VisibleMonsters and m_VisibleScrolls. Game events
 * registered in InInitPage refresh single buttons, rebuild the list or update the summon
 * notification badges.
 */
namespace FENNOVO
{
    using Game.Main;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class GUIPageMonsters : GUIPageWindow, IScrollHost
    {
        /// <summary>
        /// The value order must match the toggle order in m_ToggleSwitcher: ModeChange casts
        /// toggle.Index to this enum, and LocalizeToggles casts each list index the same way.
        /// </summary>
        public enum PageMode
        {
            Page_General,
            Page_Summon,
            Page_Evolution
        }

        public IxvotraScroll m_Scroll;
        public GUIHeroBar m_HeroBar;
        public EvolutionPage m_EvolutionPage;
        public GUIToggleSwitcher m_ToggleSwitcher;
        public GUIButtonBase m_ElementsBtn;
        public GUINotification[] m_BottomBarNotification;
        /// <summary>
        /// Starts as Page_General, the zero value, until a toggle or InShow sets it.
        /// </summary>
        private PageMode m_PageMode;
        /// <summary>
        /// Awake and InShow both call Init, and this flag makes the toggle callback subscribe only
        /// once.
        /// </summary>
        private bool m_Init = true;
        private List<ITextable> m_AllToggles;
        /// <summary>
        /// On the first show the switcher is given mode 0; on later shows the stored mode is
        /// reapplied.
        /// </summary>
        private bool m_FirstTime = true;
        /// <summary>
        /// Set when monsters are summoned while the page is hidden, and consumed by the next
        /// InShow, which rebuilds the list.
        /// </summary>
        private bool m_UpdateMonstersScroll;
        /// <summary>
        /// Holds the instantiated cells in the scroll's visible order. Cells are inserted at
        /// visIndex and removed by index, so list positions stay aligned with the indices the
        /// scroll passes back.
        /// </summary>
        private List<GUIMonsterButton> m_VisibleMonsters = new List<GUIMonsterButton>();
        private List<GUIScrollInfo> m_VisibleScrolls = new List<GUIScrollInfo>();
        /// <summary>
        /// Null until the first UpdateMonsters; CreateScrollElement indexes it in general and
        /// evolution modes.
        /// </summary>
        private List<MyMonster> m_MyMonsters;
        private List<BasicParams.SummonClass.Summon> m_Scrolls = new List<BasicParams.SummonClass.Summon>();
        private const int c_Border = 5;
        private const int c_Displacement = 5;
        /// <summary>
        /// Cell sizes passed to InitScroll: monster cells are 100x100 and summon cells 220x80.
        /// </summary>
        private const int c_MonsterWidth = 100;
        private const int c_MonsterHeight = 100;
        private const int c_ScrollWidth = 220;
        private const int c_ScrollHeight = 80;

        /// <summary>
        /// The mode is stored before the player-info check, so it still changes when no player is
        /// loaded, and a later InShow reapplies it.
        /// </summary>
        private void SetNewMode(PageMode newMode)
        {
            PageMode oldMode = m_PageMode;
            m_PageMode = newMode;
            if (m_Parent.GetPlayerInfo() == null)
            {
                return;
            }
            switch (m_PageMode)
            {
                case PageMode.Page_General:
                    // Summon mode leaves scroll cells in the scroll, so returning from it needs a
                    // full monster rebuild. Coming from evolution, the monster cells stay and only
                    // the selections are reset.
                    if (oldMode == PageMode.Page_Summon)
                    {
                        UpdateMonsters(m_Parent.GetPlayerInfo());
                    }
                    else
                    {
                        // Clears the evolution page selections, then lets the hero bar pick the
                        // first visible monster if it has none selected.
                        RemoveAllScrolls();
                        TrySelectAndShowAnyMonster();
                    }
                return;
                case PageMode.Page_Summon:
                    m_EvolutionPage.OpenSummonWindow(m_Parent.GetPlayerInfo());
                    UpdateScrolls(m_Parent.GetPlayerInfo());
                return;
                case PageMode.Page_Evolution:
                    m_EvolutionPage.OpenEvolutionWindow(m_Parent.GetPlayerInfo());
                    // As in general mode, a rebuild is only needed when leaving summon mode.
                    // Otherwise the existing monster cells are kept and only the selections are
                    // cleared.
                    if (oldMode == PageMode.Page_Summon)
                    {
                        UpdateMonsters(m_Parent.GetPlayerInfo());
                    }
                    else
                    {
                        RemoveAllMonsters();
                        RemoveAllScrolls();
                    }
                return;
            }
        }

        /// <summary>
        /// Runs only for the toggle that turns on, so the off event of the previous toggle does not
        /// switch modes twice. Sub-windows are shown after SetNewMode has stored the new mode.
        /// </summary>
        private void ModeChange(ComplexToggle_New toggle)
        {
            if (toggle.isOn)
            {
                SetNewMode((PageMode)toggle.Index);
                ShowSubWindowsForMode(m_PageMode);
            }
        }

        private void Awake()
        {
            Init();
        }

        private void Init()
        {
            if (!m_Init)
            {
                return;
            }
            m_Init = false;
            m_ToggleSwitcher.m_OnToggleValueChangeClbck += new UnityEngine.Events.UnityAction<ComplexToggle_New>(ModeChange);
        }

        public override void Localize()
        {
            m_HeroBar.Localize();
            m_EvolutionPage.Localize();
            LocalizeToggles();
        }

        /// <summary>
        /// Gives the toggle at index i the localized name of mode i; for example, the third toggle
        /// gets the Page_Evolution text. This relies on m_AllToggles, which stays null until
        /// InInitPage fills it.
        /// </summary>
        private void LocalizeToggles()
        {
            PageMode mode = PageMode.Page_General;
            string text = string.Empty;
            for (int i = 0; i < m_AllToggles.Count; i++)
            {
                mode = (PageMode)i;
                text = LocalizeHelper.LocalizeEnum(mode);
                m_AllToggles[i].SetText(text);
            }
        }

        /// <summary>
        /// Init runs again here in case the page is shown before Awake has run.
        /// </summary>
        protected override void InShow()
        {
            Init();
            if (m_FirstTime)
            {
                int modeId = 0;
                m_ToggleSwitcher.Show(modeId);
                m_FirstTime = false;
            }
            else
            {
                SetNewMode(m_PageMode);
            }
            // Called on both show and hide, so the hero bar can react to the page's visibility.
            m_HeroBar.CheckForCamera();

            // The flag is cleared before the rebuild, so a pending summon update is applied
            // exactly once.
            if(m_UpdateMonstersScroll)
            {
                m_UpdateMonstersScroll = false;
                UpdateMonsters(m_Parent.GetPlayerInfo());
            }
        }

        /// <summary>
        /// Drives the scroll's movement and the hero bar's per-frame updates from the page's own
        /// update.
        /// </summary>
        protected override void InUpdateObject(float deltaTime)
        {
            m_Scroll.UpdateObject(deltaTime);
            m_HeroBar.UpdateHeroBar(deltaTime);
        }

        /// <summary>
        /// Stops any scroll movement still in progress, so nothing keeps moving while the page is
        /// hidden.
        /// </summary>
        protected override void InHide()
        {
            m_HeroBar.CheckForCamera();
            m_Scroll.StopMovement();
        }

        /// <summary>
        /// The hero bar is shown only in general mode. The evolution page is shown for both summon
        /// and evolution modes.
        /// </summary>
        private void ShowSubWindowsForMode(PageMode mode)
        {
            bool showHeroBar = mode == PageMode.Page_General;
            if (showHeroBar)
            {
                m_HeroBar.Show();
            }
            else
            {
                m_HeroBar.Hide();
            }
            m_EvolutionPage.Show(!showHeroBar);
        }

        /// <summary>
        /// Summon notifications are counted only while the UI player level is 5 or lower. Above
        /// that, 0 is written, which clears every badge. For example, at level 3 with summons
        /// contributing 1 and 2, each bottom-bar badge shows 3.
        /// </summary>
        private void SetNotification()
        {
            int summonNotificationAmount = 0;
            PlayerInfo pInfo = m_Parent.GetPlayerInfo();
            if (pInfo.GetPlayerLevelForUI() <= 5)
            {
                for (int i = 0; i < BasicParams.m_SummonClass.m_Summons.Count; i++)
                {
                    BasicParams.SummonClass.Summon summon = BasicParams.m_SummonClass.m_Summons[i];
                    summonNotificationAmount += summon.GetAmountForNotification(pInfo);
                }
            }
            for (int i = 0; i < m_BottomBarNotification.Length; i++)
            {
                m_BottomBarNotification[i].SetNotificationsCount(summonNotificationAmount);
            }
        }

        /// <summary>
        /// Only scroll resource changes can alter the summon counts, so other resource types are
        /// ignored.
        /// </summary>
        private void OnResourcesChanged(PlayerInfo.ResourceType type, PlayerInfo pInfo, int deltaValue)
        {
            if (PlayerInfo.IsScroll(type) == true)
            {
                SetNotification();
            }
        }

        private void PlayerWasLoaded(PlayerInfo pInfo)
        {
            SetNotification();
        }

        /// <summary>
        /// Several events share handlers: grade, level and quality changes all go to
        /// UpdateMyMonster, and evolve and power-up both go to MonsterEvolved. The toggle list
        /// needed by Localize is filled at the end of this method.
        /// </summary>
        public override void InInitPage()
        {
            EventManager eManager = m_Parent.GetEventManager();
            // Bound through UpdateMonsters2 because a delegate cannot bind to UpdateMonsters,
            // whose optional second parameter does not match the listener's signature.
            eManager.AddMonsterUpdateListener(UpdateMonsters2);
            eManager.AddMyMonsterGradeChangedListener(UpdateMyMonster);
            eManager.AddMyMonsterLevelChangedListener(UpdateMyMonster);
            eManager.AddMyMonsterQualityChangedListener(UpdateMyMonster);
            eManager.AddMonsterEvolvedListener(MonsterEvolved);
            eManager.AddMonsterPowerUpListener(MonsterEvolved);
            eManager.AddMyMonsterExpChangedListener(UpdateMyMonsterExperience);
            // These two lines bind different NewMonsterWasSummoned overloads; each is chosen by
            // the listener's delegate signature.
            eManager.AddNewScrollMonsterWasSummonedListener(NewMonsterWasSummoned);
            eManager.AddNewMonsterWasSummonedListener(NewMonsterWasSummoned);
            eManager.AddMyMonsterActivatedListener(MyMonsterActiveStateChanged);
            eManager.AddMyMonsterDeactivatedListener(MyMonsterActiveStateChanged);
            eManager.AddBoughtSlotsExpansionListener(AdditionalSlotsWereBought);
            eManager.AddResourcesChangedListener(OnResourcesChanged);
            eManager.AddPlayerWasLoadedListener(PlayerWasLoaded);
            m_HeroBar.Init(this);
            m_EvolutionPage.Init(this);
            AddSwitcherTogglesToAllList();
            m_ElementsBtn.m_OnBtnClickClbck += OnElementsClicked;
        }

        /// <summary>
        /// Takes the player info from the game manager rather than the parent window, raises the
        /// open-all-heroes event, and then opens the AllHeroes window.
        /// </summary>
        private void OnElementsClicked(GUIButtonBase btn)
        {
            PlayerInfo pInfo = GameManager.GetGameManager().GetPlayerInfo();
            GameManager.GetGameManager().GetEventManager().OnOpenAllHeroes(pInfo);
            m_Parent.m_MyManager.OpenWindow(GUIWindow.WinType.AllHeroes, GUIWindow.PrepareType.VisAndLocked, true, true);
        }

        /// <summary>
        /// The add-slot cell exists only while more extensions can be bought. When the last one is
        /// bought, the cell count changes and the list is rebuilt. Otherwise the cells stay the
        /// same and only the slot label is updated.
        /// </summary>
        private void AdditionalSlotsWereBought(PlayerInfo playerInfo)
        {
            if (!BasicParams.CanPurchaseMoreExtensions(playerInfo.m_ExtentionsBought))
            {
                UpdateMonsters(playerInfo);
            }
            else
            {
                UpdateSlotsLabel(playerInfo);
            }
        }

        /// <summary>
        /// Refreshes the resource display only on the visible cell whose summon is the same object.
        /// Off-screen summons get current values when their cells are created.
        /// </summary>
        private void NewMonsterWasSummoned(List<MyMonster> monsters, BasicParams.SummonClass.Summon summon)
        {
            for (int i = 0; i < m_VisibleScrolls.Count; i++)
            {
                if (m_VisibleScrolls[i].m_Summon == summon)
                {
                    summon.UpdateCurrentResources(m_VisibleScrolls[i], m_Parent.GetPlayerInfo());
                    break;
                }
            }
        }

        /// <summary>
        /// Reads monsters[0], so the list must not be empty. In summon mode nothing happens,
        /// because leaving summon mode rebuilds the monster list anyway.
        /// </summary>
        private void NewMonsterWasSummoned(List<MyMonster> monsters)
        {
            if (m_PageMode != PageMode.Page_Summon)
            {
                if(isVisible())
                {
                    UpdateMonsters(monsters[0].GetPlayerInfo());
                }
                else
                {
                    m_UpdateMonstersScroll = true;
                }
            }
        }

        /// <summary>
        /// Skips toggles whose prefab object is not ITextable, and skips toggles already added, so
        /// calling this again adds no duplicates. The list keeps the order of m_Toggles.
        /// </summary>
        private void AddSwitcherTogglesToAllList()
        {
            if (m_AllToggles == null)
            {
                m_AllToggles = new List<ITextable>();
            }
            ITextable itext = null;
            foreach (ComplexToggle_New toggle in m_ToggleSwitcher.m_Toggles)
            {
                itext = toggle.m_PrefabUIObject as ITextable;
                if (itext != null && !m_AllToggles.Contains(itext))
                {
                    m_AllToggles.Add(itext);
                }
            }
        }

        /// <summary>
        /// Rebuilds with clear set to false, which is passed on to the evolution page's
        /// ClearAnySelections.
        /// </summary>
        private void MonsterEvolved(MyMonster monster)
        {
            UpdateMonsters(monster.GetPlayerInfo(), false);
        }

        /// <summary>
        /// Updates only an instantiated button. Off-screen monsters get current values from SetInfo
        /// when their cells are created.
        /// </summary>
        private void UpdateMyMonster(MyMonster monster)
        {
            for (int i = 0; i < m_VisibleMonsters.Count; ++i)
            {
                if (m_VisibleMonsters[i].m_MyMonster != null && m_VisibleMonsters[i].m_MyMonster == monster)
                {
                    m_VisibleMonsters[i].UpdateMonsterValue(monster);
                    return;
                }
            }
        }

        /// <summary>
        /// Drops the delta so events with an int argument can share the one-argument handler.
        /// </summary>
        private void UpdateMyMonster(MyMonster monster, int deltaValue)
        {
            UpdateMyMonster(monster);
        }

        private void UpdateMyMonsterExperience(MyMonster monster, int deltaValue)
        {
            m_HeroBar.UpdateExperienceProgress(monster);
        }

        /// <summary>
        /// Selects only in general mode, only when the hero bar has no selection, and only when at
        /// least one cell is visible.
        /// </summary>
        private void TrySelectAndShowAnyMonster()
        {
            if (m_PageMode == PageMode.Page_General && !m_HeroBar.IsAnyoneSelected() && m_VisibleMonsters.Count > 0)
            {
                m_HeroBar.SelectMonster(m_VisibleMonsters[0]);
            }
        }

        /// <summary>
        /// Clears only the hero bar's selection. The cells themselves are returned by the scroll
        /// through ClearScrollElements.
        /// </summary>
        private void RemoveAllMonsters()
        {
            m_HeroBar.ClearSelectedMonster();
        }

        /// <summary>
        /// Clears only the evolution page's selections; no scroll cells are removed here.
        /// </summary>
        private void RemoveAllScrolls(bool clear = true)
        {
            m_EvolutionPage.ClearAnySelections(clear);
        }

        /// <summary>
        /// The scroll gets one cell per summon for which CanShowInStore is true, in the same order
        /// as BasicParams.m_SummonClass.m_Summons.
        /// </summary>
        private void UpdateScrolls(PlayerInfo info)
        {
            RemoveAllMonsters();
            RemoveAllScrolls();
            m_Scrolls.Clear();
            PlayerInfo pInfo = m_Parent.GetPlayerInfo();
            for (int i = 0; i < BasicParams.m_SummonClass.m_Summons.Count; i++)
            {
                BasicParams.SummonClass.Summon it = BasicParams.m_SummonClass.m_Summons[i];
                if (it.CanShowInStore(pInfo))
                {
                    m_Scrolls.Add(it);
                }
            }

            m_Scroll.InitScroll(this, c_ScrollWidth, c_ScrollHeight, m_Scrolls.Count, 5, 5);
        }

        /// <summary>
        /// A button with no MyMonster is the add-slot cell, and clicking it offers a slot purchase.
        /// In summon mode a monster click does nothing.
        /// </summary>
        private void SelectMonster(GUIButtonBase btn)
        {
            GUIMonsterButton monster = btn as GUIMonsterButton;
            if (monster.m_MyMonster == null)
            {
                m_Parent.m_MyManager.OfferHeroSlotsPurchase();
                return;
            }
            switch (m_PageMode)
            {
                case PageMode.Page_General:
                    m_HeroBar.SelectMonster(monster);
                    break;
                case PageMode.Page_Evolution:
                    m_EvolutionPage.SelectMonster(monster);
                    break;
            }
        }

        /// <summary>
        /// Matches the one-parameter listener signature and always rebuilds with clear set to true.
        /// </summary>
        private void UpdateMonsters2(PlayerInfo info)
        {
            UpdateMonsters(info);
        }

        /// <summary>
        /// Produces the localized mode name, then owned monsters over available slots, for example
        /// "&lt;mode&gt; : 12/30".
        /// </summary>
        private void UpdateSlotsLabel(PlayerInfo info)
        {
            m_HeroBar.m_MyMonstersCount.text = string.Format("{0} : {1}/{2}", LocalizeHelper.LocalizeEnum(m_PageMode), info.GetAllMonsters().Count, info.m_AvailableSlots);
        }

        /// <summary>
        /// One extra cell is added only when there are more than 10 monsters and more extensions
        /// can be bought. For example, 11 monsters give InitScroll 12 cells, and cell 11, equal to
        /// the count, becomes the add-slot button. With 10 monsters, no extra cell is added.
        /// </summary>
        private void UpdateMonsters(PlayerInfo info, bool clear = true)
        {
            RemoveAllMonsters();
            RemoveAllScrolls(clear);
            m_MyMonsters = info.m_SortedListOfMonsters;
            int buttonsMore = m_MyMonsters.Count > 10 && BasicParams.CanPurchaseMoreExtensions(info.m_ExtentionsBought) ? 1 : 0;
            m_Scroll.InitScroll(this, c_MonsterWidth, c_MonsterHeight, m_MyMonsters.Count + buttonsMore, 5, 5);
            UpdateSlotsLabel(info);
        }

        /// <summary>
        /// Searches only instantiated buttons, so it returns null for monsters scrolled off screen.
        /// </summary>
        public GUIMonsterButton GetMonsterButton(MyMonster monster)
        {
            for (int i = 0; i < m_VisibleMonsters.Count; i++)
            {
                if (m_VisibleMonsters[i].m_MyMonster == monster)
                {
                    return m_VisibleMonsters[i];
                }
            }
            return null;
        }
        
        /// <summary>
        /// The button's selected state shows whether the monster is active, not whether it is
        /// highlighted.
        /// </summary>
        private void MyMonsterActiveStateChanged(MyMonster monster)
        {
            var button = GetMonsterButton(monster);
            if (button != null)
            {
                button.SetSelected(m_Parent.GetPlayerInfo().IsMonsterActive(monster));
            }
        }

        /// <summary>
        /// dataIndex points into m_MyMonsters or m_Scrolls, and visIndex is the cell's position
        /// among the visible cells. Each new cell subscribes its click handler and restores any
        /// highlight from the current selection state.
        /// </summary>
        private PrefabObjectUI CreateScrollElement(int dataIndex, int visIndex, IxvotraScroll scroll)
        {
            switch (m_PageMode)
            {
                case PageMode.Page_General:
                case PageMode.Page_Evolution:
                    if (dataIndex >= 0 && dataIndex < m_MyMonsters.Count)
                    {
                        GUIMonsterButton monsterButton = null;
                        MyMonster monster = m_MyMonsters[dataIndex];                      
                        var prefab = PrefabManagerUI.GetInstantiatedPrefab(PrefabManagerUI.GUIPrefabs.MonsterButton, PrefabManagerUI.GetPrefabInfoUIWithComponent<GUIMonsterButton>, null, this, m_Scroll.content) as PrefabManagerUI.PrefabInfoUIWithComponent<GUIMonsterButton>;
                        monsterButton = prefab.m_Component;
                        monsterButton.m_OnBtnClickClbck += SelectMonster;
                        monsterButton.SetInfo(monster);
                        // Inserting at visIndex keeps the visible list aligned with the scroll,
                        // whose later hide calls use this same index.
                        m_VisibleMonsters.Insert(visIndex, monsterButton);
                        monsterButton.SetSelected(m_Parent.GetPlayerInfo().IsMonsterActive(monster));
                        switch (m_PageMode)
                        {
                            case PageMode.Page_General:
                                // In general mode, the hero bar's selected monster gets the
                                // main-selection highlight.
                                MyMonster mySelected = m_HeroBar.GetMyMonsterSelected();
                                if (mySelected != null && mySelected == monster)
                                {
                                    monsterButton.Select(PrefabManagerUI.GUIPrefabs.MainMonsterSelection);
                                }
                                break;
                            case PageMode.Page_Evolution:
                                MyMonster mySelected1 = m_EvolutionPage.GetMyMonsterSelected();
                                if (mySelected1 != null && mySelected1 == monster)
                                {
                                    // The evolution page receives the newly created button for its
                                    // selected monster. Otherwise, a monster chosen as an
                                    // evolution material gets the material highlight.
                                    m_EvolutionPage.SetSelectedButtonAfterUpdateScroll(monsterButton);
                                }
                                else
                                {
                                    MyMonster[] materials = m_EvolutionPage.GetMyMonsterSelectedMaterials();
                                    for (int i = 0; i < materials.Length; ++i)
                                    {
                                        if (materials[i] != null && materials[i] == monster)
                                        {
                                            monsterButton.Select(PrefabManagerUI.GUIPrefabs.MaterialMonsterSelection);
                                            break;
                                        }
                                    }
                                }
                                break;
                        }
                        return monsterButton;
                    }
                    else if (dataIndex == m_MyMonsters.Count)
                    {
                        var prefab = PrefabManagerUI.GetInstantiatedPrefab(PrefabManagerUI.GUIPrefabs.MonsterButtonAdd, PrefabManagerUI.GetPrefabInfoUIWithComponent<GUIMonsterButton>, null, this, m_Scroll.content) as PrefabManagerUI.PrefabInfoUIWithComponent<GUIMonsterButton>;
                        GUIMonsterButton monsterButtonMore = prefab.m_Component;
                        m_VisibleMonsters.Insert(visIndex, monsterButtonMore);
                        monsterButtonMore.m_OnBtnClickClbck += SelectMonster;
                        return monsterButtonMore;
                    }
                    break;
                case PageMode.Page_Summon:
                    if (dataIndex >= 0 && dataIndex < m_Scrolls.Count)
                    {
                        GUIScrollInfo scroll1 = null;
                        BasicParams.SummonClass.Summon summon1 = m_Scrolls[dataIndex];
                        var prefab2 = PrefabManagerUI.GetInstantiatedPrefab(PrefabManagerUI.GUIPrefabs.ScrollInfo, PrefabManagerUI.GetPrefabInfoUIWithComponent<GUIScrollInfo>, null, this, m_Scroll.content) as PrefabManagerUI.PrefabInfoUIWithComponent<GUIScrollInfo>;
                        scroll1 = prefab2.m_Component;
                        summon1.LocalizeAndPutText(scroll1, m_Parent.GetPlayerInfo());
                        // Scroll clicks go directly to the evolution page instead of this page's
                        // SelectMonster.
                        scroll1.m_OnBtnClickClbck += m_EvolutionPage.SelectScroll;
                        scroll1.SetScrollInfo(summon1);
                        m_VisibleScrolls.Insert(visIndex, scroll1);
                        // Restores the main highlight when this summon is the evolution page's
                        // current selection.
                        BasicParams.SummonClass.Summon summon = m_EvolutionPage.GetSummonSelected();
                        if (summon != null && summon == summon1)
                        {
                            scroll1.Select(PrefabManagerUI.GUIPrefabs.MainMonsterSelection);
                        }
                        return scroll1;
                    }
                    else
                    {
                        Debug.LogError("Out of range");
                        return null;
                    }
            }
            return null;
        }

        /// <summary>
        /// Returns the first visible cell, or null when none are shown.
        /// </summary>
        public GUIMonsterButton GetAnyMonsterButton()
        {
            if (m_VisibleMonsters.Count > 0)
            {
                return m_VisibleMonsters[0];
            }
            return null;
        }

        /// <summary>
        /// Skips cells with no MyMonster, such as the add-slot cell, and returns the first name
        /// match among visible cells.
        /// </summary>
        public GUIMonsterButton GetMonsterButtonByName(string name)
        {
            for (int i = 0; i < m_VisibleMonsters.Count; ++i)
            {
                if (m_VisibleMonsters[i].m_MyMonster != null && string.Equals(m_VisibleMonsters[i].m_MyMonster.GetName(), name))
                {
                    return m_VisibleMonsters[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first visible summon cell whose price includes the given resource type, or
        /// null.
        /// </summary>
        public GUIMonsterButton GetSummonScrollButton(PlayerInfo.ResourceType type)
        {
            for (int i = 0; i < m_VisibleScrolls.Count; ++i)
            {
                if (m_VisibleScrolls[i].m_Summon.m_Price.HasResourceType(type))
                {
                    return m_VisibleScrolls[i];
                }
            }
            return null;
        }

        /// <summary>
        /// After each cell is created, auto-selection is retried, so in general mode the first cell
        /// to appear is selected if nothing else is.
        /// </summary>
        public PrefabObjectUI ShowScrollElement(int dataIndex, int visIndex, IxvotraScroll scroll)
        {
            PrefabObjectUI prefab = CreateScrollElement(dataIndex, visIndex, scroll);
            TrySelectAndShowAnyMonster();
            return prefab;
        }

        /// <summary>
        /// The index is the visible position. The current mode decides which list the cell is
        /// removed from.
        /// </summary>
        public void HideScrollElement(int index, IxvotraScroll scroll)
        {
            switch (m_PageMode)
            {
                case PageMode.Page_General:
                case PageMode.Page_Evolution:
                    RemoveFromMonsters(index);
                    break;
                case PageMode.Page_Summon:
                    RemoveFromScrolls(index);
                    break;
            }
        }

        /// <summary>
        /// Out-of-range indices are ignored. The button is removed from the list before it is
        /// handed back via ReturnPrefab.
        /// </summary>
        private void RemoveFromMonsters(int index)
        {
            if (index >= 0 && index < m_VisibleMonsters.Count)
            {
                var monster = m_VisibleMonsters[index];
                m_VisibleMonsters.RemoveAt(index);
                monster.ReturnPrefab(this);
            }
        }

        private void RemoveFromScrolls(int index)
        {
            if (index >= 0 && index < m_VisibleScrolls.Count)
            {
                var monster = m_VisibleScrolls[index];
                m_VisibleScrolls.RemoveAt(index);
                monster.ReturnPrefab(this);
            }
        }

        /// <summary>
        /// Iterates backwards so RemoveAt does not shift indices that are still to be visited. Both
        /// lists are emptied in every mode, so cells left from the previous mode are returned too.
        /// </summary>
        public void ClearScrollElements(IxvotraScroll scroll)
        {
            for (int i = m_VisibleMonsters.Count - 1; i >= 0; --i)
            {
                RemoveFromMonsters(i);
            }

            for (int i = m_VisibleScrolls.Count - 1; i >= 0; --i)
            {
                RemoveFromScrolls(i);
            }
        }

        /// <summary>
        /// Passes on the parent window's scale to the scroll.
        /// </summary>
        public float GetScale()
        {
            return m_Parent.GetScale();
        }
    }
}
