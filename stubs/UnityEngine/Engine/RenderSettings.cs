// Stand-in for UnityEngine.RenderSettings: the scene's reflection settings as plain state.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Cubemap customReflection { get; set; }

        public static float reflectionIntensity { get; set; } = 1f;
    }
}
