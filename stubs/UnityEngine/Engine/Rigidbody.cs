// Stand-in for UnityEngine.Rigidbody: no simulation; it marks the object whose colliders, its own and
// its children's, report it as the transform that a ray hits (RaycastHit.transform).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
    }
}
