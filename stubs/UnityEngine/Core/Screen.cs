// Stand-in for UnityEngine.Screen: the display size (a portrait phone unless SetResolution is called).

namespace UnityEngine
{
    public static class Screen
    {
        static int s_Width = 1080;
        static int s_Height = 1920;

        public static int width => s_Width;

        public static int height => s_Height;

        public static float dpi => 440f;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
        }
    }
}
