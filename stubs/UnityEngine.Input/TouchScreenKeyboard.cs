// Stand-in for UnityEngine.TouchScreenKeyboard (Unity input): the on-screen keyboard of a phone; there is none on this machine's platform, so it opens only when the application reports a mobile platform.
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        public enum Status
        {
            Visible,
            Done,
            Canceled,
            LostFocus
        }

        private string m_Text;
        private Status m_Status = Status.Visible;

        private TouchScreenKeyboard(string text)
        {
            m_Text = text ?? string.Empty;
        }

        public static bool isSupported
        {
            get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
        }

        public static TouchScreenKeyboard Open(string text)
        {
            return new TouchScreenKeyboard(text);
        }

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public bool active
        {
            get { return m_Status == Status.Visible; }
            set
            {
                if (!value && m_Status == Status.Visible)
                {
                    m_Status = Status.LostFocus;
                }
                else if (value)
                {
                    m_Status = Status.Visible;
                }
            }
        }

        public Status status
        {
            get { return m_Status; }
        }
    }
}
