// Stand-in for UnityEngine.Transform: the hierarchy (parent, children, siblings) and real
// local/world maths (position, rotation, scale, matrices, directions).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        // The local position as kept; a RectTransform keeps its anchoredPosition and works it out.
        internal virtual Vector3 LocalPositionValue { get; set; }
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();

        protected Transform() { }

        public Vector3 localPosition { get { return LocalPositionValue; } set { LocalPositionValue = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return (object)m_Parent == null ? LocalPositionValue : m_Parent.TransformPoint(LocalPositionValue); }
            set { LocalPositionValue = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        // Like Unity, an approximation that ignores skew from rotated, non-uniformly scaled parents.
        public Vector3 lossyScale => (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        /// <summary>
        /// This stub has only a getter. Unity's forward and right can also be set to turn the
        /// transform.
        /// </summary>
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Vector3 right => rotation * Vector3.right;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(LocalPositionValue, m_LocalRotation, m_LocalScale);
                return (object)m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = m_LocalRotation * Vector3.Scale(m_LocalScale, position) + LocalPositionValue;
            return (object)m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = (object)m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
            p = Quaternion.Inverse(m_LocalRotation) * (p - LocalPositionValue);
            return new Vector3(SafeDivide(p.x, m_LocalScale.x), SafeDivide(p.y, m_LocalScale.y), SafeDivide(p.z, m_LocalScale.z));
        }

        static float SafeDivide(float value, float divisor) => divisor == 0f ? 0f : value / divisor;

        public void Rotate(Vector3 axis, float angle)
        {
            m_LocalRotation = Quaternion.Normalize(m_LocalRotation * Quaternion.AngleAxis(angle, axis));
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            Vector3 worldPos = position;
            position = point + q * (worldPos - point);
            rotation = Quaternion.Normalize(q * rotation);
        }

        // Hierarchy

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public int childCount => m_Children.Count;

        public Transform GetChild(int index)
        {
            // This stub throws ArgumentOutOfRangeException, while Unity throws UnityException with
            // this message, so a catch written for one type will not catch the other.
            if (index < 0 || index >= m_Children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return m_Children[index];
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == this) return;
            if ((object)p != null && p.IsChildOf(this)) return;
            if ((object)m_Parent == (object)p) return;

            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;

            Lifecycle.ChangeHierarchy(m_GameObject, () =>
            {
                SetParentRaw(p);
                if (worldPositionStays)
                {
                    position = worldPos;
                    rotation = worldRot;
                    if ((object)m_Parent == null) m_LocalScale = worldScale;
                    else
                    {
                        Vector3 ps = m_Parent.lossyScale;
                        m_LocalScale = new Vector3(SafeDivide(worldScale.x, ps.x), SafeDivide(worldScale.y, ps.y), SafeDivide(worldScale.z, ps.z));
                    }
                }
            });
        }

        // Re-links the hierarchy with no lifecycle calls and no change of the local values.
        internal void SetParentRaw(Transform p)
        {
            if ((object)m_Parent != null) RemoveReference(m_Parent.m_Children, this);
            m_Parent = p;
            if ((object)p != null) p.m_Children.Add(this);
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; (object)t != null; t = t.m_Parent)
                if ((object)t == p) return true;
            return false;
        }

        /// <summary>
        /// Unity's SetSiblingIndex is public, but this one is private. For a root object it does
        /// nothing here, whereas Unity reorders root objects within the scene.
        /// </summary>
        void SetSiblingIndex(int index)
        {
            if ((object)m_Parent == null) return;
            List<Transform> siblings = m_Parent.m_Children;
            RemoveReference(siblings, this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // Enumerates a snapshot of the direct children, so children may be destroyed or moved in the loop.
        public IEnumerator GetEnumerator() => new List<Transform>(m_Children).GetEnumerator();

        internal virtual void CopyFrom(Transform source)
        {
            LocalPositionValue = source.LocalPositionValue;
            m_LocalRotation = source.m_LocalRotation;
            m_LocalScale = source.m_LocalScale;
        }
    }
}
