/*
 * A chat-screen button that shows an icon, in m_Image.
 */

namespace TeldeTor
{
    public class ButtonTextIcon : BaseButton
    {
    }
}
