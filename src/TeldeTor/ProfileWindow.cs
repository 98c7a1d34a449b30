/*
 * Profile screen showing the stored icon and the player name, both re-read on every show. Tapping
 * the picture opens icon selection, so a change made there appears once this screen is shown
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TeldeTor
{
    public class ProfileWindow : WinBase
    {

        public ButtonIcon m_PictureBtn;
        public Text m_PlayerName;

        public override void Init(WinBase.WinType type)
        {
            base.Init(type);
            m_PictureBtn.m_OnBtnClickCallback += ProfilePictureClicked;

        }

        private void ProfilePictureClicked(BaseButton btn)
        {
            WindowsManager.GetManager().OpenWindow(WinBase.WinType.IconSelection);
        }

        public override void OnShow()
        {
            base.OnShow();
            m_PictureBtn.m_Image.sprite = PrefabsBuffer.GetIconById(TeldeTorProfile.GetProfile().m_IconId);
            m_PlayerName.text = GameManager.GetGameManager().GetPlayerInfo().PlayerName;
        }
        
    }
}
