// Stand-in for UnityEngine.Events.UnityAction: the delegate of parameterless UnityEvent listeners.

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
