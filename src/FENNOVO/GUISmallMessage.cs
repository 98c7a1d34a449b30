using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// A short text on the screen that hides itself after a few seconds.
    /// </summary>
    public class GUISmallMessage : MonoBehaviour
    {
        public Text m_Text;
        public Color m_MessageColor = Color.white;
        public Color m_ErrorColor = Color.red;
        public float m_ShowTime = 3f;

        private float m_TimeLeft;

        public void ShowMessage(string text)
        {
            Show(text, m_MessageColor);
        }

        public void ShowErrorMessage(string text)
        {
            Show(text, m_ErrorColor);
        }

        private void Show(string text, Color color)
        {
            m_Text.text = text;
            m_Text.color = color;
            m_TimeLeft = m_ShowTime;
            gameObject.SetActive(true);
            SoundManager.PlayMessageSound();
        }

        public void UpdateObject(float deltaTime)
        {
            if (m_TimeLeft <= 0f)
            {
                return;
            }
            m_TimeLeft -= deltaTime;
            if (m_TimeLeft <= 0f)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
