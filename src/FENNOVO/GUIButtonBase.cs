using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUIButtonBase : PrefabObjectUI
    {
        public Button m_Button;

        public UnityAction<GUIButtonBase> m_OnBtnClickClbck;

        protected override void Awake()
        {
            base.Awake();
            m_Button.onClick.AddListener(ButtonWasClicked);
        }

        protected virtual void ButtonWasClicked()
        {
            SoundManager.PlayButtonClick();
            if (m_OnBtnClickClbck != null)
            {
                m_OnBtnClickClbck(this);
            }
        }

        public new void Hide(bool p_hide)
        {
            gameObject.SetActive(!p_hide);
        }

        public override void ClearForBuffer()
        {
            base.ClearForBuffer();
            m_OnBtnClickClbck = null;
        }
    }
}
