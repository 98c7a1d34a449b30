using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Before the arena: the player's arena energy and rating, the search for an opponent and its
    /// cancel. The window closes when the arena battle begins.
    /// </summary>
    public class WinPreArena : GUIWindow
    {
        public Text m_Header;
        public Text m_Energy;
        public Text m_Rating;
        public TextButton m_BtnSearch;
        public TextButton m_BtnCancel;

        protected override void InInitWindow()
        {
            base.InInitWindow();
            m_BtnSearch.m_OnBtnClickClbck += SearchClicked;
            m_BtnCancel.m_OnBtnClickClbck += CancelClicked;
        }

        protected override void InShow()
        {
            base.InShow();
            PlayerInfo pInfo = GetPlayerInfo();
            m_Energy.text = string.Format("{0}: {1}/{2}", LocalizeHelper.LocalizeString("ArenaEnergy"), pInfo.GetCurrentArenaEnergy(), pInfo.GetMaxArenaEnergy());
            m_Rating.text = string.Format("{0}: {1}", LocalizeHelper.LocalizeString("ArenaRating"), pInfo.GetResources(PlayerInfo.ResourceType.ArenaRating));
            ShowSearching(false);
        }

        protected override void InHide()
        {
            base.InHide();
            GetEventManager().RemoveArenaEnterListener(ArenaEntered);
        }

        private void SearchClicked(GUIButtonBase btn)
        {
            IxvotraErrors error = GetGameManager().TryToStartArena();
            if (error != IxvotraErrors.NoError)
            {
                m_MyManager.ShowError(error);
                return;
            }
            GetEventManager().AddArenaEnterListener(ArenaEntered);
            ShowSearching(true);
        }

        private void CancelClicked(GUIButtonBase btn)
        {
            GetEventManager().RemoveArenaEnterListener(ArenaEntered);
            GetGameManager().CancelArena();
            ShowSearching(false);
        }

        private void ArenaEntered(PlayerInfo pInfo)
        {
            CloseWindow();
        }

        private void ShowSearching(bool searching)
        {
            m_BtnSearch.gameObject.SetActive(!searching);
            m_BtnCancel.gameObject.SetActive(searching);
        }

        public override void Localize()
        {
            base.Localize();
            m_Header.text = LocalizeHelper.LocalizeString("Arena");
            m_BtnSearch.SetLocalizedText("ArenaSearch");
            m_BtnCancel.SetLocalizedText("Cancel");
        }
    }
}
