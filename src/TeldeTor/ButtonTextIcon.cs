/*
 * A chat-screen button that shows an icon, in m_Image, and a label.
 */
using UnityEngine.UI;

namespace TeldeTor
{
    public class ButtonTextIcon : BaseButton
    {
        public Text m_Text;
    }
}
