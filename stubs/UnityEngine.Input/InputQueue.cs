// Stand-in for the device's input (Unity input): a queue of frames that the host or a test fills; the frame loop calls NextFrame() at the start of every frame and Input reads the frame taken.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class InputQueue
    {
        private class Frame
        {
            public Touch[] m_Touches;
            public bool m_HasMouse;
            public Vector3 m_MousePosition;
            public bool m_MouseHeld;
        }

        private static readonly Touch[] s_NoTouches = new Touch[0];
        private static readonly Queue<Frame> s_Frames = new Queue<Frame>();

        internal static Touch[] s_Touches = s_NoTouches;
        internal static Vector3 s_MousePosition;
        internal static bool s_MouseHeld;
        internal static bool s_MouseUp;

        // One frame whose touches are exactly these (phase, position and finger id as given).
        public static void Enqueue(params Touch[] frameTouches)
        {
            Add(new Frame { m_Touches = frameTouches != null ? (Touch[])frameTouches.Clone() : s_NoTouches });
        }

        // One frame in which the mouse stands at pos (pixels from the bottom left) with its left button held (down) or released.
        public static void PushMouse(Vector2 pos, bool down)
        {
            Add(new Frame { m_Touches = s_NoTouches, m_HasMouse = true, m_MousePosition = new Vector3(pos.x, pos.y, 0f), m_MouseHeld = down });
        }

        // Frames still waiting.
        public static int Count
        {
            get
            {
                lock (s_Frames)
                {
                    return s_Frames.Count;
                }
            }
        }

        // Drops the waiting frames and releases the mouse button.
        public static void Clear()
        {
            lock (s_Frames)
            {
                s_Frames.Clear();
            }
            s_Touches = s_NoTouches;
            s_MouseHeld = false;
            s_MouseUp = false;
        }

        // Takes the next frame: its touches last this frame only; the mouse keeps its state until a frame changes it.
        public static void NextFrame()
        {
            s_Touches = s_NoTouches;
            s_MouseUp = false;

            Frame frame = null;
            lock (s_Frames)
            {
                if (s_Frames.Count > 0)
                {
                    frame = s_Frames.Dequeue();
                }
            }
            if (frame == null)
            {
                return;
            }

            s_Touches = frame.m_Touches;
            if (frame.m_HasMouse)
            {
                s_MousePosition = frame.m_MousePosition;
                s_MouseUp = !frame.m_MouseHeld && s_MouseHeld;
                s_MouseHeld = frame.m_MouseHeld;
            }
        }

        private static void Add(Frame frame)
        {
            lock (s_Frames)
            {
                s_Frames.Enqueue(frame);
            }
        }
    }
}
