// Stand-in for UnityEngine.EventSystems.PointerEventData: the pointer state handed to the handlers.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        /// <summary>
        /// Ignores the event system here; Unity keeps it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }

        // Current pointer position in screen pixels.
        public Vector2 position { get; set; }

        // Where the press began.
        public Vector2 pressPosition { get; set; }

        // Movement since the last event.
        public Vector2 delta { get; set; }

        // The object being dragged, if any.
        public GameObject pointerDrag { get; set; }
    }
}
