// Stand-in for UnityEngine.EventSystems.IInitializePotentialDragHandler: receives the press that may start a drag.
namespace UnityEngine.EventSystems
{
    public interface IInitializePotentialDragHandler : IEventSystemHandler
    {
        void OnInitializePotentialDrag(PointerEventData eventData);
    }
}
