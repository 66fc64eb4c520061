// Stand-in for UnityEngine.PropertyAttribute: the base of inspector attributes (no effect).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
    }
}
