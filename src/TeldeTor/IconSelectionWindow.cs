/*
 * The profile icons of the icon list, one button each; choosing one makes it the player's icon and
 * goes back to the profile screen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TeldeTor
{
    public class IconSelectionWindow : WinBase
    {
        public ButtonIcon m_IconButton;
        public IconsList m_Icons;

        private List<BaseButton> m_Buttons = new List<BaseButton>();

        public override void Init(WinBase.WinType type)
        {
            base.Init(type);
            m_IconButton.gameObject.SetActive(false);
            for (int i = 0; i < m_Icons.m_AllIcons.Count; i++)
            {
                GameObject copy = Instantiate(m_IconButton.gameObject, m_IconButton.transform.parent);
                copy.SetActive(true);
                ButtonIcon button = copy.GetComponent<ButtonIcon>();
                button.m_Image.sprite = m_Icons.m_AllIcons[i];
                button.m_OnBtnClickCallback += IconClicked;
                m_Buttons.Add(button);
            }
        }

        private void IconClicked(BaseButton btn)
        {
            TeldeTorProfile.GetProfile().ChangeIcon(m_Buttons.IndexOf(btn));
            ExitClicked();
        }
    }
}
