// Stand-in for UnityEngine.Light: a component that keeps its settings; no lighting.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }
}
