// Stand-in for UnityEngine.WaitForEndOfFrame: resumes a coroutine at the end of the frame.
using System;

namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
