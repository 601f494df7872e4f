// Stand-in for Unity's serialization rules and Object.Instantiate: which fields are serialized, and a deep copy of a
// GameObject hierarchy whose references inside the copied hierarchy are remapped to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialized
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // The engine's and the outside libraries' stand-ins: all their fields count as serialized (they are the inspector's data).
        internal static bool IsEngineType(Type t)
        {
            bool engine;
            if (!s_EngineAssemblies.TryGetValue(t.Assembly, out engine))
                s_EngineAssemblies[t.Assembly] = engine = t.Assembly == s_Engine || t.Assembly.GetName().Name == "Plugins";
            return engine;
        }

        static readonly Dictionary<Assembly, bool> s_EngineAssemblies = new Dictionary<Assembly, bool>();

        static bool IsBoundary(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform)
                || t == typeof(ValueType);
        }

        /// <summary>The fields Unity would serialize: public or [SerializeField] (any field of the engine's own types),
        /// not static, const, readonly or [NonSerialized], of a serializable type; base classes first.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] found;
            if (s_Fields.TryGetValue(type, out found)) return found;
            List<Type> chain = new List<Type>();
            for (Type t = type; !IsBoundary(t); t = t.BaseType) chain.Insert(0, t);
            List<FieldInfo> list = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !engine && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (IsSerializableType(f.FieldType, engine)) list.Add(f);
                }
            }
            found = list.ToArray();
            s_Fields[type] = found;
            return found;
        }

        internal static bool IsSerializableType(Type t, bool engineOwner)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType(), engineOwner);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0], engineOwner);
            return IsPlainSerializable(t, engineOwner);
        }

        static bool IsElementType(Type t, bool engineOwner)
        {
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return false;
            return IsSerializableType(t, engineOwner);
        }

        // A [Serializable] class or struct of the game, or a plain class/struct of the engine (Vector3, AnimationCurve, ...).
        internal static bool IsPlainSerializable(Type t, bool engineOwner)
        {
            if (t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t) || t == typeof(object)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (t.IsGenericTypeDefinition) return false;
            return IsEngineType(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static readonly Dictionary<Type, bool> s_HasObjects = new Dictionary<Type, bool>();

        internal static bool HasObjectFields(Type t)
        {
            bool has;
            if (s_HasObjects.TryGetValue(t, out has)) return has;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (typeof(Object).IsAssignableFrom(f.FieldType)) has = true;
            s_HasObjects[t] = has;
            return has;
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    internal static class Cloner
    {
        const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo != null)
            {
                Dictionary<Object, Object> map = new Dictionary<Object, Object>();
                Lifecycle.Deferred(() =>
                {
                    GameObject copy = CloneTree(srcGo, parent, worldPositionStays, position, rotation, map);
                    copy.name = srcGo.name + "(Clone)";
                });
                return map[original];
            }
            Object clone = (Object)Serialized.NewInstance(original.GetType());
            CopyFields(original, clone, new Dictionary<Object, Object> { { original, clone } });
            clone.name = original.name + "(Clone)";
            if (clone is ScriptableObject so) ScriptableObject.Awaken(so);
            return clone;
        }

        /// <summary>Copies the hierarchy of src (its Awake/OnEnable held by the caller's Deferred) and places it.</summary>
        internal static GameObject CloneTree(GameObject srcGo, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation, Dictionary<Object, Object> map)
        {
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyObject(srcGo, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            Transform src = srcGo.m_Transform, dst = copy.m_Transform;
            CopyTransform(src, dst);
            Vector3 worldPos = src.position;
            Quaternion worldRot = src.rotation;
            if (parent != null) dst.SetParent(parent, false);
            if (position.HasValue)
            {
                dst.position = position.Value;
                dst.rotation = rotation.Value;
            }
            else if (parent == null ? src.m_Parent != null : worldPositionStays)
            {
                dst.position = worldPos;
                dst.rotation = worldRot;
            }
            return copy;
        }

        static GameObject CopyObject(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = src.m_Transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.hideFlags = src.hideFlags;
            map[src] = dst;
            map[src.m_Transform] = dst.m_Transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component n = (Component)Serialized.NewInstance(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                dst.AttachComponent(n, false);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject childCopy = CopyObject(child.m_GameObject, map, pairs);
                Transform ct = childCopy.m_Transform;
                ct.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(ct);
                CopyTransform(child, ct);
            }
            return dst;
        }

        static void CopyTransform(Transform src, Transform dst)
        {
            dst.m_LocalRotation = src.m_LocalRotation;
            dst.m_LocalScale = src.m_LocalScale;
            if (src is RectTransform s && dst is RectTransform d)
            {
                d.m_AnchorMin = s.m_AnchorMin;
                d.m_AnchorMax = s.m_AnchorMax;
                d.m_Pivot = s.m_Pivot;
                d.m_SizeDelta = s.m_SizeDelta;
                d.m_Anchored = s.m_Anchored;
            }
            else dst.m_LocalPosition = src.m_LocalPosition;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (FieldInfo f in Serialized.Fields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null [Serializable] class value stays null here, unlike Unity's serializer, which
            // does not keep null for custom classes and fills such a field with a new instance.
            if (v == null) return null;
            if (v is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (depth >= MaxDepth) return null;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) list.Add(CloneValue(item, map, depth + 1));
                return list;
            }
            if (t.IsValueType && Serialized.IsEngineType(t) && !Serialized.HasObjectFields(t)) return v;
            if (!Serialized.IsPlainSerializable(t, true)) return t.IsValueType ? v : null;
            object n = Serialized.NewInstance(t);
            (v as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (FieldInfo f in Serialized.Fields(t))
                f.SetValue(n, CloneValue(f.GetValue(v), map, depth + 1));
            (n as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return n;
        }
    }
}
