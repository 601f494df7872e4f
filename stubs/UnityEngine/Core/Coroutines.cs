// Stand-in for Unity coroutines, yield instructions, AsyncOperation and MonoBehaviour.Invoke, run on EngineHost's simulated frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Coroutines.Wait m_Wait;
        internal int m_YieldFrame;
        internal int m_YieldSerial;
        internal float m_ResumeTime;
        internal object m_WaitOn;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_WaitUntil) return true;
                Reset();
                return false;
            }
        }

        public override void Reset() { m_WaitUntil = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;
        /// <summary>
        /// Unity exposes these callbacks through the public completed event; in this class nothing
        /// adds to this field, so Complete finds it null.
        /// </summary>
        Action<AsyncOperation> m_Completed;

        // Called once a frame by the host until it returns true (done).
        internal Func<AsyncOperation, bool> m_Tick;

        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_IsDone ? 1f : m_Progress; } }
        /// <summary>
        /// In Unity, false holds a scene load at progress 0.9 until it is set back to true; this
        /// class only stores the value.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            m_Progress = 1f;
            Action<AsyncOperation> done = m_Completed;
            m_Completed = null;
            if (done != null) done(this);
        }
    }

    internal static class Coroutines
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Routine, Operation }

        static List<Coroutine> s_All = new List<Coroutine>();
        static int s_Serial;

        internal static void Clear() { s_All = new List<Coroutine>(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.m_ActiveInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_All.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.m_Owner);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                co.m_YieldFrame = Time.frameCount;
                co.m_YieldSerial = s_Serial;
                co.m_WaitOn = null;
                co.m_Wait = Wait.Frame;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction && ReferenceEquals(y, top)))
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds ws) { co.m_Wait = Wait.Seconds; co.m_ResumeTime = Time.time + ws.m_Seconds; }
                else if (y is WaitForEndOfFrame) co.m_Wait = Wait.EndOfFrame;
                else if (y is WaitForFixedUpdate) co.m_Wait = Wait.Fixed;
                else if (y is Coroutine other && !other.m_Done) { co.m_Wait = Wait.Routine; co.m_WaitOn = other; }
                else if (y is AsyncOperation op && !op.m_IsDone) { co.m_Wait = Wait.Operation; co.m_WaitOn = op; }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            s_All.Remove(co);
            foreach (Coroutine waiter in s_All.ToArray())
                if (!waiter.m_Done && waiter.m_Wait == Wait.Routine && ReferenceEquals(waiter.m_WaitOn, co))
                    Advance(waiter);
        }

        // Resumes the coroutines whose wait is over at this point of the frame (phase: Frame, EndOfFrame or Fixed).
        internal static void Run(Wait phase)
        {
            int serial = ++s_Serial;
            int frame = Time.frameCount;
            float now = Time.time;
            foreach (Coroutine co in s_All.ToArray())
            {
                if (co.m_Done || co.m_YieldSerial >= serial) continue;
                bool ready;
                switch (co.m_Wait)
                {
                    case Wait.EndOfFrame: ready = phase == Wait.EndOfFrame; break;
                    case Wait.Fixed: ready = phase == Wait.Fixed; break;
                    case Wait.Frame: ready = phase == Wait.Frame && frame > co.m_YieldFrame; break;
                    case Wait.Seconds: ready = phase == Wait.Frame && frame > co.m_YieldFrame && now >= co.m_ResumeTime; break;
                    case Wait.Routine: ready = phase == Wait.Frame && ((Coroutine)co.m_WaitOn).m_Done; break;
                    default: ready = phase == Wait.Frame && ((AsyncOperation)co.m_WaitOn).m_IsDone; break;
                }
                if (ready) Advance(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_All.ToArray())
                if (co.m_Owner == owner && ReferenceEquals(co.m_Routine, routine)) Finish(co);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.m_Owner == owner) Finish(routine);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in s_All.ToArray())
                if (co.m_Owner == owner && co.m_MethodName == methodName) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_All.ToArray())
                if (ReferenceEquals(co.m_Owner, owner)) Finish(co);
        }
    }

    internal static class Invoker
    {
        sealed class Entry
        {
            public MonoBehaviour Target;
            public string Method;
            public float Time;
            public float Repeat;
            public bool Cancelled;
        }

        static List<Entry> s_Entries = new List<Entry>();

        internal static void Clear() { s_Entries = new List<Entry>(); }

        internal static void Add(MonoBehaviour target, string method, float delay, float repeat)
        {
            s_Entries.Add(new Entry { Target = target, Method = method, Time = UnityEngine.Time.time + delay, Repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour target, string method)
        {
            for (int i = s_Entries.Count - 1; i >= 0; i--)
            {
                Entry e = s_Entries[i];
                if (ReferenceEquals(e.Target, target) && (method == null || e.Method == method))
                {
                    e.Cancelled = true;
                    s_Entries.RemoveAt(i);
                }
            }
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            foreach (Entry e in s_Entries)
                if (ReferenceEquals(e.Target, target) && (method == null || e.Method == method)) return true;
            return false;
        }

        internal static void Run()
        {
            float now = UnityEngine.Time.time;
            foreach (Entry e in s_Entries.ToArray())
            {
                if (e.Cancelled || now < e.Time) continue;
                if (e.Target.m_Destroyed) { s_Entries.Remove(e); continue; }
                if (e.Repeat > 0f) e.Time += e.Repeat;
                else if (e.Repeat == 0f) e.Time = now + 1e-6f;
                else s_Entries.Remove(e);
                Lifecycle.CallByName(e.Target, e.Method, null);
            }
        }
    }
}
