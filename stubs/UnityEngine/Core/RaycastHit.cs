// Stand-in for UnityEngine.RaycastHit: the result of a physics ray cast (filled by the Physics stand-in).

namespace UnityEngine
{
    public struct RaycastHit
    {
        Vector3 m_Point;
        float m_Distance;

        // The component that was hit (a Collider); set by the Physics stand-in.
        internal Component m_Collider;

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }

        public Collider collider => m_Collider as Collider;

        // As in Unity: the transform of the collider's Rigidbody (on its object or a parent) if it has one, else its own.
        public Transform transform
        {
            get
            {
                if (m_Collider == null) return null;
                Rigidbody body = m_Collider.GetComponentInParent<Rigidbody>();
                return body != null ? body.transform : m_Collider.transform;
            }
        }
    }
}
