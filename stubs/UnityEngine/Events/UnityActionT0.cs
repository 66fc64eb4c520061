// Stand-in for UnityEngine.Events.UnityAction<T0>: the delegate of one-argument UnityEvent listeners.

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
}
