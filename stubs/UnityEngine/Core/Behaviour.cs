// Stand-in for UnityEngine.Behaviour: a component that can be enabled; toggling calls OnEnable/OnDisable.

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                MonoBehaviour script = this as MonoBehaviour;
                if (script != null) Lifecycle.EnabledChanged(script);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy;
    }
}
