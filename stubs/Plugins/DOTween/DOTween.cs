// Stand-in for DOTween (DG.Tweening): the DOTween statics and the settings/control extension methods.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>
        /// In DOTween this setting filters which of the library's messages reach the log, but
        /// nothing in this stub reads it, so the safe-mode warnings in Tween are logged whatever it
        /// holds.
        /// </summary>
        public static LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static LoopType defaultLoopType = LoopType.Restart;
        public static bool defaultAutoKill = true;

        internal static void ResetDefaults()
        {
            logBehaviour = LogBehaviour.ErrorsOnly;
            defaultEaseType = Ease.OutQuad;
            defaultLoopType = LoopType.Restart;
            defaultAutoKill = true;
        }

        internal static TweenerCore<T1, T2, TO> Make<T1, T2, TO>(TweenPlug<T1, T2, TO> plug, DOGetter<T1> getter, DOSetter<T1> setter,
            T2 endValue, float duration, object target = null) where TO : struct
        {
            var t = new TweenerCore<T1, T2, TO> { plug = plug, getter = getter, setter = setter, endValue = endValue, duration = duration, target = target };
            TweenRunner.Add(t);
            return t;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Make(new FloatPlug(), getter, setter, endValue, duration);

        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenRunner.Add(s);
            return s;
        }

        /// <summary>Kills the running tweens whose target or id is `targetOrId`; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenRunner.Snapshot())
                if (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)) { t.Kill(complete); n++; }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) { t.easeType = ease; t.easeCurve = null; }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null) t.easeCurve = animCurve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.startupDone) t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && !t.startupDone) t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && !t.startupDone) t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
        {
            if (t != null && !t.startupDone && !(t is Sequence)) t.isSpeedBased = isSpeedBased;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) => s?.AddTween(s.End, t);
        public static Sequence Join(this Sequence s, Tween t) => s?.AddTween(s.LastTweenStart, t);
    }

    /// <summary>Controls of a running tween. Tweens nested in a sequence are driven by the sequence only.</summary>
    public static class TweenExtensions
    {
        static bool Controllable(Tween t) => t != null && t.active && t.sequenceParent == null;

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!Controllable(t)) return;
            if (complete) t.Complete();
            t.KillNow(false);
        }

        public static void Complete(this Tween t)
        {
            if (!Controllable(t) || t.loops < 0) return;
            t.GotoTime(t.FullDuration);
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (Controllable(t) && !t.isPlaying && !t.isComplete)
            {
                t.isPlaying = true;
                if (t.playedOnce) Tween.Fire(t.onPlay);
            }
            return t;
        }

        /// <summary>Back to the start values, paused.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (!Controllable(t)) return;
            float keptDelay = includeDelay ? 0f : t.elapsedDelay;
            t.RewindNow();
            t.elapsedDelay = keptDelay;
            t.isPlaying = false;
        }

        /// <summary>The duration; a speed-based tween knows it once it has started.</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
            => t == null ? 0f : includeLoops ? t.FullDuration : t.duration;
    }
}
