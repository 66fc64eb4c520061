// Stand-in for UnityEngine.WaitForSeconds: suspends a coroutine for a span of simulated time.

namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
}
