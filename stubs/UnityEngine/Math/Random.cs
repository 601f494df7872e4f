// Stand-in for UnityEngine.Random: one deterministic, seedable xorshift128 generator (seeded with 0 at start and by EngineHost.Reset).
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            internal uint s0;
            internal uint s1;
            internal uint s2;
            internal uint s3;
        }

        private static State s_State = Seeded(0);

        private static State Seeded(int seed)
        {
            var st = new State { s0 = (uint)seed };
            st.s1 = st.s0 * 1812433253u + 1u;
            st.s2 = st.s1 * 1812433253u + 1u;
            st.s3 = st.s2 * 1812433253u + 1u;
            return st;
        }

        public static void InitState(int seed) { s_State = Seeded(seed); }

        /// <summary>Not in Unity: puts the generator back to a known seed (EngineHost.Reset calls it).</summary>
        public static void Reseed(int seed) { s_State = Seeded(seed); }

        public static State state { get => s_State; set => s_State = value; }

        private static uint NextUInt()
        {
            uint t = s_State.s0 ^ (s_State.s0 << 11);
            s_State.s0 = s_State.s1;
            s_State.s1 = s_State.s2;
            s_State.s2 = s_State.s3;
            s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
            return s_State.s3;
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => (NextUInt() & 0x7FFFFFu) / 8388607f;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + (long)(NextUInt() % (ulong)((long)maxExclusive - minInclusive)));
            return (int)(minInclusive - (long)(NextUInt() % (ulong)((long)minInclusive - maxExclusive)));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = insideUnitSphere;
                    float sq = p.sqrMagnitude;
                    if (sq > 1e-6f) return p / (float)Math.Sqrt(sq);
                }
            }
        }

        // Uniform random rotation (Shoemake's method).
        public static Quaternion rotation
        {
            get
            {
                double u1 = value, u2 = value * 2.0 * Math.PI, u3 = value * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }

        public static Quaternion rotationUniform => rotation;

        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax) => ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax)
            => ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
            => ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value);
            float s = Mathf.Lerp(saturationMin, saturationMax, value);
            float v = Mathf.Lerp(valueMin, valueMax, value);
            Color c = Color.HSVToRGB(h, s, v, true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
