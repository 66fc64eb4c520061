// Stand-in for UnityEngine.Time: simulated time; each HOST PlayerLoop frame lasts 1/30 s.

namespace UnityEngine
{
    public static class Time
    {
        static float s_Time;
        static int s_FrameCount;

        public static float time => s_Time;

        /// <summary>
        /// This is a fixed value here, where Unity reports the measured length of the previous
        /// frame.
        /// </summary>
        public static float deltaTime => 1f / 30f;

        public static int frameCount => s_FrameCount;

        internal static void Advance()
        {
            s_FrameCount++;
            s_Time = s_FrameCount * deltaTime;
        }

        internal static void ResetTime()
        {
            s_Time = 0f;
            s_FrameCount = 0;
        }
    }
}
