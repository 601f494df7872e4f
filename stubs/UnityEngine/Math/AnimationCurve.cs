// Stand-in for UnityEngine.AnimationCurve and Keyframe: keyed curves evaluated by cubic Hermite interpolation of the key tangents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WeightedMode { None = 0, In = 1, Out = 2, Both = 3 }

    [Serializable]
    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public float inWeight { get; set; }
        public float outWeight { get; set; }
        public WeightedMode weightedMode { get; set; }

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
            : this(time, value, inTangent, outTangent, 1f / 3f, 1f / 3f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent, float inWeight, float outWeight)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
            this.inWeight = inWeight;
            this.outWeight = outWeight;
            weightedMode = WeightedMode.None;
        }
    }

    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        private readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set
            {
                m_Keys.Clear();
                if (value != null) m_Keys.AddRange(value);
                m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length => m_Keys.Count;

        public Keyframe this[int index] => m_Keys[index];

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
            => new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));

        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0) SmoothTangents(index, 0f);
            return index;
        }

        public int AddKey(Keyframe key)
        {
            for (int i = 0; i < m_Keys.Count; i++)
                if (m_Keys[i].time == key.time) return -1;
            int at = 0;
            while (at < m_Keys.Count && m_Keys[at].time < key.time) at++;
            m_Keys.Insert(at, key);
            return at;
        }

        public int MoveKey(int index, Keyframe key)
        {
            m_Keys.RemoveAt(index);
            int at = AddKey(key);
            return at;
        }

        public void RemoveKey(int index) { m_Keys.RemoveAt(index); }

        public void SmoothTangents(int index, float weight)
        {
            Keyframe k = m_Keys[index];
            float tangent = 0f;
            if (index > 0 && index < m_Keys.Count - 1)
            {
                Keyframe p = m_Keys[index - 1], n = m_Keys[index + 1];
                tangent = (n.value - p.value) / (n.time - p.time);
            }
            k.inTangent = tangent;
            k.outTangent = tangent;
            m_Keys[index] = k;
        }

        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0) return 0f;
            if (count == 1) return m_Keys[0].value;
            float first = m_Keys[0].time, last = m_Keys[count - 1].time;
            float span = last - first;
            if (time < first) time = Wrap(time, first, span, preWrapMode);
            else if (time > last) time = Wrap(time, first, span, postWrapMode);
            if (time <= first) return m_Keys[0].value;
            if (time >= last) return m_Keys[count - 1].value;

            int i = 1;
            while (i < count - 1 && m_Keys[i].time < time) i++;
            Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float s = (time - k0.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * m1;
        }

        private static float Wrap(float time, float start, float span, WrapMode mode)
        {
            if (span <= 0f) return start;
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, span);
            if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, span);
            return time;
        }

        public bool Equals(AnimationCurve other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (other.m_Keys.Count != m_Keys.Count || other.preWrapMode != preWrapMode || other.postWrapMode != postWrapMode) return false;
            for (int i = 0; i < m_Keys.Count; i++)
                if (!m_Keys[i].Equals(other.m_Keys[i])) return false;
            return true;
        }

        public override bool Equals(object o) => o is AnimationCurve c && Equals(c);
        public override int GetHashCode() => m_Keys.Count;
    }
}
