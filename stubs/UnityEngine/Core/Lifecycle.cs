// Stand-in for the Unity player's script lifecycle: Awake/OnEnable/Start/OnDisable/OnDestroy found by reflection and called in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Messages
    {
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
        public MethodInfo OnApplicationPause, OnApplicationFocus, OnApplicationQuit;

        static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();

        public static Messages Of(Type type)
        {
            Messages m;
            if (s_Cache.TryGetValue(type, out m)) return m;
            m = new Messages
            {
                Awake = Find(type, "Awake", 0),
                OnEnable = Find(type, "OnEnable", 0),
                Start = Find(type, "Start", 0),
                Update = Find(type, "Update", 0),
                LateUpdate = Find(type, "LateUpdate", 0),
                FixedUpdate = Find(type, "FixedUpdate", 0),
                OnDisable = Find(type, "OnDisable", 0),
                OnDestroy = Find(type, "OnDestroy", 0),
                OnApplicationPause = Find(type, "OnApplicationPause", 1),
                OnApplicationFocus = Find(type, "OnApplicationFocus", 1),
                OnApplicationQuit = Find(type, "OnApplicationQuit", 0),
            };
            s_Cache[type] = m;
            return m;
        }

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Update, LateUpdate and FixedUpdate of a component as delegates (null where the type has none).
        public Action[] FrameCalls(Component c)
        {
            return new[] { Bind(c, Update), Bind(c, LateUpdate), Bind(c, FixedUpdate) };
        }

        static Action Bind(Component c, MethodInfo m)
        {
            if (m == null) return null;
            if (m.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), c, m);
            return () => Lifecycle.Call(c, m, null);
        }

        // The most derived instance method of that name and parameter count, at any access level.
        static MethodInfo Find(Type type, string name, int paramCount)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(Flags))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length == paramCount)
                        return mi;
            return null;
        }

        static readonly Dictionary<(Type, string), MethodInfo[]> s_ByName = new Dictionary<(Type, string), MethodInfo[]>();

        // Methods of that name with no or one parameter, most derived first.
        public static MethodInfo[] ByName(Type type, string name)
        {
            MethodInfo[] found;
            if (s_ByName.TryGetValue((type, name), out found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(Flags))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1) list.Add(mi);
            found = list.ToArray();
            s_ByName[(type, name)] = found;
            return found;
        }
    }

    internal static class Lifecycle
    {
        static readonly object[] s_True = { true };
        static readonly object[] s_False = { false };

        #region Calls

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target as Object);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target as Object);
            }
            return null;
        }

        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            MethodInfo best = null;
            foreach (MethodInfo m in Messages.ByName(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (best == null) best = m; continue; }
                if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))
                    return m;
            }
            return best;
        }

        internal static object CallByName(Component c, string name, object value)
        {
            MethodInfo m = FindMethod(c.GetType(), name, value);
            if (m == null) return null;
            return Call(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
        }

        #endregion

        #region Activation

        static int s_Suspend;
        static readonly List<GameObject> s_Pending = new List<GameObject>();

        // Creates objects with their Awake/OnEnable held until build returns, as a scene load or Instantiate does.
        internal static void Deferred(Action build)
        {
            s_Suspend++;
            try
            {
                build();
            }
            finally
            {
                s_Suspend--;
                if (s_Suspend == 0) FlushPending();
            }
        }

        static void FlushPending()
        {
            while (s_Pending.Count > 0)
            {
                GameObject[] pending = s_Pending.ToArray();
                s_Pending.Clear();
                HashSet<GameObject> set = new HashSet<GameObject>(pending);
                foreach (GameObject go in pending)
                {
                    if (go.m_Destroyed) continue;
                    Transform top = go.m_Transform;
                    for (Transform p = top.m_Parent; p != null; p = p.m_Parent)
                        if (set.Contains(p.m_GameObject)) top = p;
                    if (top == go.m_Transform) Sync(go);
                }
            }
        }

        static bool DesiredActive(GameObject go)
        {
            if (!go.m_ActiveSelf || go.IsTemplate || go.m_Destroyed) return false;
            Transform p = go.m_Transform.m_Parent;
            return p == null || p.m_GameObject.m_ActiveInHierarchy;
        }

        internal static void SyncActive(GameObject go)
        {
            if (s_Suspend > 0)
            {
                s_Pending.Add(go);
                return;
            }
            Sync(go);
        }

        static void Sync(GameObject go)
        {
            if (go.m_Destroyed) return;
            bool desired = DesiredActive(go);
            if (desired)
            {
                // As Unity does, the whole hierarchy is active before the first Awake/OnEnable runs in it.
                List<GameObject> activated = new List<GameObject>();
                MarkActive(go, activated);
                foreach (GameObject g in activated)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (!g.m_ActiveInHierarchy) break;
                        ActivateComponent(c);
                    }
                }
            }
            else if (go.m_ActiveInHierarchy)
            {
                go.m_ActiveInHierarchy = false;
                StopScripts(go);
                foreach (Component c in go.m_Components.ToArray()) DisableComponent(c);
                foreach (Transform child in go.m_Transform.m_Children.ToArray())
                    if (child.m_Parent == go.m_Transform) Sync(child.m_GameObject);
            }
        }

        static void MarkActive(GameObject go, List<GameObject> activated)
        {
            if (go.m_Destroyed || !DesiredActive(go)) return;
            go.m_ActiveInHierarchy = true;
            activated.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_Parent == go.m_Transform) MarkActive(child.m_GameObject, activated);
        }

        internal static void ActivateComponent(Component c)
        {
            GameObject go = c.m_GameObject;
            if (c.m_Destroyed || go == null || !go.m_ActiveInHierarchy) return;
            if (s_Suspend > 0) { s_Pending.Add(go); return; }
            Messages m = Messages.Of(c.GetType());
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, m.Awake, null);
                if (c.m_Destroyed || !go.m_ActiveInHierarchy) return;
                // As Unity does, a script hears OnApplicationPause(false) while it initialises, just after Awake.
                Call(c, m.OnApplicationPause, s_False);
                if (c.m_Destroyed || !go.m_ActiveInHierarchy) return;
            }
            if (c.IsEnabledFlag && !c.m_OnEnableCalled)
            {
                c.m_OnEnableCalled = true;
                if (c is Behaviour) EngineHost.AddBehaviour(c);
                Call(c, m.OnEnable, null);
            }
        }

        static void DisableComponent(Component c)
        {
            if (!c.m_OnEnableCalled) return;
            c.m_OnEnableCalled = false;
            EngineHost.RemoveBehaviour(c);
            Call(c, Messages.Of(c.GetType()).OnDisable, null);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.m_GameObject.m_ActiveInHierarchy) return;
            if (b.m_Enabled) ActivateComponent(b);
            else DisableComponent(b);
        }

        static void StopScripts(GameObject go)
        {
            foreach (Component c in go.m_Components)
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        #endregion

        #region Destroy

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            if (go.m_ActiveInHierarchy)
            {
                go.m_ActiveSelf = false;
                Sync(go);
            }
            DestroyTree(go);
            Transform parent = go.m_Transform.m_Parent;
            if (parent != null) Object.RemoveRef(parent.m_Children, go.m_Transform);
        }

        static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Awoken && !(c is Transform)) Call(c, Messages.Of(c.GetType()).OnDestroy, null);
                if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invoker.Cancel(mb, null); }
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            EngineHost.Unregister(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is Transform)
            {
                Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            DisableComponent(c);
            if (c.m_Awoken) Call(c, Messages.Of(c.GetType()).OnDestroy, null);
            if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invoker.Cancel(mb, null); }
            c.m_Destroyed = true;
            if (c.m_GameObject != null) Object.RemoveRef(c.m_GameObject.m_Components, c);
        }

        internal static void DestroyAsset(ScriptableObject so)
        {
            if (so.m_Destroyed) return;
            Messages m = Messages.Of(so.GetType());
            Call(so, m.OnDisable, null);
            Call(so, m.OnDestroy, null);
            so.m_Destroyed = true;
            EngineHost.UnregisterAsset(so);
        }

        #endregion

        #region Frame calls

        internal static void CallApplicationMessage(Component c, int which, bool value)
        {
            Messages m = Messages.Of(c.GetType());
            if (which == 0) Call(c, m.OnApplicationPause, value ? s_True : s_False);
            else if (which == 1) Call(c, m.OnApplicationFocus, value ? s_True : s_False);
            else Call(c, m.OnApplicationQuit, null);
        }

        internal static void CallStart(Component c)
        {
            c.m_Started = true;
            object r = Call(c, Messages.Of(c.GetType()).Start, null);
            if (r is IEnumerator e && c is MonoBehaviour mb && !mb.m_Destroyed) Coroutines.Start(mb, e, null);
        }

        #endregion
    }
}
