/*
 * Menu screen whose first two buttons open the profile and main chat screens through the window
 * manager. The profile button shows the player's current icon, which is re-read each time the menu
 * is shown.
 */
using UnityEngine;

namespace TeldeTor
{
    public class MainMenu : WinBase
    {
        public ButtonTextIcon[]	m_Buttons;

        public override void Init(WinBase.WinType type)
        {
            base.Init(type);

            // Buttons are addressed by index, so the array needs at least two entries: index 0 is
            // the profile button and index 1 the global chat button.
            m_Buttons[0].m_OnBtnClickCallback +=ProfileClicked;
            m_Buttons[1].m_OnBtnClickCallback += GlobalClicked;
        }

        private void ProfileClicked(BaseButton btn)
        {
            WindowsManager.GetManager().OpenWindow(WinBase.WinType.Profile);
        }

        private void GlobalClicked(BaseButton btn)
        {
            WindowsManager.GetManager().OpenWindow(WinBase.WinType.Main);
        }

        public override void OnShow()
        {
            base.OnShow();
            m_Buttons[0].m_Image.sprite = PrefabsBuffer.GetIconById(TeldeTorProfile.GetProfile().m_IconId);
        }
        public enum ButtonType
        {
            Profile,
            Global,
            Private,
            Friends,
            Guilds
        }
    }



} // namespace TeldeTor
