// Stand-in for UnityEngine.ExecuteInEditMode: an editor flag (no effect).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
