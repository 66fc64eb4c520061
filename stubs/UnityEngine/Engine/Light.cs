// Stand-in for UnityEngine.Light: a component that can be enabled or disabled; no lighting.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
    }
}
