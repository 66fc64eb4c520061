// Stand-in for UnityEngine.Events.UnityEventBase: the base of UnityEvents. There are no persistent
// (inspector-wired) listeners, so SetPersistentListenerState does nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        internal readonly List<Delegate> m_Listeners = new List<Delegate>();

        public void SetPersistentListenerState(int index, UnityEventCallState state) { }

        internal void AddDelegate(Delegate listener)
        {
            if (listener != null) m_Listeners.Add(listener);
        }

        // Removes every registration of the same method on the same target, as Unity does.
        internal void RemoveDelegate(Delegate listener)
        {
            if (listener != null) m_Listeners.RemoveAll(d => d.Equals(listener));
        }

        // A snapshot, so listeners may add or remove listeners while the event runs.
        internal Delegate[] Snapshot() => m_Listeners.ToArray();
    }
}
