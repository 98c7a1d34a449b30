using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Every monster of the lists; tapping one shows it in the one-hero window.
    /// </summary>
    public class WinAllHeroes : GUIWindow
    {
        public Text m_Header;
        public TextButton m_HeroButton;

        private List<TextButton> m_Buttons = new List<TextButton>();
        private List<Monster> m_Monsters = new List<Monster>();

        protected override void InInitWindow()
        {
            base.InInitWindow();
            m_HeroButton.gameObject.SetActive(false);
        }

        protected override void InShow()
        {
            base.InShow();
            for (int i = 0; i < m_Buttons.Count; i++)
            {
                Destroy(m_Buttons[i].gameObject);
            }
            m_Buttons.Clear();
            m_Monsters.Clear();

            foreach (Monster monster in MonstersManager.m_AllMonsters.Values)
            {
                GameObject copy = Instantiate(m_HeroButton.gameObject, m_HeroButton.transform.parent);
                copy.SetActive(true);
                TextButton button = copy.GetComponent<TextButton>();
                button.SetText(LocalizeHelper.GetLocalizedMonsterName(monster));
                button.m_OnBtnClickClbck += HeroClicked;
                m_Buttons.Add(button);
                m_Monsters.Add(monster);
            }
        }

        private void HeroClicked(GUIButtonBase btn)
        {
            m_MyManager.m_WinOneHero.ShowOneHeroInfo(m_Monsters[m_Buttons.IndexOf(btn as TextButton)]);
        }

        public override void Localize()
        {
            base.Localize();
            m_Header.text = LocalizeHelper.LocalizeString("Monsters");
        }
    }
}
