// Stand-in for UnityEngine.Coroutine/YieldInstruction/WaitForSeconds/WaitForEndOfFrame/AsyncOperation (Unity engine): what a coroutine can wait on; Engine resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind { None, Frame, Seconds, EndOfFrame, Operation, Routine }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly List<IEnumerator> m_Stack = new List<IEnumerator>();
        internal WaitKind m_Wait;
        internal float m_WaitUntil;
        internal object m_WaitFor;
        internal int m_YieldFrame;
        internal int m_YieldStamp;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Add(routine);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private volatile bool m_IsDone;

        public virtual bool isDone => m_IsDone;

        protected internal void Complete()
        {
            m_IsDone = true;
        }
    }
}
