// Stand-in for DOTween (DG.Tweening.Core, .Plugins.Options, .Plugins.Core.PathCore): the typed tweener and the option holders.
using System;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tweener that reads its start through `getter` when it starts and writes through `setter`.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue, endValue, changeValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        internal TweenPlug<T1, T2, TPlugOptions> plug;

        internal TweenerCore() { }

        internal override void Startup()
        {
            plug.Startup(this);
            // Speed-based: `duration` was given in units a second.
            if (isSpeedBased) duration = duration > 0f ? Math.Abs(plug.Distance(this)) / duration : 0f;
        }

        internal override void ApplyValue(float eased, int incrementalLoops) => plug.Apply(this, eased, incrementalLoops);
    }

    /// <summary>How one kind of tween reads its start, measures its distance and writes its value.</summary>
    internal abstract class TweenPlug<T1, T2, TO> where TO : struct
    {
        internal abstract void Startup(TweenerCore<T1, T2, TO> t);
        internal abstract void Apply(TweenerCore<T1, T2, TO> t, float e, int loops);
        internal abstract float Distance(TweenerCore<T1, T2, TO> t);
    }

    /// <summary>start + change * eased, for values with + and *.</summary>
    internal abstract class LinearPlug<T, TO> : TweenPlug<T, T, TO> where TO : struct
    {
        protected abstract T Add(T a, T b);
        protected abstract T Sub(T a, T b);
        protected abstract T Mul(T a, float f);
        protected virtual T Constrain(TweenerCore<T, T, TO> t, T end) => end;
        protected virtual void Write(TweenerCore<T, T, TO> t, T value) => t.setter(value);

        internal override void Startup(TweenerCore<T, T, TO> t)
        {
            t.startValue = t.getter();
            if (t.isRelative) t.endValue = Add(t.startValue, t.endValue);
            t.endValue = Constrain(t, t.endValue);
            t.changeValue = Sub(t.endValue, t.startValue);
        }

        internal override void Apply(TweenerCore<T, T, TO> t, float e, int loops)
            => Write(t, Add(t.startValue, Mul(t.changeValue, e + loops)));
    }

    internal sealed class FloatPlug : LinearPlug<float, FloatOptions>
    {
        protected override float Add(float a, float b) => a + b;
        protected override float Sub(float a, float b) => a - b;
        protected override float Mul(float a, float f) => a * f;
        protected override void Write(TweenerCore<float, float, FloatOptions> t, float v)
            => t.setter(t.plugOptions.snapping ? (float)Math.Round(v) : v);
        internal override float Distance(TweenerCore<float, float, FloatOptions> t) => t.changeValue;
    }

    internal sealed class Vector3Plug : LinearPlug<Vector3, VectorOptions>
    {
        protected override Vector3 Add(Vector3 a, Vector3 b) => a + b;
        protected override Vector3 Sub(Vector3 a, Vector3 b) => a - b;
        protected override Vector3 Mul(Vector3 a, float f) => a * f;
        internal override float Distance(TweenerCore<Vector3, Vector3, VectorOptions> t) => t.changeValue.magnitude;

        // An axis-constrained tween keeps the other axes where they start (and leaves them to other tweens).
        protected override Vector3 Constrain(TweenerCore<Vector3, Vector3, VectorOptions> t, Vector3 end)
        {
            AxisConstraint axis = t.plugOptions.axisConstraint;
            if (axis == AxisConstraint.None) return end;
            Vector3 s = t.startValue;
            return new Vector3(axis == AxisConstraint.X ? end.x : s.x, axis == AxisConstraint.Y ? end.y : s.y, axis == AxisConstraint.Z ? end.z : s.z);
        }

        protected override void Write(TweenerCore<Vector3, Vector3, VectorOptions> t, Vector3 v)
        {
            if (t.plugOptions.snapping) v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            AxisConstraint axis = t.plugOptions.axisConstraint;
            if (axis != AxisConstraint.None)
            {
                Vector3 cur = t.getter();
                if (axis == AxisConstraint.X) cur.x = v.x;
                else if (axis == AxisConstraint.Y) cur.y = v.y;
                else if (axis == AxisConstraint.Z) cur.z = v.z;
                v = cur;
            }
            t.setter(v);
        }
    }

    internal sealed class ColorPlug : LinearPlug<Color, ColorOptions>
    {
        protected override Color Add(Color a, Color b) => a + b;
        protected override Color Sub(Color a, Color b) => a - b;
        protected override Color Mul(Color a, float f) => a * f;
        internal override float Distance(TweenerCore<Color, Color, ColorOptions> t) => t.changeValue.a;

        protected override Color Constrain(TweenerCore<Color, Color, ColorOptions> t, Color end)
            => t.plugOptions.alphaOnly ? new Color(t.startValue.r, t.startValue.g, t.startValue.b, end.a) : end;

        protected override void Write(TweenerCore<Color, Color, ColorOptions> t, Color v)
        {
            if (t.plugOptions.alphaOnly) { Color cur = t.getter(); cur.a = v.a; v = cur; }
            t.setter(v);
        }
    }

    /// <summary>Rotation given as euler angles (DORotate, DOLocalRotate, DOLookAt).</summary>
    internal sealed class EulerPlug : TweenPlug<Quaternion, Vector3, QuaternionOptions>
    {
        Quaternion startRotation;
        internal Func<Vector3> endAtStartup; // DOLookAt: the end is found when the tween starts

        internal override void Startup(TweenerCore<Quaternion, Vector3, QuaternionOptions> t)
        {
            startRotation = t.getter();
            t.startValue = startRotation.eulerAngles;
            if (endAtStartup != null) t.endValue = endAtStartup();
            switch (t.plugOptions.rotateMode)
            {
                case RotateMode.Fast:
                    Vector3 d = t.endValue - t.startValue;
                    t.changeValue = new Vector3(Wrap(d.x), Wrap(d.y), Wrap(d.z));
                    break;
                case RotateMode.FastBeyond360:
                    t.changeValue = t.isRelative ? t.endValue : t.endValue - t.startValue;
                    break;
                default:
                    t.changeValue = t.endValue;
                    break;
            }
        }

        static float Wrap(float angle)
        {
            angle %= 360f;
            if (angle > 180f) angle -= 360f;
            else if (angle < -180f) angle += 360f;
            return angle;
        }

        internal override void Apply(TweenerCore<Quaternion, Vector3, QuaternionOptions> t, float e, int loops)
        {
            Vector3 step = t.changeValue * (e + loops);
            switch (t.plugOptions.rotateMode)
            {
                case RotateMode.LocalAxisAdd: t.setter(startRotation * Quaternion.Euler(step)); break;
                case RotateMode.WorldAxisAdd: t.setter(Quaternion.Euler(step) * startRotation); break;
                default: t.setter(Quaternion.Euler(t.startValue + step)); break;
            }
        }

        internal override float Distance(TweenerCore<Quaternion, Vector3, QuaternionOptions> t) => t.changeValue.magnitude;
    }

    /// <summary>Rotation between two quaternions (DORotateQuaternion).</summary>
    internal sealed class QuaternionPlug : TweenPlug<Quaternion, Quaternion, NoOptions>
    {
        internal override void Startup(TweenerCore<Quaternion, Quaternion, NoOptions> t) => t.startValue = t.getter();

        internal override void Apply(TweenerCore<Quaternion, Quaternion, NoOptions> t, float e, int loops)
            => t.setter(Quaternion.SlerpUnclamped(t.startValue, t.endValue, e));

        internal override float Distance(TweenerCore<Quaternion, Quaternion, NoOptions> t) => Quaternion.Angle(t.startValue, t.endValue);
    }

    /// <summary>A move along waypoints that starts at the current position (DOPath).</summary>
    internal sealed class PathPlug : TweenPlug<Vector3, Path, PathOptions>
    {
        internal override void Startup(TweenerCore<Vector3, Path, PathOptions> t)
        {
            t.endValue.Build(t.getter());
            t.startValue = t.changeValue = t.endValue;
        }

        internal override void Apply(TweenerCore<Vector3, Path, PathOptions> t, float e, int loops)
            => t.setter(t.endValue.PointAt(e));

        internal override float Distance(TweenerCore<Vector3, Path, PathOptions> t) => t.endValue.length;
    }

    /// <summary>A shake: random offsets around the start, smaller towards the end when fading out, back at the start at the end.</summary>
    internal sealed class ShakePlug : TweenPlug<Vector3, Vector3[], Vector3ArrayOptions>
    {
        internal float strength, randomness;
        internal int vibrato;
        internal bool fadeOut, snapping;
        Vector3 origin;

        internal override void Startup(TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> t)
        {
            origin = t.getter();
            int n = Math.Max(2, (int)(vibrato * t.duration));
            var offsets = new Vector3[n + 1];
            Vector3 dir = UnityEngine.Random.onUnitSphere;
            for (int i = 1; i < n; i++)
            {
                float size = fadeOut ? strength * (n - i) / n : strength;
                // Each step turns away from the last by up to `randomness` degrees, then flips side.
                Vector3 turn = UnityEngine.Random.onUnitSphere * (Mathf.Clamp(randomness, 0f, 180f) / 180f);
                dir = (-dir + turn).normalized;
                if (dir == Vector3.zero) dir = UnityEngine.Random.onUnitSphere;
                offsets[i] = dir * size;
            }
            t.startValue = t.endValue = offsets;
        }

        internal override void Apply(TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> t, float e, int loops)
        {
            Vector3[] p = t.startValue;
            int last = p.Length - 1;
            float f = Mathf.Clamp01(e) * last;
            int i = Math.Min((int)f, last - 1);
            Vector3 v = origin + Vector3.LerpUnclamped(p[i], p[i + 1], f - i);
            if (snapping) v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            t.setter(v);
        }

        internal override float Distance(TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> t) => t.duration;
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }

    public struct FloatOptions { public bool snapping; }

    public struct VectorOptions { public AxisConstraint axisConstraint; public bool snapping; }

    public struct ColorOptions { public bool alphaOnly; }

    public struct QuaternionOptions { public RotateMode rotateMode; }

    public struct PathOptions { public PathMode mode; }

    public struct Vector3ArrayOptions { }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>Waypoints joined linearly or by a Catmull-Rom spline, walked at constant speed.</summary>
    public class Path
    {
        public PathType type;
        public int subdivisionsXSegment;
        public Vector3[] wps;
        public float length;
        Vector3[] samples;
        float[] sampleDistances;

        public Path(PathType type, Vector3[] waypoints, int subdivisionsXSegment)
        {
            this.type = type;
            this.subdivisionsXSegment = Math.Max(1, subdivisionsXSegment);
            wps = waypoints ?? new Vector3[0];
        }

        /// <summary>Puts `start` before the waypoints and measures the path.</summary>
        internal void Build(Vector3 start)
        {
            var pts = new Vector3[wps.Length + 1];
            pts[0] = start;
            Array.Copy(wps, 0, pts, 1, wps.Length);
            int subdivisions = type == PathType.Linear ? 1 : subdivisionsXSegment;
            int segments = pts.Length - 1;
            samples = new Vector3[segments * subdivisions + 1];
            sampleDistances = new float[samples.Length];
            samples[0] = start;
            int k = 1;
            for (int s = 0; s < segments; s++)
            {
                Vector3 p0 = pts[Math.Max(s - 1, 0)], p1 = pts[s], p2 = pts[s + 1], p3 = pts[Math.Min(s + 2, segments)];
                for (int j = 1; j <= subdivisions; j++, k++)
                {
                    float u = (float)j / subdivisions;
                    samples[k] = type == PathType.Linear ? p2 : CatmullRom(p0, p1, p2, p3, u);
                    sampleDistances[k] = sampleDistances[k - 1] + Vector3.Distance(samples[k - 1], samples[k]);
                }
            }
            length = sampleDistances[samples.Length - 1];
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float u)
        {
            float u2 = u * u, u3 = u2 * u;
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }

        /// <summary>The point at a fraction (0..1) of the path's length.</summary>
        internal Vector3 PointAt(float fraction)
        {
            if (samples == null || samples.Length == 1 || length <= 0f) return samples == null ? Vector3.zero : samples[samples.Length - 1];
            float d = Mathf.Clamp01(fraction) * length;
            int i = Array.BinarySearch(sampleDistances, d);
            if (i >= 0) return samples[i];
            i = ~i;
            if (i >= samples.Length) return samples[samples.Length - 1];
            float seg = sampleDistances[i] - sampleDistances[i - 1];
            return Vector3.Lerp(samples[i - 1], samples[i], seg > 0f ? (d - sampleDistances[i - 1]) / seg : 1f);
        }
    }
}
