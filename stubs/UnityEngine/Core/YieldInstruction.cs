// Stand-in for UnityEngine.YieldInstruction: the base of the values a coroutine can yield.

namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
