// Stand-in for UnityEngine.ReflectionProbe: resolution and intensity as state; rendering is a no-op.
namespace UnityEngine
{
    public sealed class ReflectionProbe : Behaviour
    {
        [SerializeField] int m_Resolution = 128;
        [SerializeField] float m_Intensity = 1f;

        public int resolution { get => m_Resolution; set => m_Resolution = value; }

        public float intensity { get => m_Intensity; set => m_Intensity = value; }

        public int RenderProbe(RenderTexture targetTexture = null)
        {
            return 0;
        }
    }
}
