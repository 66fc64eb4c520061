// Stand-in for UnityEngine.RectTransform: a Transform with a UI rectangle. Layout is not computed:
// the size is sizeDelta plus the span between the anchors of the parent rectangle (so a rectangle
// stretched over its parent, anchors 0 to 1, is the parent's size plus sizeDelta). As in Unity the
// anchoredPosition is kept: the local position is the anchor reference point (the point between the
// anchors that the pivot names, in the parent's rectangle) plus anchoredPosition, so it follows the pivot.

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        Vector3 m_AnchoredPosition = Vector3.zero;

        RectTransform() { }

        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta;
                RectTransform parentRect = parent as RectTransform;
                if (parentRect != null && m_AnchorMin != m_AnchorMax)
                {
                    size += Vector2.Scale(m_AnchorMax - m_AnchorMin, parentRect.rect.size);
                }
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        Vector3 AnchorReferencePoint
        {
            get
            {
                RectTransform parentRect = parent as RectTransform;
                if (parentRect == null) return Vector3.zero;
                Rect r = parentRect.rect;
                Vector2 anchor = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
                return new Vector3(r.x + anchor.x * r.width, r.y + anchor.y * r.height, 0f);
            }
        }

        internal override Vector3 LocalPositionValue
        {
            get { return AnchorReferencePoint + m_AnchoredPosition; }
            set { m_AnchoredPosition = value - AnchorReferencePoint; }
        }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_AnchoredPosition.x, m_AnchoredPosition.y); }
            set { m_AnchoredPosition = new Vector3(value.x, value.y, m_AnchoredPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 s = m_SizeDelta;
            // Unlike Unity, this stub writes the size straight into sizeDelta. Unity subtracts the
            // parent's size times the anchor span on that axis, so the rect comes out at exactly
            // the given size. Here, with anchors spread on the axis, the rect is larger by that
            // span. For example, anchors 0 to 1 under a 200-wide parent, given size 50, give a
            // 250-wide rect here but a 50-wide rect in Unity.
            s[(int)axis] = size;
            m_SizeDelta = s;
        }

        // Corners in world space: bottom-left, top-left, top-right, bottom-right.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            Matrix4x4 m = localToWorldMatrix;
            for (int i = 0; i < 4; i++) fourCornersArray[i] = m.MultiplyPoint(fourCornersArray[i]);
        }

        void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            float right = r.x + r.width, top = r.y + r.height;
            fourCornersArray[0] = new Vector3(r.x, r.y, 0f);
            fourCornersArray[1] = new Vector3(r.x, top, 0f);
            fourCornersArray[2] = new Vector3(right, top, 0f);
            fourCornersArray[3] = new Vector3(right, r.y, 0f);
        }

        internal override void CopyFrom(Transform source)
        {
            base.CopyFrom(source);
            RectTransform rt = source as RectTransform;
            if ((object)rt == null) return;
            m_AnchorMin = rt.m_AnchorMin;
            m_AnchorMax = rt.m_AnchorMax;
            m_SizeDelta = rt.m_SizeDelta;
            m_Pivot = rt.m_Pivot;
            m_AnchoredPosition = rt.m_AnchoredPosition;
        }
    }
}
