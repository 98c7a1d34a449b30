/*
 * A button of the chat screens: a press calls m_OnBtnClickCallback with the button itself.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TeldeTor
{
    public class BaseButton : MonoBehaviour
    {
        public Button m_Button;
        public Image m_Image;

        public UnityAction<BaseButton> m_OnBtnClickCallback;

        protected virtual void Awake()
        {
            m_Button.onClick.AddListener(ButtonClicked);
        }

        private void ButtonClicked()
        {
            if (m_OnBtnClickCallback != null)
            {
                m_OnBtnClickCallback(this);
            }
        }
    }
}
