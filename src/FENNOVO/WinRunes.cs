/*
 * Manages a window that holds an array of rune info panels: slot 0 shows a selected or dropped
 * rune, and slot 1 shows an engraved rune. InInitWindow clones slot 0 into every empty slot, so
 * slot 0 must be set in the scene. A Show method opens the window only if no panel is active yet,
 * and the window closes once RuneInfoWasClosed finds every panel inactive. Hiding the window hides
 * each panel that is still visible.
 */
using UnityEngine;
using UnityEngine.UI;
using FENNOVO;
using Game.Main;
using Game.Utils;

namespace FENNOVO
{
    public class WinRunes : GUIWindow
	{
        public GUIRuneInfo[] m_RuneInfo;
        public GUIHeroBar m_HeroBar;

        public WinRunes()
        {
        }

        /// <summary>
        /// ShowRuneDrop reaches the player info for the sell price through this hero bar, so it
        /// must be set before a sellable drop is shown.
        /// </summary>
        public void SetHeroBar(GUIHeroBar heroBar)
        {
            m_HeroBar = heroBar;
        }

        protected override void InInitWindow()
        {
            base.InInitWindow();

            // Slot 0 is the template for every empty slot.
            var firstGO = m_RuneInfo[0].gameObject;

            for (int i = 1; i < m_RuneInfo.Length; i++)
            {
                if (m_RuneInfo[i] == null)
                {
                    var newGO = GameObject.Instantiate(firstGO, m_RectTransform);
                    var info = newGO.GetComponent<GUIRuneInfo>();
                    m_RuneInfo[i] = info;

                    // Each clone is placed one panel height plus 10 units below slot 0; for
                    // example, slot 0 at y = 0 with height 200 puts a clone at y = -210. The
                    // offset is always taken from slot 0, so every clone gets the same position.
                    var pos = m_RuneInfo[0].m_RectTransform.anchoredPosition;
                    pos.y -= m_RuneInfo[0].m_RectTransform.sizeDelta.y + 10;
                    info.m_RectTransform.anchoredPosition = pos;
                }

                m_RuneInfo[i].Init(this);
            }

            // Slot 0 is initialised only after it has served as the clone source.
            m_RuneInfo[0].Init(this);
        }

        public override void Localize()
        {
            base.Localize();

            for (int i = 0; i < m_RuneInfo.Length; i++)
            {
                m_RuneInfo[i].Localize();
            }
        }

        /// <summary>
        /// Opens the window only when no panel is active, so showing a panel while another is
        /// visible does not reopen it. interactable picks Prepare, otherwise Hidden.
        /// </summary>
        void TryToOpenWindow(bool interactable)
        {
            for(int i = 0; i < m_RuneInfo.Length; i++)
            {
                if (m_RuneInfo[i].gameObject.activeSelf)
                    return;
            }

            m_MyManager.OpenWindow(this, interactable ? PrepareType.Prepare : PrepareType.Hidden);
        }

        /// <summary>
        /// The argument is not used; the window closes only when every panel is inactive.
        /// </summary>
        public void RuneInfoWasClosed(GUIRuneInfo info)
        {
            for (int i = 0; i < m_RuneInfo.Length; i++)
            {
                if (m_RuneInfo[i].gameObject.activeSelf)
                    return;
            }

            CloseWindow();
        }

        protected override void InHide()
        {
            base.InHide();

            for (int i = 0; i < m_RuneInfo.Length; i++)
            {
                if (m_RuneInfo[i].gameObject.activeSelf)
                {
                    m_RuneInfo[i].Hide();
                }
            }
        }

        public void ShowEngravedRuneInfo(Rune rune, UnityEngine.Events.UnityAction callback)
        {
            TryToOpenWindow(true);

            // Needs at least two entries in the array.
            var engraveInfo = m_RuneInfo[1];
            engraveInfo.ShowRuneInfo(rune, callback, false);
            engraveInfo.ShowSell(false);
        }

        public TextButton GetEngraveButton()
        {
            var runeInfo = m_RuneInfo[0];

            return runeInfo.m_BtnEngrave;
        }

        public TextButton GetPowerUpButtonOnEngradedRunes()
        {
            var engraveInfo = m_RuneInfo[1];
            return engraveInfo.m_BtnPowerUp;
        }

        public void ShowRuneInfo(Rune rune, UnityEngine.Events.UnityAction callback)
        {
            TryToOpenWindow(true);

            var runeInfo = m_RuneInfo[0];
            runeInfo.ShowRuneInfo(rune, callback, false);
            // Info mode sets slot 0 to 200 units tall and drop mode sets it to 260; the height is
            // reset each time because both modes share slot 0.
            runeInfo.m_RectTransform.sizeDelta = new Vector2(runeInfo.m_RectTransform.sizeDelta.x, 200f);
            runeInfo.m_Drop.SetActive(false);
            runeInfo.ShowSell(true);
            runeInfo.m_Info.SetActive(true);
            runeInfo.m_ExitBtn.gameObject.SetActive(true);
        }

        public void ShowRuneDrop(Rune rune, bool showSell)
        {
            // The drop view opens with PrepareType.Hidden and hides the exit button, unlike
            // ShowRuneInfo.
            TryToOpenWindow(false);

            var runeInfo = m_RuneInfo[0];
            runeInfo.ShowRuneInfo(rune, null, false);
            runeInfo.m_RectTransform.sizeDelta = new Vector2(runeInfo.m_RectTransform.sizeDelta.x, 260f);
            runeInfo.m_Drop.SetActive(true);
            runeInfo.m_Info.SetActive(false);

            if (showSell)
            {
                runeInfo.m_BtnDropSell.gameObject.SetActive(true);
                // The sell price is in magic and is checked against the player info reached
                // through the hero bar.
                runeInfo.m_BtnDropSell.SetPrice(new BasicParams.Price(PlayerInfo.ResourceType.Magic, rune.GetSellingPrice()), m_HeroBar.GetParent().m_Parent.GetPlayerInfo());
            }
            else
                runeInfo.m_BtnDropSell.gameObject.SetActive(false);

            runeInfo.m_ExitBtn.gameObject.SetActive(false);
        }
    }
}
