// Stand-in for UnityEngine.UI.LayoutGroup: base of the layout groups, with the protected API that
// custom groups build on. The layout system never runs, so nothing calls the layout passes; when a
// subclass runs them itself, rectChildren, the recorded minimum size and child placement work.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        private List<RectTransform> children;
        private Vector2 totalMinSize;

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }

        public TextAnchor childAlignment
        {
            get { return m_ChildAlignment; }
            set { m_ChildAlignment = value; }
        }

        protected RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // The active RectTransform children, gathered by CalculateLayoutInputHorizontal.
        protected List<RectTransform> rectChildren
        {
            get { return children ?? (children = new List<RectTransform>()); }
        }

        public virtual float minWidth
        {
            get { return totalMinSize.x; }
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
            rectChildren.Clear();
            foreach (Transform child in rectTransform)
            {
                RectTransform rect = child as RectTransform;
                if (rect != null && rect.gameObject.activeInHierarchy)
                {
                    rectChildren.Add(rect);
                }
            }
        }

        public abstract void CalculateLayoutInputVertical();

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        // Records the group's minimum size along an axis (0 = horizontal, 1 = vertical).
        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            if (axis == 0)
            {
                totalMinSize.x = totalMin;
            }
            else
            {
                totalMinSize.y = totalMin;
            }
        }

        // Places a child at `pos` from the left (axis 0) or top (axis 1) edge with the given size,
        // anchoring it to that edge.
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null)
            {
                return;
            }
            Vector2 anchorMin = rect.anchorMin;
            Vector2 anchorMax = rect.anchorMax;
            Vector2 sizeDelta = rect.sizeDelta;
            Vector2 anchored = rect.anchoredPosition;
            if (axis == 0)
            {
                anchorMin.x = 0f;
                anchorMax.x = 0f;
                sizeDelta.x = size;
                anchored.x = pos + size * rect.pivot.x;
            }
            else
            {
                anchorMin.y = 1f;
                anchorMax.y = 1f;
                sizeDelta.y = size;
                anchored.y = -pos - size * (1f - rect.pivot.y);
            }
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
            rect.sizeDelta = sizeDelta;
            rect.anchoredPosition = anchored;
        }
    }
}
