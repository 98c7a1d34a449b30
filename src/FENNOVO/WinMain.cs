using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class WinMain : GUIWindow
    {
        public enum PageType
        {
            Store,
            Monsters,
            Game,
            Quests,
            Social
        }

        /// <summary>
        /// A part of the screen that shows the pages through its switcher; the switcher's toggles
        /// are the bottom bar.
        /// </summary>
        [System.Serializable]
        public class VertContainer
        {
            public RectTransform m_Container;
            public GUIElementSwitcher m_Switcher;
        }

        public GUIPlayerInfo m_GUIPlayerInfo;
        public VertContainer[] m_VertContainers;
        public Image m_VerticalModeBackImage;

        public GUIPageWindow m_PageStore;
        public GUIPageMonsters m_PageMonsters;
        public GUIPageMain m_PageMain;
        public GUIPageWindow m_PageQuests;
        public GUIPageSocial m_PageSocial;

        public HPBar m_BossHPBar;
        public RectTransform m_TutorialHPBarPlace;

        private GUIPageWindow[] m_Pages;
        private PageType m_CurrPage = PageType.Game;
        private List<HPBar> m_BossHPBars = new List<HPBar>();
        private Transform m_BossHPBarParent;

        protected override void InInitWindow()
        {
            base.InInitWindow();

            m_Pages = new GUIPageWindow[] { m_PageStore, m_PageMonsters, m_PageMain, m_PageQuests, m_PageSocial };
            for (int i = 0; i < m_Pages.Length; i++)
            {
                m_Pages[i].m_Parent = this;
                m_Pages[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < m_Pages.Length; i++)
            {
                m_Pages[i].InInitPage();
            }

            for (int i = 0; i < m_VertContainers.Length; i++)
            {
                m_VertContainers[i].m_Switcher.SetElements(m_Pages);
                m_VertContainers[i].m_Switcher.SelectElement((int)m_CurrPage);
                m_VertContainers[i].m_Switcher.m_ToggleSwitcher.m_OnToggleValueChangeClbck += PageToggleWasChanged;
            }

            m_GUIPlayerInfo.Init(this);
            GetEventManager().AddPlayerWasLoadedListener(PlayerWasLoaded);

            m_BossHPBarParent = m_BossHPBar.transform.parent;
            m_BossHPBars.Add(m_BossHPBar);
            m_BossHPBar.gameObject.SetActive(false);
        }

        // A new profile starts in the tutorial, which shows the main page's controls step by step.
        private void PlayerWasLoaded(PlayerInfo pInfo)
        {
            if (pInfo.m_TutorialNew != null)
            {
                m_PageMain.PrepareForTutorial();
            }
        }

        private void PageToggleWasChanged(ComplexToggle_New toggle)
        {
            if (toggle.isOn)
            {
                PageChange((PageType)toggle.Index);
            }
        }

        public void PageChange(PageType type)
        {
            if (type == m_CurrPage && m_Pages[(int)type].isVisible())
            {
                return;
            }
            GUIPageWindow oldPage = m_Pages[(int)m_CurrPage];
            if (oldPage.isVisible())
            {
                oldPage.Hide();
            }
            m_CurrPage = type;
            for (int i = 0; i < m_VertContainers.Length; i++)
            {
                m_VertContainers[i].m_Switcher.SelectElement((int)type);
            }
            if (IsShown())
            {
                m_Pages[(int)type].Show();
            }
        }

        public T GetPageByType<T>() where T : GUIPageWindow
        {
            for (int i = 0; i < m_Pages.Length; i++)
            {
                T page = m_Pages[i] as T;
                if (page != null)
                {
                    return page;
                }
            }
            return null;
        }

        public float GetScale()
        {
            return transform.lossyScale.x;
        }

        public void ApplyBottomBar(GUIMan.GUIGameMode mode, bool hide)
        {
            for (int i = 0; i < m_VertContainers.Length; i++)
            {
                RectTransform container = m_VertContainers[i].m_Container;
                float bottom = (hide || mode == GUIMan.GUIGameMode.Horizontal)
                    ? 0f
                    : m_VertContainers[i].m_Switcher.m_ToggleSwitcher.m_RectTransform.rect.height;
                container.offsetMin = new Vector2(container.offsetMin.x, bottom);
            }
        }

        public void ShowContainers(bool show, bool withPlayerInfo)
        {
            for (int i = 0; i < m_VertContainers.Length; i++)
            {
                m_VertContainers[i].m_Switcher.m_ToggleSwitcher.gameObject.SetActive(show);
            }
            if (withPlayerInfo)
            {
                m_GUIPlayerInfo.Hide(!show);
            }
        }

        public HPBar GetBossHPBar(int index)
        {
            while (m_BossHPBars.Count <= index)
            {
                GameObject copy = Instantiate(m_BossHPBar.gameObject, m_BossHPBar.transform.parent);
                m_BossHPBars.Add(copy.GetComponent<HPBar>());
            }
            HPBar bar = m_BossHPBars[index];
            bar.gameObject.SetActive(true);
            return bar;
        }

        public void HideBossHPBars()
        {
            for (int i = 0; i < m_BossHPBars.Count; i++)
            {
                m_BossHPBars[i].gameObject.SetActive(false);
            }
        }

        public void PrepareHPBarForTutotialFightWithEvee()
        {
            for (int i = 0; i < m_BossHPBars.Count; i++)
            {
                m_BossHPBars[i].transform.SetParent(m_TutorialHPBarPlace, false);
            }
        }

        public void PrepareHPBarToItsParent()
        {
            for (int i = 0; i < m_BossHPBars.Count; i++)
            {
                m_BossHPBars[i].transform.SetParent(m_BossHPBarParent, false);
            }
        }

        public void UpdatePages(float deltaTime)
        {
            for (int i = 0; i < m_Pages.Length; i++)
            {
                m_Pages[i].UpdateObject(deltaTime);
            }
            for (int i = 0; i < m_VertContainers.Length; i++)
            {
                m_VertContainers[i].m_Switcher.UpdateObject(deltaTime);
            }
        }

        protected override void InShow()
        {
            base.InShow();
            m_Pages[(int)m_CurrPage].Show();
        }

        protected override void InHide()
        {
            base.InHide();
            if (m_Pages[(int)m_CurrPage].isVisible())
            {
                m_Pages[(int)m_CurrPage].Hide();
            }
        }

        protected override void InUpdateObject(float deltaTime)
        {
            base.InUpdateObject(deltaTime);
            UpdatePages(deltaTime);
        }

        public override void Localize()
        {
            base.Localize();
            for (int i = 0; i < m_Pages.Length; i++)
            {
                m_Pages[i].Localize();
            }
        }
    }
}
