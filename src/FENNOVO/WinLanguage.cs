using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// One button per language of LocalizeHelper's table; choosing one changes the game's language
    /// and closes the window.
    /// </summary>
    public class WinLanguage : GUIWindow
    {
        public Text m_Header;
        public TextButton m_LanguageButton;

        private List<TextButton> m_Buttons = new List<TextButton>();
        private List<SystemLanguage> m_Languages = new List<SystemLanguage>();

        protected override void InInitWindow()
        {
            base.InInitWindow();
            m_LanguageButton.gameObject.SetActive(false);
            foreach (SystemLanguage language in LocalizeHelper.m_LanguageShort.Keys)
            {
                GameObject copy = Instantiate(m_LanguageButton.gameObject, m_LanguageButton.transform.parent);
                copy.SetActive(true);
                TextButton button = copy.GetComponent<TextButton>();
                button.m_OnBtnClickClbck += LanguageClicked;
                m_Buttons.Add(button);
                m_Languages.Add(language);
            }
        }

        private void LanguageClicked(GUIButtonBase btn)
        {
            SystemLanguage language = m_Languages[m_Buttons.IndexOf(btn as TextButton)];
            CloseWindow();
            GetEventManager().OnLanguageChanged(GetGameManager(), language);
        }

        public override void Localize()
        {
            base.Localize();
            m_Header.text = LocalizeHelper.LocalizeString("Language");
            for (int i = 0; i < m_Buttons.Count; i++)
            {
                m_Buttons[i].SetText(LocalizeHelper.GetLanguageName(m_Languages[i]));
            }
        }
    }
}
