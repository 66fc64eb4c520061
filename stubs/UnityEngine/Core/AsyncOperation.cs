// Stand-in for UnityEngine.AsyncOperation: a coroutine that yields it resumes once isDone is true.

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        // Set by whoever runs the operation (for instance the UnityWebRequest stand-in).
        internal bool m_IsDone;

        public virtual bool isDone => m_IsDone;
    }
}
