/*
 * A chat-screen button that shows only an icon, in m_Image.
 */
namespace TeldeTor
{
    public class ButtonIcon : BaseButton
    {
    }
}
