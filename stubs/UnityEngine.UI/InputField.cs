// Stand-in for UnityEngine.UI.InputField (Unity UI): keeps the text, shows it on its Text component, gains focus on ActivateInputField (with the touch keyboard where there is one).
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected string m_Text = string.Empty;

        protected TouchScreenKeyboard m_Keyboard;
        private bool m_AllowInput;

        public bool isFocused
        {
            get { return m_AllowInput; }
        }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value)
                {
                    return;
                }
                m_Text = value;
                if (m_Keyboard != null)
                {
                    m_Keyboard.text = m_Text;
                }
                UpdateLabel();
            }
        }

        // Focuses the field; on a device with a touch keyboard, opens it with the current text.
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            if (TouchScreenKeyboard.isSupported && m_Keyboard == null)
            {
                m_Keyboard = TouchScreenKeyboard.Open(m_Text);
            }
            m_AllowInput = true;
        }

        // Drops the focus and closes the touch keyboard.
        public void DeactivateInputField()
        {
            if (!m_AllowInput)
            {
                return;
            }
            m_AllowInput = false;
            if (m_Keyboard != null)
            {
                m_Keyboard.active = false;
                m_Keyboard = null;
            }
            UpdateLabel();
        }

        protected override void OnDeselect()
        {
            DeactivateInputField();
            base.OnDeselect();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Text == null)
            {
                m_Text = string.Empty;
            }
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        protected void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = m_Text;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }
    }
}
