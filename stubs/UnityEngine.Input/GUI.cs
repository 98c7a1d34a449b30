// Stand-in for UnityEngine.GUI (Unity immediate-mode GUI, used by debug OnGUI code): draws nothing; a button reports the left mouse button released over it this frame.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            if (!Input.GetMouseButtonUp(0))
            {
                return false;
            }
            // GUI rects count y from the top of the screen, the mouse from the bottom.
            Vector3 mouse = Input.mousePosition;
            return position.Contains(new Vector2(mouse.x, Screen.height - mouse.y));
        }

        public static void Label(Rect position, string text)
        {
        }

        // No keyboard focus reaches this GUI, so the text comes back unchanged.
        public static string TextField(Rect position, string text)
        {
            return text;
        }
    }
}
