// Stand-in for UnityEngine.ReflectionProbe: resolution and intensity as state; rendering is a no-op.
namespace UnityEngine
{
    public sealed class ReflectionProbe : Behaviour
    {
        public int resolution { get; set; } = 128;

        public float intensity { get; set; } = 1f;

        public int RenderProbe(RenderTexture targetTexture = null)
        {
            return 0;
        }
    }
}
