using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public class TextToggle : PrefabObjectUI, ITextable
    {
        public Toggle m_Toggle;
        public Text m_Text;

        public UnityAction<TextToggle> m_TglValueChangeClbck;

        protected override void Awake()
        {
            base.Awake();
            m_Toggle.onValueChanged.AddListener(ToggleValueChanged);
        }

        private void ToggleValueChanged(bool value)
        {
            if (m_TglValueChangeClbck != null)
            {
                m_TglValueChangeClbck(this);
            }
        }

        public void SetOn(bool on)
        {
            m_Toggle.SetIsOnWithoutNotify(on);
        }

        public bool isOn()
        {
            return m_Toggle.isOn;
        }

        public void SetText(string text)
        {
            m_Text.text = text;
        }
    }
}
