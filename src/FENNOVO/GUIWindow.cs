using UnityEngine;
using UnityEngine.Events;
using Game.Main;

namespace FENNOVO
{
    public class GUIWindow : MonoBehaviour
    {
        public enum WinType
        {
            Main,
            Friends,
            RuneUpgrade,
            ChancesTable,
            Language,
            WinFAQ,
            WinElements,
            Settings,
            WinPreArena,
            AllHeroes,
            WinSummon
        }

        /// <summary>
        /// What happens to the window under the one being opened.
        /// </summary>
        public enum PrepareType
        {
            VisAndLocked,
            Prepare,
            Hidden,
            Closed
        }

        [System.NonSerialized]
        public GUIMan m_MyManager;

        private bool m_Shown;
        private bool m_Locked;
        private UnityAction m_OnCloseClbck;

        public RectTransform m_RectTransform
        {
            get { return transform as RectTransform; }
        }

        public void InitWindow(GUIMan manager)
        {
            m_MyManager = manager;
            InInitWindow();
        }

        protected virtual void InInitWindow()
        {
        }

        public void Show()
        {
            m_Shown = true;
            gameObject.SetActive(true);
            InShow();
        }

        public void Hide()
        {
            m_Shown = false;
            InHide();
            gameObject.SetActive(false);
        }

        public bool IsShown()
        {
            return m_Shown;
        }

        public void SetLocked(bool locked)
        {
            m_Locked = locked;
        }

        public void AddCloseCallback(UnityAction callback)
        {
            m_OnCloseClbck += callback;
        }

        public void WindowWasClosed()
        {
            UnityAction callback = m_OnCloseClbck;
            m_OnCloseClbck = null;
            if (callback != null)
            {
                callback();
            }
        }

        public void UpdateObject(float deltaTime)
        {
            if (m_Shown)
            {
                InUpdateObject(deltaTime);
            }
        }

        protected virtual void InShow()
        {
        }

        protected virtual void InHide()
        {
        }

        protected virtual void InUpdateObject(float deltaTime)
        {
        }

        public virtual void Localize()
        {
        }

        public void CloseWindow()
        {
            m_MyManager.CloseWindow(this);
        }

        public GameManager GetGameManager()
        {
            return m_MyManager.GetGameManager();
        }

        public PlayerInfo GetPlayerInfo()
        {
            return GetGameManager().GetPlayerInfo();
        }

        public EventManager GetEventManager()
        {
            return GetGameManager().GetEventManager();
        }
    }
}
