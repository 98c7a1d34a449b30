using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUIProgressBar : MonoBehaviour
    {
        public enum TextType
        {
            Left,
            Right
        }

        public Slider m_Slider;
        public Text m_LeftText;
        public Text m_RightText;

        public void UpdateRightProgress(float value)
        {
            m_RightText.text = Mathf.RoundToInt(value * 100f) + "%";
        }

        public void SetProgress(float value, bool updateRightText = false)
        {
            m_Slider.value = value;
            if (updateRightText)
            {
                UpdateRightProgress(value);
            }
        }

        public void SetOneText(TextType type, string text)
        {
            switch (type)
            {
                case TextType.Left:
                    m_LeftText.text = text;
                    break;
                case TextType.Right:
                    m_RightText.text = text;
                    break;
            }
        }
    }
}
