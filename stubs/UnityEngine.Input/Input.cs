// Stand-in for UnityEngine.Input (Unity input): reads the current frame that InputQueue took.
namespace UnityEngine
{
    public static class Input
    {
        public static int touchCount
        {
            get { return InputQueue.s_Touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return InputQueue.s_Touches[index];
        }

        public static Vector3 mousePosition
        {
            get { return InputQueue.s_MousePosition; }
        }

        // Only the left button (0) is ever pressed on this device.
        public static bool GetMouseButton(int button)
        {
            return button == 0 && InputQueue.s_MouseHeld;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && InputQueue.s_MouseUp;
        }

        // The device is a touch screen with no keyboard.
        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }
    }
}
