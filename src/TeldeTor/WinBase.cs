/*
 * Base for every screen. Init records the window's type, caches the Canvas and GraphicRaycaster on
 * the same GameObject, hides the window and activates its GameObject, then wires the optional exit
 * and menu buttons to the window manager. Showing and hiding toggle those two components, not the
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TeldeTor
{
    public class WinBase : MonoBehaviour
    {

        /// <summary>
        /// The values are indices into WindowsManager.m_AllWindows; Count is the manager's own
        /// type.
        /// </summary>
        public enum WinType
        {
            Welcome,
            Main,
            Loader,
            Profile,
            MainMenu,
            IconSelection,
            Count
        }
        public Button m_MenuBtn;
        public Text m_Header;
        public Button m_ExitBtn;
        
        private Canvas m_Canvas;

        private GraphicRaycaster m_GraphicRaycaster;
        private WinType m_WinType;
        protected bool m_Visible = true;

        public WinType GetWinType()
        {
            return m_WinType;
        }

        public virtual void Init(WinType type)
        {
            m_WinType = type;
            m_Canvas = GetComponent<Canvas>();
            m_GraphicRaycaster = GetComponent<GraphicRaycaster>();
            // Forced, so setup fires no OnHide even though m_Visible starts true.
            SetVisibleForced(false);
            gameObject.SetActive(true);
            if(m_ExitBtn != null)
                m_ExitBtn.onClick.AddListener(ExitClicked);

            if (m_MenuBtn != null)
                m_MenuBtn.onClick.AddListener(MainMenuClicked);
        }

        protected void  ExitClicked()
        {
            WindowsManager.GetManager().OpenPreviousWindow();
        }

        private void MainMenuClicked()
        {
            WindowsManager.GetManager().OpenWindow(WinType.MainMenu);
        }

        public virtual bool IsVisible()
        {
            // Needs the manager to be initialized, since this reads the manager's static instance.
            return m_Visible && WindowsManager.IsManagerVisible();
        }

        public virtual bool SetVisible(bool visible)
        {
            // Returns false and runs no hook when the state already matches, for example when
            // showing a window that is already shown.
            if(visible != m_Visible)
            {
                m_Visible = visible;
                m_Canvas.enabled = visible;
                m_GraphicRaycaster.enabled = visible;

                if(m_Visible)
                {
                    OnShow();
                }
                else
                {
                    OnHide();
                }
                return true;
            }
            return false;
        }

        protected void SetVisibleForced(bool visible)
        {
            m_Visible = visible;
            m_Canvas.enabled = visible;
            m_GraphicRaycaster.enabled = visible;
        }

        public virtual void OnShow()
        {

        }

        public virtual void OnHide()
        {

        }

    }
}
