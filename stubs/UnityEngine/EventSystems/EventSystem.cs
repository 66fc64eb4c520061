// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system and its drag threshold.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        [SerializeField] private int m_DragThreshold = 10;

        // The first enabled event system (Unity's rule); setting one moves it to the front.
        public static EventSystem current
        {
            get { return enabledSystems.Count > 0 ? enabledSystems[0] : null; }
            set
            {
                int index = enabledSystems.IndexOf(value);
                if (index > 0)
                {
                    enabledSystems.RemoveAt(index);
                    enabledSystems.Insert(0, value);
                }
            }
        }

        // Pixels a pointer must move before a drag starts.
        public int pixelDragThreshold
        {
            get { return m_DragThreshold; }
            set { m_DragThreshold = value; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            enabledSystems.Add(this);
        }

        protected override void OnDisable()
        {
            enabledSystems.Remove(this);
            base.OnDisable();
        }
    }
}
