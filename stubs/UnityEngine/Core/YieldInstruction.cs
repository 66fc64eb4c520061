// Stand-in for UnityEngine.YieldInstruction: the base of the values a coroutine can yield.
using System;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
