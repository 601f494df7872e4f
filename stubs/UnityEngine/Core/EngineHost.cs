// Stand-in for the Unity player loop: one static host that runs frames in simulated time (fixed step, no sleeping),
// keeps the registry of live objects and can reset the whole world between tests.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        static List<GameObject> s_Objects = new List<GameObject>();
        static int s_DeadObjects;
        static List<Object> s_Assets = new List<Object>();
        static List<Component> s_Behaviours = new List<Component>();
        static int s_DeadBehaviours;
        static List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        static float s_FixedAccumulator;

        /// <summary>Seconds a frame lasts (simulated), default 1/30.</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>Called when a scene is loaded, to create its root objects (the player sets it).</summary>
        public static Action<Scene> SceneBuilder;

        /// <summary>Scene names in build order (index = buildIndex). Scenes not listed get the next free index on first use.</summary>
        public static List<string> BuildScenes = new List<string>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        public static event Action OnReset;
        public static event Action BeforeUpdate;
        public static event Action AfterLateUpdate;

        #region Running frames

        /// <summary>Runs one frame: time, fixed steps, scene loads, Start, Update, Invokes, coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void Step()
        {
            Time.Advance(FrameStep);
            Input.BeginFrame();

            s_FixedAccumulator += Time.deltaTime;
            int fixedSteps = 0;
            // At most 10 fixed steps run per frame, and any surplus stays in the accumulator for
            // later frames; Unity bounds this catch-up with Time.maximumDeltaTime instead of a
            // step count.
            while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && fixedSteps < 10)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                fixedSteps++;
                Time.s_InFixed = true;
                ForEachBehaviour(2);
                Time.s_InFixed = false;
                Coroutines.Run(Coroutines.Wait.Fixed);
            }

            TickOperations();
            BeforeUpdate?.Invoke();
            RunStarts();
            ForEachBehaviour(0);
            Invoker.Run();
            Coroutines.Run(Coroutines.Wait.Frame);
            ForEachBehaviour(1);
            AfterLateUpdate?.Invoke();
            Coroutines.Run(Coroutines.Wait.EndOfFrame);
            RunDestroys();
            Compact();
            Input.EndFrame();
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Step();
        }

        public static void RunSeconds(float seconds)
        {
            float end = Time.unscaledTime + seconds - FrameStep * 0.001f;
            while (Time.unscaledTime < end) Step();
        }

        /// <summary>Steps frames until done() is true (checked before each frame) or maxSeconds of simulated time pass.</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!done())
            {
                if (Time.unscaledTime >= end) return false;
                Step();
            }
            return true;
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (Component c in s_Behaviours.ToArray())
                {
                    if (c == null || c.m_Started || !c.m_OnEnableCalled || c.m_Destroyed) continue;
                    any = true;
                    Lifecycle.CallStart(c);
                }
                if (!any) return;
            }
        }

        // which: 0 Update, 1 LateUpdate, 2 FixedUpdate; only for started, enabled behaviours.
        static void ForEachBehaviour(int which)
        {
            foreach (Component c in s_Behaviours.ToArray())
            {
                if (ReferenceEquals(c, null) || !c.m_OnEnableCalled || c.m_Destroyed || !c.m_Started) continue;
                if (c.m_Calls == null) c.m_Calls = Messages.Of(c.GetType()).FrameCalls(c);
                Action call = c.m_Calls[which];
                if (call == null) continue;
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c);
                }
            }
        }

        static void TickOperations()
        {
            foreach (AsyncOperation op in s_Operations.ToArray())
            {
                if (op.m_IsDone || op.m_Tick == null || op.m_Tick(op))
                {
                    s_Operations.Remove(op);
                    op.Complete();
                }
            }
        }

        internal static void AddOperation(AsyncOperation op) { s_Operations.Add(op); }

        #endregion

        #region Application messages

        public static void SendApplicationPause(bool paused) { SendApplicationMessage(0, paused); }

        public static void SendApplicationQuit()
        {
            SendApplicationMessage(2, false);
            Application.RaiseQuitting();
            PlayerPrefs.Save();
        }

        static void SendApplicationMessage(int which, bool value)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!go.m_ActiveInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                    if (c is MonoBehaviour && c.m_OnEnableCalled && !c.m_Destroyed) Lifecycle.CallApplicationMessage(c, which, value);
            }
        }

        #endregion

        #region Registry

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        internal static void Unregister(GameObject go) { s_DeadObjects++; }

        internal static void RegisterAsset(Object o) { s_Assets.Add(o); }

        internal static void UnregisterAsset(Object o) { Object.RemoveRef(s_Assets, o); }

        internal static void AddBehaviour(Component c)
        {
            c.m_UpdateSlot = s_Behaviours.Count;
            s_Behaviours.Add(c);
        }

        internal static void RemoveBehaviour(Component c)
        {
            int i = c.m_UpdateSlot;
            if (i >= 0 && i < s_Behaviours.Count && ReferenceEquals(s_Behaviours[i], c))
            {
                s_Behaviours[i] = null;
                s_DeadBehaviours++;
            }
            c.m_UpdateSlot = -1;
        }

        /// <summary>Live GameObjects in scenes (not prefab templates), in creation order.</summary>
        internal static IEnumerable<GameObject> LiveObjects()
        {
            List<GameObject> list = s_Objects;
            int count = list.Count;
            for (int i = 0; i < count && i < list.Count; i++)
            {
                GameObject go = list[i];
                if (!go.m_Destroyed && !go.IsTemplate) yield return go;
            }
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
            {
                foreach (GameObject go in LiveObjects())
                {
                    if (!includeInactive && !go.m_ActiveInHierarchy) continue;
                    foreach (Component c in go.m_Components.ToArray())
                        if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
                }
            }
            else if (type == typeof(GameObject) || type == typeof(Object))
            {
                foreach (GameObject go in LiveObjects())
                    if (includeInactive || go.m_ActiveInHierarchy) yield return go;
            }
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                foreach (Object o in s_Assets.ToArray())
                    if (type.IsInstanceOfType(o) && !o.m_Destroyed) yield return o;
            }
        }

        static void Compact()
        {
            if (s_DeadObjects > 0)
            {
                s_Objects.RemoveAll(go => go.m_Destroyed);
                s_DeadObjects = 0;
            }
            if (s_DeadBehaviours > 0)
            {
                s_Behaviours.RemoveAll(c => c == null);
                for (int i = 0; i < s_Behaviours.Count; i++) s_Behaviours[i].m_UpdateSlot = i;
                s_DeadBehaviours = 0;
            }
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        static void RunDestroys()
        {
            if (s_DestroyQueue.Count == 0) return;
            float now = Time.time;
            List<KeyValuePair<Object, float>> due = new List<KeyValuePair<Object, float>>();
            for (int i = 0; i < s_DestroyQueue.Count; i++)
            {
                if (s_DestroyQueue[i].Value <= now)
                {
                    due.Add(s_DestroyQueue[i]);
                    s_DestroyQueue.RemoveAt(i--);
                }
            }
            foreach (KeyValuePair<Object, float> d in due) DestroyNow(d.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) Lifecycle.DestroyGameObject(go);
            else if (obj is Component c) Lifecycle.DestroyComponent(c);
            else if (obj is ScriptableObject so) Lifecycle.DestroyAsset(so);
            else
            {
                obj.m_Destroyed = true;
                Object.RemoveRef(s_Assets, obj);
            }
        }

        /// <summary>Destroys every object of the scenes (with OnDisable/OnDestroy), as a single scene load does.</summary>
        internal static void DestroyScenesObjects(Func<GameObject, bool> which)
        {
            foreach (GameObject go in new List<GameObject>(LiveObjects()))
                if (go.m_Transform.m_Parent == null && which(go)) Lifecycle.DestroyGameObject(go);
            Compact();
        }

        #endregion

        #region Reset

        /// <summary>Destroys every object, clears scenes, coroutines, Invokes and queues, sets Time back to 0,
        /// reloads PlayerPrefs, reseeds Random and raises OnReset.</summary>
        public static void Reset()
        {
            foreach (GameObject go in new List<GameObject>(LiveObjects()))
                if (go.m_Transform.m_Parent == null) Lifecycle.DestroyGameObject(go);
            foreach (Object o in s_Assets.ToArray()) DestroyNow(o);
            // Objects made while the world was torn down (an OnDestroy asking for a singleton) go too, components and all.
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_Objects = new List<GameObject>();
            s_DeadObjects = 0;
            s_Assets = new List<Object>();
            s_Behaviours = new List<Component>();
            s_DeadBehaviours = 0;
            s_DestroyQueue = new List<KeyValuePair<Object, float>>();
            s_Operations = new List<AsyncOperation>();
            s_FixedAccumulator = 0f;
            Coroutines.Clear();
            Invoker.Clear();
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reload();
            // Seed 0 makes every reset give the same random sequence, whereas Unity seeds Random
            // differently at each start.
            Random.InitState(0);
            QuitRequested = false;
            Application.ResetState();
            OnReset?.Invoke();
        }

        #endregion
    }
}
