using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// The selected monster of the monsters page: its info, stats, abilities and experience, and
    /// the button that puts it in the team or takes it out.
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

        public GUIMonsterInfo m_MonsterInfo;
        public GUIMonsterStats m_Stats;
        public GUIAbilitiesView m_Abilities;
        public GUIProgressBar m_ExperienceProgress;
        public TextButton m_BtnActivate;
        public Text m_MyMonstersCount;

        private GUIPageMonsters m_Parent;
        private GUIMonsterButton m_SelectedButton;
        private MyMonster m_Selected;
        private bool m_Shown;
        private bool m_NeedsUpdate;

        public void Init(GUIPageMonsters parent)
        {
            m_Parent = parent;
            m_Stats.Init();
            m_Abilities.Init();
            m_BtnActivate.m_OnBtnClickClbck += ActivateClicked;
        }

        public GUIPageMonsters GetParent()
        {
            return m_Parent;
        }

        public void Localize()
        {
            m_Stats.Localize();
            UpdateActivateButton();
        }

        public void Show()
        {
            m_Shown = true;
            gameObject.SetActive(true);
            m_Stats.SetBlockActive(m_Selected != null);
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
    }
}
