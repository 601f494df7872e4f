// Stand-in for UnityEngine.Application: paths, platform facts of a phone on a Wi-Fi network (the game's servers still
// can't be had: see Networking/), URLs and Quit recorded for the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string s_PersistentDataPath;

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        /// <summary>Every URL the game asked to open, in order (for tests and the player).</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    s_PersistentDataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "match3-player", "persistent") : env;
                }
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            // Unity's persistentDataPath is read-only; this stub lets it be set, and reloads
            // PlayerPrefs whenever it is.
            set { s_PersistentDataPath = value; PlayerPrefs.Reload(); }
        }

        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isConsolePlatform { get { return false; } }
        public static bool isWebPlayer { get { return false; } }
        public static string absoluteURL { get { return ""; } }
        public static string version = "1.0.0";
        public static int targetFrameRate = -1;
        public static bool runInBackground;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Only records the URL, where Unity opens it on the device.
        /// </summary>
        public static void OpenURL(string url) { OpenedURLs.Add(url); }

        /// <summary>
        /// Only sets the host's flag, where Unity closes the running player.
        /// </summary>
        public static void Quit() { EngineHost.QuitRequested = true; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void RaiseQuitting() { quitting?.Invoke(); }

        internal static void ResetState()
        {
            OpenedURLs.Clear();
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Screen.Reset();
        }
    }
}
