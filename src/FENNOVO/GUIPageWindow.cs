using UnityEngine;

namespace FENNOVO
{
    public class GUIPageWindow : MonoBehaviour, ISwitchElement, ILocalize
    {
        [System.NonSerialized]
        public WinMain m_Parent;

        private bool m_Visible;

        public virtual void InInitPage()
        {
        }

        public void Show()
        {
            m_Visible = true;
            gameObject.SetActive(true);
            InShow();
        }

        public void Hide()
        {
            m_Visible = false;
            InHide();
            gameObject.SetActive(false);
        }

        public bool isVisible()
        {
            return m_Visible;
        }

        public void UpdateObject(float deltaTime)
        {
            if (m_Visible)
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

        public RectTransform GetRectTransform()
        {
            return transform as RectTransform;
        }
    }
}
