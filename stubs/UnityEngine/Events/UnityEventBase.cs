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

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null) m_Listeners.Add(listener);
        }

        protected void RemoveDelegate(Delegate listener)
        {
            int index = m_Listeners.LastIndexOf(listener);
            if (index >= 0) m_Listeners.RemoveAt(index);
        }

        // A snapshot, so listeners may add or remove listeners while the event runs.
        protected Delegate[] Snapshot() => m_Listeners.ToArray();
    }
}
