// Stand-in for UnityEngine.Input: keys, mouse and touches are what the host sets through the Simulate*/Set* methods.
using System;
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
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Touch[] s_Touches = new Touch[0];
        static Touch[] s_PendingTouches;

        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get; private set; }
        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool backButtonLeavesApp { get; set; }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static bool anyKey { get { return s_Held.Count > 0; } }
        public static bool anyKeyDown { get { return s_Down.Count > 0; } }

        public static float GetAxis(string axisName)
        {
            float v;
            return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        #region Host side

        /// <summary>A tap of the key: down (and held) during the next frame, up the frame after.</summary>
        public static void SimulateKeyDown(KeyCode key)
        {
            s_Pending.Add(new KeyValuePair<KeyCode, bool>(key, true));
            s_ReleaseNext.Add(key);
        }

        /// <summary>Presses (true) or releases (false) a key from the next frame on, until changed.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            s_Pending.Add(new KeyValuePair<KeyCode, bool>(key, pressed));
        }

        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        /// <summary>A click of a mouse button at a screen position, as SimulateKeyDown.</summary>
        public static void SimulateMouseClick(int button, Vector3 position)
        {
            mousePosition = position;
            SimulateKeyDown(KeyCode.Mouse0 + button);
        }

        /// <summary>The touches of the next frame (only that frame).</summary>
        public static void SetTouches(params Touch[] touches) { s_PendingTouches = touches ?? new Touch[0]; }

        public static void SetAcceleration(Vector3 value) { acceleration = value; }

        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        internal static void BeginFrame()
        {
            foreach (KeyValuePair<KeyCode, bool> p in s_Pending)
            {
                if (p.Value) { if (s_Held.Add(p.Key)) s_Down.Add(p.Key); }
                else if (s_Held.Remove(p.Key)) s_Up.Add(p.Key);
            }
            s_Pending.Clear();
            if (s_PendingTouches != null)
            {
                s_Touches = s_PendingTouches;
                s_PendingTouches = null;
            }
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_Touches = new Touch[0];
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
            s_Axes.Clear();
            s_Touches = new Touch[0];
            s_PendingTouches = null;
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
        }

        static KeyCode KeyFromName(string name)
        {
            string n = (name ?? "").Trim().ToLowerInvariant();
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
            }
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.StartsWith("[") && n.EndsWith("]") && n.Length == 3 && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            KeyCode k;
            if (Enum.TryParse(n.Replace(" ", ""), true, out k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        #endregion
    }
}
