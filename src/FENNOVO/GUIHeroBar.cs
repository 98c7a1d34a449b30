using System.Collections.Generic;
using Game.Main;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// The selected monster of the monsters page in four tabs: its stats, experience and the button that puts
    /// it in the team or takes it out (General); its abilities; its awakening (Reveal); its six rune slots and
    /// the runes in storage, which open the runes window (Runes).
    /// </summary>
    public class GUIHeroBar : MonoBehaviour
    {
        public enum HeroBarType
        {
            General,
            Abilities,
            Reveal,
            Runes
        }

        public GUIToggleSwitcher m_ToggleSwitcher;
        public GameObject m_GeneralTab;
        public GameObject m_RevealTab;
        public GameObject m_RunesTab;
        public GUIMonsterInfo m_MonsterInfo;
        public GUIMonsterStats m_Stats;
        public GUIAbilitiesView m_Abilities;
        public GUIProgressBar m_ExperienceProgress;
        public TextButton m_BtnActivate;
        public Text m_MyMonstersCount;
        public Text m_RevealDesc;
        public Text m_AwakePrice;
        public TextButton m_BtnAwake;
        public RectTransform m_RTrsRuneSlots;
        public RectTransform m_RTrsStoredRunes;

        private GUIPageMonsters m_Parent;
        private GUIMonsterButton m_SelectedButton;
        private MyMonster m_Selected;
        private bool m_Shown;
        private bool m_NeedsUpdate;
        private HeroBarType m_Type;
        private bool m_FirstTime = true;
        private bool m_RunesChanged;
        private List<ITextable> m_AllToggles = new List<ITextable>();
        private GUIRuneIcon[] m_RuneSlots = new GUIRuneIcon[MyMonster.RUNE_SLOTS];
        private List<GUIRuneIcon> m_StoredRunes = new List<GUIRuneIcon>();

        public void Init(GUIPageMonsters parent)
        {
            m_Parent = parent;
            m_Stats.Init();
            m_Abilities.Init();
            m_BtnActivate.m_OnBtnClickClbck += ActivateClicked;
            m_BtnAwake.m_OnBtnClickClbck += AwakeClicked;
            m_ToggleSwitcher.m_OnToggleValueChangeClbck += TypeChange;
            foreach (ComplexToggle_New toggle in m_ToggleSwitcher.m_Toggles)
            {
                ITextable itext = toggle.m_PrefabUIObject as ITextable;
                if (itext != null)
                {
                    m_AllToggles.Add(itext);
                }
            }
            for (int i = 0; i < m_RuneSlots.Length; i++)
            {
                m_RuneSlots[i] = GetRuneIcon(m_RTrsRuneSlots);
                m_RuneSlots[i].SetRune(null, i + 1);
                m_RuneSlots[i].m_OnBtnClickClbck += RuneSlotClicked;
            }
            EventManager eManager = m_Parent.m_Parent.GetEventManager();
            eManager.AddRuneWasAddedListener(RunesChanged);
            eManager.AddRuneWasSoldListener(RunesChanged);
            eManager.AddRunePutOnListener(RunesChanged);
            eManager.AddRuneTakenOffListener(RunesChanged);
            eManager.AddRuneWasUpgradedListener(RunesChanged);
        }

        private void TypeChange(ComplexToggle_New toggle)
        {
            if (toggle.isOn)
            {
                SetNewType((HeroBarType)toggle.Index);
            }
        }

        private void SetNewType(HeroBarType newType)
        {
            m_Type = newType;
            m_GeneralTab.SetActive(m_Type == HeroBarType.General);
            m_Abilities.gameObject.SetActive(m_Type == HeroBarType.Abilities);
            m_RevealTab.SetActive(m_Type == HeroBarType.Reveal);
            m_RunesTab.SetActive(m_Type == HeroBarType.Runes);
            m_RunesChanged = true;
        }

        public GUIPageMonsters GetParent()
        {
            return m_Parent;
        }

        public void Localize()
        {
            m_Stats.Localize();
            UpdateActivateButton();
            for (int i = 0; i < m_AllToggles.Count; i++)
            {
                m_AllToggles[i].SetText(LocalizeHelper.LocalizeEnum((HeroBarType)i));
            }
            m_RevealDesc.text = LocalizeHelper.LocalizeString("Reveal_Desc");
            m_BtnAwake.SetText(LocalizeHelper.LocalizeEnum(HeroBarType.Reveal));
            UpdateRevealTab();
            m_RunesChanged = true;
        }

        public void Show()
        {
            m_Shown = true;
            gameObject.SetActive(true);
            m_Stats.SetBlockActive(m_Selected != null);
            if (m_FirstTime)
            {
                m_FirstTime = false;
                m_ToggleSwitcher.Show((int)HeroBarType.General);
            }
            CheckForCamera();
        }

        public void Hide()
        {
            m_Shown = false;
            gameObject.SetActive(false);
            m_Stats.SetBlockActive(false);
            CheckForCamera();
        }

        public void CheckForCamera()
        {
            CameraTrackerUI.m_Instance.SetPageCamera(WinMain.PageType.Monsters, m_Shown && m_Selected != null && m_Parent.isVisible());
        }

        public bool IsAnyoneSelected()
        {
            return m_Selected != null;
        }

        public MyMonster GetMyMonsterSelected()
        {
            return m_Selected;
        }

        public void SelectMonster(GUIMonsterButton button)
        {
            if (m_SelectedButton != null && m_SelectedButton.m_MyMonster == m_Selected)
            {
                m_SelectedButton.Deselect();
            }
            m_SelectedButton = button;
            m_Selected = button.m_MyMonster;
            m_SelectedButton.Select(PrefabManagerUI.GUIPrefabs.MainMonsterSelection);
            ShowSelectedMonster();
            CheckForCamera();
        }

        public void ClearSelectedMonster()
        {
            if (m_SelectedButton != null && m_SelectedButton.m_MyMonster == m_Selected)
            {
                m_SelectedButton.Deselect();
            }
            m_SelectedButton = null;
            m_Selected = null;
            m_Stats.SetBlockActive(false);
            UpdateRevealTab();
            m_RunesChanged = true;
            CheckForCamera();
        }

        private void ShowSelectedMonster()
        {
            m_MonsterInfo.SetInfo(m_Selected);
            m_Stats.SetBlockActive(true);
            m_Stats.SetNumbers(m_Selected);
            m_Abilities.ShowAbilities(m_Selected);
            UpdateExperienceProgress(m_Selected);
            UpdateActivateButton();
            UpdateRevealTab();
            m_RunesChanged = true;
        }

        public void UpdateExperienceProgress(MyMonster monster)
        {
            if (monster != m_Selected)
            {
                return;
            }
            int maxExp = monster.GetMaxExperience();
            m_ExperienceProgress.SetProgress(maxExp > 0 ? (float)monster.GetExperience() / maxExp : 1f);
            m_ExperienceProgress.SetOneText(GUIProgressBar.TextType.Right, monster.GetExperience() + "/" + maxExp);
            m_NeedsUpdate = true;
        }

        public void UpdateHeroBar(float deltaTime)
        {
            if (m_NeedsUpdate && m_Selected != null)
            {
                m_NeedsUpdate = false;
                m_MonsterInfo.UpdateMonsterValue(m_Selected);
                m_Stats.SetNumbers(m_Selected);
            }
            if (m_RunesChanged && m_Type == HeroBarType.Runes)
            {
                m_RunesChanged = false;
                UpdateRunes();
            }
        }

        private void UpdateActivateButton()
        {
            if (m_Selected == null)
            {
                m_BtnActivate.Hide(p_hide: true);
                return;
            }
            m_BtnActivate.Hide(p_hide: false);
            bool active = m_Selected.GetPlayerInfo().IsMonsterActive(m_Selected);
            m_BtnActivate.SetLocalizedText(active ? "Deactivate" : "Activate");
        }

        private void ActivateClicked(GUIButtonBase btn)
        {
            if (m_Selected == null)
            {
                return;
            }
            PlayerInfo pInfo = m_Selected.GetPlayerInfo();
            if (pInfo.IsMonsterActive(m_Selected))
            {
                pInfo.DeactivateMonster(m_Selected);
            }
            else
            {
                int slot = 0;
                while (slot < pInfo.m_ActivatedMonsters.Length - 1 && pInfo.m_ActivatedMonsters[slot] != null)
                {
                    slot++;
                }
                IxvotraErrors error = pInfo.ActivateMonster(m_Selected, slot);
                if (error != IxvotraErrors.NoError)
                {
                    m_Parent.m_Parent.m_MyManager.ShowError(error);
                }
            }
            UpdateActivateButton();
        }

        private void UpdateRevealTab()
        {
            bool canAwake = m_Selected != null && !m_Selected.IsAwakened();
            m_BtnAwake.Hide(!canAwake);
            m_AwakePrice.gameObject.SetActive(canAwake);
            if (canAwake)
            {
                System.Text.StringBuilder text = new System.Text.StringBuilder();
                foreach (BasicParams.Price.OneResource resource in MonstersManager.GetAwakePrice(m_Selected.m_Monster).m_Resourses)
                {
                    text.AppendLine(string.Format("{0} {1}", resource.m_Amount, LocalizeHelper.LocalizeResources(resource.m_Type)));
                }
                m_AwakePrice.text = text.ToString();
            }
        }

        private void AwakeClicked(GUIButtonBase btn)
        {
            if (m_Selected == null)
            {
                return;
            }
            IxvotraErrors error = m_Selected.GetPlayerInfo().AwakeHero(m_Selected);
            if (error != IxvotraErrors.NoError)
            {
                m_Parent.m_Parent.m_MyManager.ShowError(error);
                return;
            }
            ShowSelectedMonster();
        }

        private void RunesChanged(PlayerInfo pInfo, Rune rune)
        {
            m_RunesChanged = true;
        }

        private void RunesChanged(PlayerInfo pInfo, MyMonster monster, Rune rune)
        {
            m_RunesChanged = true;
        }

        private GUIRuneIcon GetRuneIcon(RectTransform parent)
        {
            var prefab = PrefabManagerUI.GetInstantiatedPrefab(PrefabManagerUI.GUIPrefabs.RuneIcon, PrefabManagerUI.GetPrefabInfoUIWithComponent<GUIRuneIcon>, null, this, parent) as PrefabManagerUI.PrefabInfoUIWithComponent<GUIRuneIcon>;
            return prefab.m_Component;
        }

        private void UpdateRunes()
        {
            for (int i = 0; i < m_RuneSlots.Length; i++)
            {
                m_RuneSlots[i].SetRune(m_Selected != null ? m_Selected.GetRune(i + 1) : null, i + 1);
            }
            for (int i = 0; i < m_StoredRunes.Count; i++)
            {
                m_StoredRunes[i].ReturnPrefab(this);
            }
            m_StoredRunes.Clear();
            List<Rune> runes = m_Parent.m_Parent.GetPlayerInfo().GetAllRunes();
            for (int i = 0; i < runes.Count; i++)
            {
                GUIRuneIcon icon = GetRuneIcon(m_RTrsStoredRunes);
                icon.SetRune(runes[i], runes[i].Slot);
                icon.m_OnBtnClickClbck += StoredRuneClicked;
                m_StoredRunes.Add(icon);
            }
        }

        private void RuneSlotClicked(GUIButtonBase btn)
        {
            Rune rune = (btn as GUIRuneIcon).m_Rune;
            if (rune != null)
            {
                m_Parent.m_Parent.m_MyManager.m_WinRunes.ShowEngravedRuneInfo(rune, null);
            }
        }

        private void StoredRuneClicked(GUIButtonBase btn)
        {
            m_Parent.m_Parent.m_MyManager.m_WinRunes.ShowRuneInfo((btn as GUIRuneIcon).m_Rune, null);
        }
    }
}
