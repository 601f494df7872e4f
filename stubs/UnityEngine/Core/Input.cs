// Stand-in for UnityEngine.Input: keys are what the host sets through SimulateKeyDown; the mouse and touches stay at rest.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> s_Pending = new List<KeyValuePair<KeyCode, bool>>();
        static readonly List<KeyCode> s_ReleaseNext = new List<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        /// <summary>
        /// Reads only the keys set through SimulateKeyDown, counting from KeyCode.Mouse0, so the
        /// real mouse is never seen here; Unity reports the mouse buttons themselves.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        /// <summary>
        /// Always 0 in this stub; Unity gives the number of touches currently on the screen.
        /// </summary>
        public static int touchCount { get { return 0; } }

        #region Host side

        /// <summary>A tap of the key: down (and held) during the next frame, up the frame after.</summary>
        public static void SimulateKeyDown(KeyCode key)
        {
            s_Pending.Add(new KeyValuePair<KeyCode, bool>(key, true));
            s_ReleaseNext.Add(key);
        }

        internal static void BeginFrame()
        {
            foreach (KeyValuePair<KeyCode, bool> p in s_Pending)
            {
                if (p.Value) { if (s_Held.Add(p.Key)) s_Down.Add(p.Key); }
                else if (s_Held.Remove(p.Key)) s_Up.Add(p.Key);
            }
            s_Pending.Clear();
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (KeyCode k in s_ReleaseNext) s_Pending.Add(new KeyValuePair<KeyCode, bool>(k, false));
            s_ReleaseNext.Clear();
        }

        internal static void Reset()
        {
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_Pending.Clear();
            s_ReleaseNext.Clear();
        }

        #endregion
    }
}
