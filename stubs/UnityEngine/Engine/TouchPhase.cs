// Stand-in for UnityEngine.TouchPhase: the phases src reads, with Unity's values.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3,
    }
}
