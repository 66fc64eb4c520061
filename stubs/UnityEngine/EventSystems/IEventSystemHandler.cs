// Stand-in for UnityEngine.EventSystems.IEventSystemHandler: marker base of the event handler interfaces.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
