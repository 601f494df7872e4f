// Stand-in for UnityEngine.Gradient, GradientColorKey and GradientAlphaKey: colour ramps evaluated from their keys.
using System;

namespace UnityEngine
{
    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode { get; set; } = GradientMode.Blend;

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                Color rgb = Pick(n, i => m_ColorKeys[i].time, i => (Vector4)m_ColorKeys[i].color, time);
                c.r = rgb.r;
                c.g = rgb.g;
                c.b = rgb.b;
            }
            int m = m_AlphaKeys.Length;
            c.a = m > 0 ? Pick(m, i => m_AlphaKeys[i].time, i => new Vector4(m_AlphaKeys[i].alpha, 0f, 0f, 0f), time).x : 1f;
            return c;
        }

        private Vector4 Pick(int count, Func<int, float> timeOf, Func<int, Vector4> valueOf, float time)
        {
            if (time <= timeOf(0)) return valueOf(0);
            if (time >= timeOf(count - 1)) return valueOf(count - 1);
            int i = 1;
            while (i < count - 1 && timeOf(i) < time) i++;
            if (mode == GradientMode.Fixed) return valueOf(i);
            float t0 = timeOf(i - 1), t1 = timeOf(i);
            float s = t1 > t0 ? (time - t0) / (t1 - t0) : 1f;
            return Vector4.Lerp(valueOf(i - 1), valueOf(i), s);
        }

        public bool Equals(Gradient other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (mode != other.mode || m_ColorKeys.Length != other.m_ColorKeys.Length || m_AlphaKeys.Length != other.m_AlphaKeys.Length) return false;
            for (int i = 0; i < m_ColorKeys.Length; i++)
                if (!m_ColorKeys[i].Equals(other.m_ColorKeys[i])) return false;
            for (int i = 0; i < m_AlphaKeys.Length; i++)
                if (!m_AlphaKeys[i].Equals(other.m_AlphaKeys[i])) return false;
            return true;
        }

        public override bool Equals(object o) => o is Gradient g && Equals(g);
        public override int GetHashCode() => m_ColorKeys.Length * 31 + m_AlphaKeys.Length;
    }
}
