// Stand-in for UnityEngine.Screen and SleepTimeout: a portrait phone screen (1080x1920) whose values the host may change.
namespace UnityEngine
{
    public static class Screen
    {
        static int s_Width = 1080, s_Height = 1920;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi = 420f;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static bool fullScreen = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            s_Width = 1080;
            s_Height = 1920;
            dpi = 420f;
            orientation = ScreenOrientation.Portrait;
            sleepTimeout = SleepTimeout.SystemSetting;
            fullScreen = true;
        }
    }

    public static class SleepTimeout
    {
        public const int SystemSetting = -2;
    }
}
