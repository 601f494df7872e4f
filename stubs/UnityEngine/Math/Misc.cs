// Stand-in for UnityEngine.ColorUtility, Resolution and Touch: HTML colour strings and plain input/screen records.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        private static readonly string[] s_Names = { "red", "cyan", "blue", "darkblue", "lightblue", "purple", "yellow", "lime", "fuchsia", "white", "silver", "grey", "gray", "black", "orange", "brown", "maroon", "green", "olive", "navy", "teal", "aqua", "magenta" };
        private static readonly uint[] s_Values = { 0xFF0000, 0x00FFFF, 0x0000FF, 0x0000A0, 0xADD8E6, 0x800080, 0xFFFF00, 0x00FF00, 0xFF00FF, 0xFFFFFF, 0xC0C0C0, 0x808080, 0x808080, 0x000000, 0xFFA500, 0xA52A2A, 0x800000, 0x008000, 0x808000, 0x000080, 0x008080, 0x00FFFF, 0xFF00FF };

        // Accepts #RGB, #RGBA, #RRGGBB, #RRGGBBAA and the HTML colour names Unity knows.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString)) return false;
            if (htmlString[0] != '#')
            {
                int i = Array.IndexOf(s_Names, htmlString.ToLowerInvariant());
                if (i < 0) return false;
                uint v = s_Values[i];
                color = new Color32((byte)(v >> 16), (byte)(v >> 8), (byte)v, 255);
                return true;
            }
            string hex = htmlString.Substring(1);
            if (!uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint n)) return false;
            switch (hex.Length)
            {
                case 3: color = new Color32(Dup(n >> 8), Dup(n >> 4), Dup(n), 255); return true;
                case 4: color = new Color32(Dup(n >> 12), Dup(n >> 8), Dup(n >> 4), Dup(n)); return true;
                case 6: color = new Color32((byte)(n >> 16), (byte)(n >> 8), (byte)n, 255); return true;
                case 8: color = new Color32((byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n); return true;
                default: return false;
            }
        }

        private static byte Dup(uint nibble) => (byte)((nibble & 0xF) * 17);

        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
        }

        public static string ToHtmlStringRGBA(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }
        public float altitudeAngle { get; set; }
        public float azimuthAngle { get; set; }
    }
}
