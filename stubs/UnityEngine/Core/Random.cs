// Stand-in for UnityEngine.Random: pseudo-random numbers.

namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();

        // Inclusive of both ends, as Unity's float overload.
        public static float Range(float min, float max) => min + (float)s_Random.NextDouble() * (max - min);
    }
}
