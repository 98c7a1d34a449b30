// Stand-in for UnityEngine.Input (Unity input): reads the current frame that InputQueue took.
namespace UnityEngine
{
    public static class Input
    {
        private static bool s_MultiTouchEnabled = true;

        public static int touchCount
        {
            get { return InputQueue.s_Touches.Length; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])InputQueue.s_Touches.Clone(); }
        }

        public static Touch GetTouch(int index)
        {
            return InputQueue.s_Touches[index];
        }

        public static bool multiTouchEnabled
        {
            get { return s_MultiTouchEnabled; }
            set { s_MultiTouchEnabled = value; }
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

        public static bool GetKey(KeyCode key)
        {
            return InputQueue.s_KeysHeld.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return InputQueue.s_KeysDown.Contains(key);
        }
    }
}
