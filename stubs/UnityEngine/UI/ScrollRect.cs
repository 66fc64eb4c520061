// Stand-in for UnityEngine.UI.ScrollRect: a scroll view. Content is not laid out, so the normalized
// scroll positions are plain state and dragging moves nothing; the drag handlers exist to be
// forwarded to and overridden.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private float horizontalPosition = 0f;
        private float verticalPosition = 1f;

        public float horizontalNormalizedPosition
        {
            get { return horizontalPosition; }
            set { horizontalPosition = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return verticalPosition; }
            set { verticalPosition = value; }
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
