/*
 * Owns every screen and shows one of them at a time as the active window, keeping a short stack of
 * earlier window types for going back. The manager is itself a window: while it is hidden,
 * IsVisible of every child reports false. GetManager returns the instance stored in Init, so it is
 * null until TeldeTorMain initializes the manager.
 */
using UnityEngine;
using System.Collections.Generic;
using FENNOVO;
using Game.Main;
using UnityEngine.Events;

namespace TeldeTor
{
    public class WindowsManager : WinBase
    {
        public FENNOVO.TextButton m_InviteBtn;
        public WinBase[] m_AllWindows;
        public bool m_VisibleAtStart = true;
        private WinBase m_ActiveWindow;
        private static WindowsManager m_WindowsManager;
        /// <summary>
        /// History cap: the list never holds more than 5 types, and a sixth push drops the oldest.
        /// </summary>
        private const int MaxWindowsCount = 5;
        private List<WinBase.WinType> m_PreviousWindows = new List<WinBase.WinType>();
        
        /* static */
        public static bool IsManagerVisible()
        {
            return m_WindowsManager.IsVisible();
        }

        public static WindowsManager GetManager()
        {
            return m_WindowsManager;
        }

        public override bool IsVisible()
        {
            return m_Visible;
        }

        public override void Init(WinType type)
        {
            base.Init(type);
            m_WindowsManager = this;

            // Replaces the hidden state that base.Init set, so m_VisibleAtStart decides the
            // starting visibility.
            SetVisibleForced(m_VisibleAtStart);
            for (int i = 0; i < m_AllWindows.Length; i++)
            {
                // Types come from array positions, so m_AllWindows must follow the WinType order;
                // for example, index 1 becomes Main.
                m_AllWindows[i].Init((WinBase.WinType)i);
            }
            TeldeTorExternalEvents.SetSetVisibleListener(this.SetVisible);
            m_InviteBtn.m_OnBtnClickClbck += M_InviteBtn_M_OnBtnClickClbck;
        }

        private void M_InviteBtn_M_OnBtnClickClbck(GUIButtonBase arg0)
        {
            GameManager.GetGameManager().GetGUIMan().OpenWindow(GUIWindow.WinType.Friends, GUIWindow.PrepareType.VisAndLocked, true,true, null);
        }

        /// <summary>
        /// Pops the latest type without pushing the current one. Example: opening Welcome, then
        /// Main, then Profile leaves history [Welcome, Main]; going back shows Main and leaves
        /// [Welcome]. An empty history does nothing.
        /// </summary>
        public void OpenPreviousWindow()
        {
            if(m_PreviousWindows.Count == 0)
            {
                return;
            }

            if(m_ActiveWindow != null)
            {
                m_ActiveWindow.SetVisible(false);
                m_ActiveWindow = null;
            }

            WinBase.WinType prevWType = m_PreviousWindows[m_PreviousWindows.Count - 1];
            m_PreviousWindows.RemoveAt(m_PreviousWindows.Count - 1);
            m_ActiveWindow = m_AllWindows[(int)prevWType];
            m_ActiveWindow.SetVisible(true);
        }

        public void OpenWindow(WinBase.WinType winType)
        {
            if(m_ActiveWindow != null)
            {
                // Reopening the active type neither pushes history nor fires OnShow again.
                if(m_ActiveWindow.GetWinType() == winType)
                {
                    //allready opened 
                    return;
                }
                m_PreviousWindows.Add(m_ActiveWindow.GetWinType());
                if(m_PreviousWindows.Count > MaxWindowsCount)
                {
                    m_PreviousWindows.RemoveAt(0);
                }
                m_ActiveWindow.SetVisible(false);
                m_ActiveWindow = null;
            }
            m_ActiveWindow = m_AllWindows[(int)winType];
            m_ActiveWindow.SetVisible(true);
        }

        private WinBase GetWinByType(WinBase.WinType winType)
        {
            return m_AllWindows[(int)winType];
        }

        public void SetLoaderVisible(bool visible)
        {
            // The loader is shown outside active-window tracking, so it never enters the history.
            GetWinByType(WinBase.WinType.Loader).SetVisible(visible);
        }

        public ChatWindow GetGlobalChatWindow()
        {
            // The Main entry must be a MainWindow, or the as-cast gives null.
            return (GetWinByType(WinBase.WinType.Main) as MainWindow).m_GlobalChat;
        }

        /// <summary>
        /// When the manager's own state really changes, the active window's hooks fire too, though
        /// that window's own m_Visible flag stays as it was.
        /// </summary>
        public override bool SetVisible(bool visible)
        {
            if(base.SetVisible(visible))
            {
                if(m_ActiveWindow != null)
                {
                    if(m_Visible)
                    {
                        m_ActiveWindow.OnShow();
                    }
                    else
                    {
                        m_ActiveWindow.OnHide();
                    }
                }
                return true;
            }

            return false;
        }

    }
}
