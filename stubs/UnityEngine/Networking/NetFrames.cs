// Stand-in helper for the network/bundle stand-ins: runs pending completions at the start of the next simulated frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class NetFrames
    {
        private static List<Action> s_Pending = new List<Action>();
        private static bool s_Hooked;

        /// <summary>Calls the action at the start of the next frame (before Update), as a request finishing "in one frame".</summary>
        internal static void NextFrame(Action action)
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                EngineHost.BeforeUpdate += Run;
                EngineHost.OnReset += () => s_Pending = new List<Action>();
            }
            s_Pending.Add(action);
        }

        private static void Run()
        {
            if (s_Pending.Count == 0) return;
            List<Action> due = s_Pending;
            s_Pending = new List<Action>();
            foreach (Action a in due) a();
        }

        /// <summary>Local path of a file:// (or plain absolute path) URL; null for any network URL.</summary>
        internal static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string p = url.Substring(7);
                if (p.StartsWith("/") && p.Length > 2 && p[2] == ':') p = p.Substring(1);
                return Uri.UnescapeDataString(p);
            }
            if (url.IndexOf("://", StringComparison.Ordinal) < 0 && System.IO.Path.IsPathRooted(url)) return url;
            return null;
        }

        /// <summary>Fetches a URL the only way possible here: local files are read, anything else fails: the game's servers can't be had.</summary>
        internal static byte[] Fetch(string url, out string error)
        {
            string path = LocalPath(url);
            if (path == null)
            {
                error = "Cannot connect to destination host: " + url;
                return null;
            }
            try
            {
                error = null;
                return System.IO.File.ReadAllBytes(path);
            }
            catch (Exception)
            {
                error = "Cannot open file: " + path;
                return null;
            }
        }
    }
}
