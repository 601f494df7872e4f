// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with persistent calls (set in the inspector,
// read from prefab JSON, copied by Instantiate) invoked before the runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public enum PersistentListenerMode { EventDefined = 0, Void = 1, Object = 2, Int = 3, Float = 4, String = 5, Bool = 6 }

    // A call set in the inspector: the target's method, with the given argument, or (EventDefined) the event's own
    // arguments when the method takes them, else none. JSON: {"target": {"$ref": "path:Type"}, "method": "Name", "arg": 3}
    // ("arg" optional: a number, string, bool or object reference).
    [Serializable]
    [JsonConverter(typeof(PersistentCallReader))]
    public sealed class PersistentCall
    {
        internal Object target;
        internal string method;
        internal PersistentListenerMode mode;
        internal Object objectArg;
        internal int intArg;
        internal float floatArg;
        internal string stringArg;
        internal bool boolArg;

        internal void Invoke(object[] args, Type[] argTypes)
        {
            if (Object.IsNull(target) || string.IsNullOrEmpty(method)) return;
            object[] callArgs = null;
            MethodInfo found = null;
            for (Type t = target.GetType(); t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == method && !m.IsGenericMethodDefinition && Fits(m.GetParameters(), args, argTypes, out callArgs)) { found = m; break; }
            if (found == null)
            {
                Debug.LogError("UnityEvent: " + target.GetType().Name + " has no method " + method + " for a " + mode + " call");
                return;
            }
            try
            {
                found.Invoke(found.IsStatic ? null : target, callArgs);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            }
        }

        bool Fits(ParameterInfo[] ps, object[] args, Type[] argTypes, out object[] callArgs)
        {
            callArgs = null;
            if (mode == PersistentListenerMode.EventDefined && ps.Length == argTypes.Length && argTypes.Length > 0)
            {
                for (int i = 0; i < ps.Length; i++)
                    if (!ps[i].ParameterType.IsAssignableFrom(argTypes[i])) return false;
                callArgs = args;
                return true;
            }
            if (mode == PersistentListenerMode.EventDefined || mode == PersistentListenerMode.Void) return ps.Length == 0;
            if (ps.Length != 1) return false;
            Type p = ps[0].ParameterType;
            object v = mode == PersistentListenerMode.Int ? intArg : mode == PersistentListenerMode.Float ? floatArg
                : mode == PersistentListenerMode.Bool ? boolArg : mode == PersistentListenerMode.String ? stringArg : (object)objectArg;
            if (v == null ? p.IsValueType : !p.IsInstanceOfType(v))
            {
                if (v is Object || v is string || v == null || !(p.IsPrimitive || p.IsEnum)) return false;
                v = p.IsEnum ? Enum.ToObject(p, v) : Convert.ChangeType(v, p, System.Globalization.CultureInfo.InvariantCulture);
            }
            callArgs = new[] { v };
            return true;
        }
    }

    // Reads a persistent call's JSON form; object references go through the reader's resolver.
    internal sealed class PersistentCallReader : JsonConverter
    {
        public override bool CanWrite { get { return false; } }
        public override bool CanConvert(Type objectType) { return objectType == typeof(PersistentCall); }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject o = JToken.Load(reader) as JObject;
            if (o == null) return null;
            PersistentCall call = new PersistentCall { method = (string)o["method"] };
            if (o["target"] != null) call.target = (Object)o["target"].ToObject(typeof(Object), serializer);
            JToken arg = o["arg"];
            switch (arg == null ? JTokenType.None : arg.Type)
            {
                case JTokenType.None: case JTokenType.Null: call.mode = PersistentListenerMode.EventDefined; break;
                case JTokenType.Integer: call.mode = PersistentListenerMode.Int; call.intArg = (int)arg; call.floatArg = (float)arg; break;
                case JTokenType.Float: call.mode = PersistentListenerMode.Float; call.floatArg = (float)arg; break;
                case JTokenType.Boolean: call.mode = PersistentListenerMode.Bool; call.boolArg = (bool)arg; break;
                case JTokenType.String: call.mode = PersistentListenerMode.String; call.stringArg = (string)arg; break;
                default: call.mode = PersistentListenerMode.Object; call.objectArg = (Object)arg.ToObject(typeof(Object), serializer); break;
            }
            return call;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> m_Listeners = new List<Delegate>();
        // The persistent calls (JSON key "calls"), invoked first.
        [SerializeField] internal List<PersistentCall> calls = new List<PersistentCall>();

        public int GetPersistentEventCount() { return calls != null ? calls.Count : 0; }

        internal void InvokePersistent(object[] args, Type[] argTypes)
        {
            if (calls == null) return;
            foreach (PersistentCall c in calls.ToArray()) c?.Invoke(args, argTypes);
        }

        internal void Add(Delegate d) { if (d != null) m_Listeners.Add(d); }

        internal void Remove(Delegate d) { m_Listeners.RemoveAll(x => x.Equals(d)); }

        internal Delegate[] Snapshot() { return m_Listeners.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { InvokePersistent(new object[0], Type.EmptyTypes); foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>
        /// This stub has no RemoveListener for the one-argument event, unlike Unity's
        /// UnityEvent&lt;T0&gt;.
        /// </summary>
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }, new[] { typeof(T0) }); foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        /// <summary>
        /// Only Invoke is offered here, while Unity's two-argument event also has AddListener and
        /// RemoveListener, so runtime listeners can only come in through the internal Add.
        /// </summary>
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(new object[] { arg0, arg1 }, new[] { typeof(T0), typeof(T1) }); foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}
