// Stand-in for UnityEngine.SystemInfo: facts of this machine presented as a handheld device without graphics.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        static string s_Id;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id == null)
                {
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    s_Id = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return s_Id;
            }
        }

        public static string deviceModel { get { return "Stand-in Handheld"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static bool supportsVibration { get { return false; } }
    }
}
