// Stand-in for UnityEngine.Coroutine: a running coroutine (a stack of nested IEnumerators),
// stepped by the HOST PlayerLoop; yielding it waits until it finishes.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_ResumeFrame;
        internal float m_WaitUntil;
        internal bool m_Done;

        internal Coroutine() { }
    }
}
