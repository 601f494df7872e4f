// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence; tweens run on the engine stand-in's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>A tween or sequence: delay, then `loops` loops of `duration` seconds, eased, with callbacks.</summary>
    public abstract class Tween
    {
        internal const float Epsilon = 0.00001f;

        public object id;
        public object target;
        public float timeScale = 1f;

        internal TweenCallback onStart, onPlay, onUpdate, onStepComplete, onComplete, onKill;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType = DOTween.defaultLoopType;
        internal Ease easeType = DOTween.defaultEaseType;
        internal AnimationCurve easeCurve;
        internal bool isSpeedBased, isRelative, isIndependentUpdate, autoKill = DOTween.defaultAutoKill;
        internal bool active = true, isPlaying = true, startupDone, playedOnce, isComplete;
        internal Sequence sequenceParent;
        internal float elapsedDelay;
        internal int loopIndex;     // the loop being played
        internal float position;    // time inside that loop
        internal float seqLocal;    // time inside the parent sequence's slot (delay included)
        internal bool seqReached;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1);
        internal float ElapsedTime => loopIndex * duration + position;
        internal bool TargetDestroyed => target is UnityEngine.Object o && o == null;

        internal abstract void Startup();
        internal abstract void Apply();

        /// <summary>One frame of a tween that is not inside a sequence.</summary>
        internal void Tick(float dt)
        {
            if (!active || !isPlaying) return;
            if (TargetDestroyed) { KillNow(true); return; } // safe mode: a destroyed target ends its tween silently
            dt *= timeScale;
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            GotoTime(ElapsedTime + dt);
        }

        /// <summary>Moves to `to` seconds after the delay (loops included), firing the callbacks on the way.</summary>
        internal void GotoTime(float to)
        {
            if (!active) return;
            if (!startupDone)
            {
                startupDone = true;
                if (!Guarded(Startup)) return;
            }
            if (!playedOnce)
            {
                playedOnce = true;
                Fire(onStart);
                Fire(onPlay);
                if (!active) return;
            }
            float full = FullDuration;
            bool done = to >= full - Epsilon;
            int prevLoop = loopIndex;
            if (done) { loopIndex = Math.Max(loops, 1) - 1; position = duration; }
            else if (to <= 0f || duration <= 0f) { loopIndex = 0; position = 0f; }
            else
            {
                loopIndex = (int)(to / duration);
                position = to - loopIndex * duration;
            }
            if (!Guarded(Apply)) return;
            Fire(onUpdate);
            for (int i = prevLoop; i < loopIndex && active; i++) Fire(onStepComplete);
            if (!active) return;
            if (!done) { isComplete = false; return; }
            if (isComplete) return;
            isComplete = true;
            if (sequenceParent == null) isPlaying = false;
            Fire(onStepComplete);
            if (active) Fire(onComplete);
            if (active && autoKill && sequenceParent == null) KillNow(false);
        }

        /// <summary>Goes to a time of the parent sequence's slot for this tween.</summary>
        internal void SeqGoto(float local)
        {
            seqLocal = local;
            seqReached = true;
            if (local < delay && !startupDone) return;
            GotoTime(Math.Max(0f, local - delay));
        }

        internal virtual void RewindNow()
        {
            if (startupDone && active)
            {
                loopIndex = 0;
                position = 0f;
                Guarded(Apply);
            }
            elapsedDelay = 0f;
            isComplete = false;
            playedOnce = false;
        }

        internal void KillNow(bool silent)
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            if (!silent) Fire(onKill);
            KillChildren();
        }

        internal virtual void KillChildren() { }

        bool Guarded(Action step)
        {
            try { step(); return true; }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween safe mode: a tween was killed after an error in its target: " + e);
                KillNow(true);
                return false;
            }
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogWarning("DOTween safe mode: an error in a tween callback was caught: " + e); }
        }
    }

    /// <summary>A tween of one value.</summary>
    public abstract class Tweener : Tween
    {
        internal override void Apply()
        {
            float t = duration > 0f ? position / duration : 1f;
            if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1) t = 1f - t;
            ApplyValue(EaseCurves.Evaluate(this, t), loopType == LoopType.Incremental ? loopIndex : 0);
        }

        internal abstract void ApplyValue(float eased, int incrementalLoops);
    }

    /// <summary>A timeline of nested tweens and callbacks. Nested tweens start when the timeline reaches them.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();
        float lastTweenStart;
        float timelinePos = -1f; // -1: before the start of the current loop
        int appliedLoop;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        static float Span(Tween t) => t.delay + (t.loops < 0 ? t.duration : t.FullDuration);

        internal Sequence AddTween(float at, Tween t, bool atFront = false)
        {
            if (t == null || !t.active || t.sequenceParent != null || t == this) return this;
            t.sequenceParent = this;
            if (t.loops < 0) t.loops = 1; // endless loops can't nest
            AddItem(new Item { start = at, tween = t }, atFront);
            lastTweenStart = at;
            duration = Math.Max(duration, at + Span(t));
            return this;
        }

        internal float End => duration;
        internal float LastTweenStart => lastTweenStart;

        void AddItem(Item item, bool atFront)
        {
            int i = 0;
            if (atFront) while (i < items.Count && items[i].start < item.start) i++;
            else { i = items.Count; while (i > 0 && items[i - 1].start > item.start) i--; }
            items.Insert(i, item);
        }

        internal override void Startup() { }

        internal override void Apply()
        {
            if (appliedLoop > loopIndex)
            {
                MoveTo(0f);
                timelinePos = -1f;
                appliedLoop = 0;
            }
            while (appliedLoop < loopIndex && active)
            {
                MoveTo(Timeline(appliedLoop, duration));
                appliedLoop++;
                if (loopType != LoopType.Yoyo && active)
                {
                    MoveTo(0f);
                    timelinePos = -1f;
                }
            }
            if (active) MoveTo(Timeline(loopIndex, position));
        }

        float Timeline(int loop, float p) => loopType == LoopType.Yoyo && (loop & 1) == 1 ? duration - p : p;

        void MoveTo(float to)
        {
            float from = timelinePos;
            timelinePos = to;
            if (to >= from)
            {
                for (int i = 0; i < items.Count && active; i++)
                {
                    Item item = items[i];
                    if (item.start > to) break;
                    if (item.callback != null)
                    {
                        if (from < item.start) Fire(item.callback);
                        continue;
                    }
                    Tween t = item.tween;
                    if (!t.active || t.TargetDestroyed) continue;
                    float local = Math.Min(to - item.start, Span(t));
                    if (t.seqReached && local == t.seqLocal) continue;
                    t.SeqGoto(local);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && active; i--)
                {
                    Item item = items[i];
                    Tween t = item.tween;
                    if (t == null) continue;
                    if (t.active && t.startupDone && !t.TargetDestroyed)
                    {
                        float local = Mathf.Clamp(to - item.start, 0f, Span(t));
                        if (local != t.seqLocal) t.SeqGoto(local);
                    }
                    if (to <= item.start) t.seqReached = false;
                }
            }
        }

        internal override void RewindNow()
        {
            if (startupDone && active && timelinePos > 0f) MoveTo(0f);
            foreach (Item item in items) if (item.tween != null) item.tween.seqReached = false;
            timelinePos = -1f;
            appliedLoop = 0;
            loopIndex = 0;
            position = 0f;
            elapsedDelay = 0f;
            isComplete = false;
            playedOnce = false;
        }

        internal override void KillChildren()
        {
            foreach (Item item in items) if (item.tween != null) item.tween.KillNow(true);
        }
    }

    /// <summary>Runs every tween that is not nested in a sequence, once a frame, before the scripts' Update.</summary>
    internal static class TweenRunner
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenRunner()
        {
            EngineHost.BeforeUpdate += Update;
            EngineHost.OnReset += Clear;
        }

        internal static void Add(Tween t) => tweens.Add(t);

        internal static List<Tween> Snapshot() => tweens.FindAll(t => t.active && t.sequenceParent == null);

        static void Update()
        {
            float dt = Time.deltaTime, unscaled = Time.unscaledDeltaTime;
            int count = tweens.Count;
            for (int i = 0; i < count && i < tweens.Count; i++)
            {
                Tween t = tweens[i];
                if (t.active && t.sequenceParent == null) t.Tick(t.isIndependentUpdate ? unscaled : dt);
            }
            tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
        }

        static void Clear()
        {
            foreach (Tween t in tweens) { t.active = false; t.isPlaying = false; }
            tweens.Clear();
            DOTween.ResetDefaults();
        }
    }
}
