// Stand-in for UnityEngine.iOS (device generation), UnityEngine.Profiling and UnityEngine.Windows: not an iOS device; the others are only imported by the scripts.
namespace UnityEngine.iOS
{
    public enum DeviceGeneration
    {
        Unknown = 0,
        iPhoneX = 40,
    }

    public static class Device
    {
        public static DeviceGeneration generation { get { return DeviceGeneration.Unknown; } }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}

namespace UnityEngine.Windows
{
    public static class Crypto
    {
    }
}
