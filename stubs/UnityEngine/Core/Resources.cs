// Stand-in for UnityEngine.Resources: loads assets by path from the folder Assets/Resources (beside the running
// assembly, else the first found upwards from the current directory; Resources.RootPath may set it).
//
// Files (path = relative to the root, without extension; see also stubs/UnityEngine/RESOURCES.md):
//   <path>.json .txt .csv .bytes .xml .html .yaml   -> TextAsset (text, bytes, name = file name without extension)
//   <path>.prefab.json                               -> GameObject template (a prefab: never active, not found by Find*)
//     {"name":"Root", "active":true, "tag":"Untagged", "layer":0,
//      "transform":{"position":[0,0,0], "rotation":[0,0,0] (Euler degrees), "scale":[1,1,1]},        (local values)
//      "rect":{"anchorMin":[.5,.5], "anchorMax":[.5,.5], "pivot":[.5,.5], "anchoredPosition":[0,0], "sizeDelta":[100,100]},
//                                                       ("rect" makes the Transform a RectTransform)
//      "components":[{"type":"Namespace.TypeName", "enabled":true, "fields":{"fieldName":value, ...}}],
//      "children":[ {same form} | {"prefab":"Other/Prefab", "name":.., "active":.., "transform":.., "rect":..} ]}
//   <path>.asset.json                                -> ScriptableObject or other asset (AnimationClip, RuntimeAnimatorController, ...):
//                                                       {"type":"Namespace.TypeName", "fields":{...}}
// Field values: public or [SerializeField] fields (by their own name), JSON of the field's type: numbers,
//   strings, enums (name or number), arrays/lists, objects for [Serializable] classes and structs; Vector2/3/4,
//   Quaternion, Color(32), Rect also as arrays [x,y,(z,w)], Color also as "#RRGGBB(AA)".
// References: {"$ref":"Child/Sub"} = the object at that path from the prefab root ("" = root): the GameObject, its
//   Transform, or its component of the field's type; {"$ref":"Child/Sub:TypeName"} = its component of that type;
//   {"$res":"other/path"} = another resource loaded with the field's type; {"$res":"other/path:Type"} = that component of another prefab; {"type":..,"name":..,"fields":{..}} = an asset
//   made in place (an AnimationClip inside its controller, ...).
// Missing art (Sprite, Texture2D, Texture, AudioClip, Material, ...) is a blank placeholder named after the path;
// any other missing path gives null.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".json", ".txt", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml" };
        static readonly HashSet<string> s_ArtTypes = new HashSet<string>
        {
            "UnityEngine.Sprite", "UnityEngine.Texture", "UnityEngine.Texture2D", "UnityEngine.AudioClip",
            "UnityEngine.Material", "UnityEngine.Mesh", "UnityEngine.RenderTexture",
        };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static string s_Root;

        /// <summary>The Resources folder; found on first use if not set.</summary>
        public static string RootPath
        {
            get
            {
                if (s_Root == null) s_Root = FindRoot();
                return s_Root;
            }
            set { s_Root = value; s_Cache.Clear(); }
        }

        static string FindRoot()
        {
            string beside = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
            if (Directory.Exists(beside)) return beside;
            for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, "Assets", "Resources");
                if (Directory.Exists(p)) return p;
            }
            return beside;
        }

        internal static void Reset() { s_Cache.Clear(); }

        #region Load

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            Type type = systemTypeInstance ?? typeof(Object);
            string file = Path.Combine(RootPath, path);

            if (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = Cached(path + ".prefab.json", () => File.Exists(file + ".prefab.json") ? PrefabReader.Read(path, file + ".prefab.json") : null) as GameObject;
                if (prefab != null)
                {
                    if (type.IsInstanceOfType(prefab)) return prefab;
                    Component c = prefab.GetComponent(type);
                    if (c != null) return c;
                }
            }
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                Object asset = Cached(path + ".asset.json", () => File.Exists(file + ".asset.json") ? PrefabReader.ReadAsset(path, file + ".asset.json") : null);
                if (asset != null && type.IsInstanceOfType(asset)) return asset;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in s_TextExtensions)
                {
                    if (!File.Exists(file + ext)) continue;
                    string f = file + ext;
                    return Cached(path + ext, () => new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) });
                }
            }
            // Unity gives null for a path it can't find. Here, a concrete art type such as Sprite,
            // Texture2D or AudioClip, or a subclass of one, gets a new blank instance named after
            // the path's last segment. That instance is cached per path and type, so repeated
            // loads return the same object.
            if (IsArt(type)) return Placeholder(path, type);
            return null;
        }

        static Object Cached(string key, Func<Object> make)
        {
            Object o;
            if (s_Cache.TryGetValue(key, out o) && o != null) return o;
            o = make();
            if (o != null) s_Cache[key] = o;
            return o;
        }

        static bool IsArt(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                if (s_ArtTypes.Contains(t.FullName)) return !type.IsAbstract;
            return false;
        }

        static Object Placeholder(string path, Type type)
        {
            return Cached(path + "|" + type.FullName, () =>
            {
                Object o = (Object)Activator.CreateInstance(type);
                o.name = Path.GetFileName(path);
                return o;
            });
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(RootPath, (path ?? "").Replace('\\', '/').Trim('/'));
            List<Object> found = new List<Object>();
            // A path that names a single resource rather than a folder gives an empty array here,
            // whereas Unity's LoadAll returns that one asset.
            if (!Directory.Exists(dir)) return found.ToArray();
            string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            HashSet<string> seen = new HashSet<string>();
            foreach (string f in files)
            {
                string rel = Path.GetRelativePath(RootPath, f).Replace('\\', '/');
                string name = Path.GetFileName(rel);
                if (name.EndsWith(".meta")) continue;
                int dot = name.IndexOf('.');
                string resPath = dot < 0 ? rel : rel.Substring(0, rel.Length - (name.Length - dot));
                if (!seen.Add(resPath)) continue;
                Object o = Load(resPath, systemTypeInstance);
                if (o != null && systemTypeInstance.IsInstanceOfType(o)) found.Add(o);
            }
            return found.ToArray();
        }

        /// <summary>
        /// This frees nothing and keeps every cached asset, and the operation is already complete
        /// when returned. Unity instead unloads assets that are no longer referenced before the
        /// operation completes.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        #endregion
    }

    /// <summary>Builds prefab templates and ScriptableObject assets from the JSON form described in Resources.cs.</summary>
    internal static class PrefabReader
    {
        internal static GameObject Read(string resPath, string file)
        {
            JObject root = JObject.Parse(File.ReadAllText(file));
            List<KeyValuePair<Component, JObject>> pending = new List<KeyValuePair<Component, JObject>>();
            GameObject go;
            SceneManagement.SceneManager.s_TemplateMode++;
            try
            {
                go = Build(root, null, pending, resPath);
                JsonSerializer serializer = UnityJson.Serializer(new RefResolver(go, resPath));
                foreach (KeyValuePair<Component, JObject> p in pending) SetFields(p.Key, p.Value, serializer, resPath);
            }
            finally
            {
                SceneManagement.SceneManager.s_TemplateMode--;
            }
            if (root["name"] == null) go.name = Path.GetFileName(resPath);
            return go;
        }

        internal static Object ReadAsset(string resPath, string file)
        {
            return ReadAsset(JObject.Parse(File.ReadAllText(file)), Path.GetFileName(resPath), resPath, null);
        }

        // A ScriptableObject or another asset type (not a GameObject or Component): fields set, then a ScriptableObject's Awake/OnEnable.
        static Object ReadAsset(JObject root, string name, string resPath, Type fallback)
        {
            string typeName = (string)root["type"];
            Type t = typeName != null ? TypeFinder.Find(typeName) : fallback;
            if (t == null || t.IsAbstract || !typeof(Object).IsAssignableFrom(t) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                Debug.LogError("Resources: unknown asset type '" + typeName + "' in " + resPath);
                return null;
            }
            Object asset = (Object)Serialized.NewInstance(t);
            asset.name = (string)root["name"] ?? name;
            FillEmpty(asset, 0);
            SetFields(asset, root["fields"] as JObject, UnityJson.Serializer(new RefResolver(null, resPath)), resPath);
            if (asset is ScriptableObject so) ScriptableObject.Awaken(so);
            return asset;
        }

        static GameObject Build(JObject node, Transform parent, List<KeyValuePair<Component, JObject>> pending, string resPath)
        {
            GameObject go;
            string prefab = (string)node["prefab"];
            if (prefab != null)
            {
                GameObject template = Resources.Load<GameObject>(prefab);
                if (template == null) throw new InvalidDataException("Resources: " + resPath + " names a missing prefab '" + prefab + "'");
                go = Cloner.CloneTree(template, parent, false, null, null, new Dictionary<Object, Object>());
            }
            else
            {
                go = node["rect"] != null ? new GameObject("GameObject", typeof(RectTransform)) : new GameObject("GameObject");
                if (parent != null) go.transform.SetParent(parent, false);
            }
            if (node["name"] != null) go.name = (string)node["name"];
            if (node["active"] != null) go.m_ActiveSelf = (bool)node["active"];
            if (node["tag"] != null) go.tag = (string)node["tag"];
            if (node["layer"] != null) go.layer = (int)node["layer"];
            ApplyTransform(go, node["transform"] as JObject, node["rect"] as JObject);

            if (node["components"] is JArray comps)
            {
                HashSet<Component> claimed = new HashSet<Component>();
                foreach (JObject c in comps)
                {
                    string typeName = (string)c["type"];
                    Type t = TypeFinder.Find(typeName);
                    if (t == null || !typeof(Component).IsAssignableFrom(t))
                        throw new InvalidDataException("Resources: " + resPath + " names an unknown component type '" + typeName + "'");
                    Component comp = typeof(Transform).IsAssignableFrom(t) ? go.transform : null;
                    foreach (Component existing in go.m_Components)
                        if (comp == null && existing.GetType() == t && claimed.Add(existing)) comp = existing;
                    if (comp == null) { comp = go.AddComponent(t); claimed.Add(comp); }
                    if (c["enabled"] != null && comp is Behaviour b) b.m_Enabled = (bool)c["enabled"];
                    if (!typeof(Transform).IsAssignableFrom(t)) FillEmpty(comp, 0);
                    if (c["fields"] is JObject fields) pending.Add(new KeyValuePair<Component, JObject>(comp, fields));
                }
            }
            if (node["children"] is JArray children)
                foreach (JObject child in children) Build(child, go.transform, pending, resPath);
            return go;
        }

        static void ApplyTransform(GameObject go, JObject t, JObject rect)
        {
            if (t != null)
            {
                if (t["position"] != null) go.transform.localPosition = t["position"].ToObject<Vector3>(UnityJson.Plain);
                if (t["rotation"] != null) go.transform.localEulerAngles = t["rotation"].ToObject<Vector3>(UnityJson.Plain);
                if (t["scale"] != null) go.transform.localScale = t["scale"].ToObject<Vector3>(UnityJson.Plain);
            }
            if (rect != null)
            {
                RectTransform rt = go.transform as RectTransform ?? (RectTransform)go.AddComponent(typeof(RectTransform));
                if (rect["anchorMin"] != null) rt.m_AnchorMin = rect["anchorMin"].ToObject<Vector2>(UnityJson.Plain);
                if (rect["anchorMax"] != null) rt.m_AnchorMax = rect["anchorMax"].ToObject<Vector2>(UnityJson.Plain);
                if (rect["pivot"] != null) rt.m_Pivot = rect["pivot"].ToObject<Vector2>(UnityJson.Plain);
                if (rect["sizeDelta"] != null) rt.m_SizeDelta = rect["sizeDelta"].ToObject<Vector2>(UnityJson.Plain);
                if (rect["anchoredPosition"] != null) rt.anchoredPosition = rect["anchoredPosition"].ToObject<Vector2>(UnityJson.Plain);
            }
        }

        // As Unity's serializer leaves them: serialized strings, arrays, lists and plain serializable objects the data
        // doesn't set are empty, never null (object references stay null).
        static void FillEmpty(object target, int depth)
        {
            if (depth > 6) return;
            foreach (System.Reflection.FieldInfo f in Serialized.Fields(target.GetType()))
            {
                Type t = f.FieldType;
                if (typeof(Object).IsAssignableFrom(t) || f.GetValue(target) != null) continue;
                if (t == typeof(string)) f.SetValue(target, string.Empty);
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (!t.IsValueType && Serialized.IsPlainSerializable(t, false))
                {
                    object value = Serialized.NewInstance(t);
                    f.SetValue(target, value);
                    FillEmpty(value, depth + 1);
                }
            }
        }

        static void SetFields(object target, JObject fields, JsonSerializer serializer, string resPath)
        {
            if (fields == null) return;
            foreach (JProperty p in fields.Properties())
            {
                System.Reflection.FieldInfo f = UnityJson.FieldNamed(target.GetType(), p.Name);
                if (f == null)
                {
                    Debug.LogWarning("Resources: " + resPath + ": " + target.GetType().Name + " has no serialized field '" + p.Name + "'");
                    continue;
                }
                f.SetValue(target, p.Value.ToObject(f.FieldType, serializer));
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        /// <summary>Resolves {"$ref":..} inside the prefab being read and {"$res":..} to other resources.</summary>
        sealed class RefResolver : UnityJson.IObjectResolver
        {
            readonly GameObject m_Root;
            readonly string m_Path;

            public RefResolver(GameObject root, string path) { m_Root = root; m_Path = path; }

            public Object Resolve(JObject token, Type type)
            {
                string res = (string)token["$res"];
                // "path:TypeName": that component of another prefab (a persistent call may target an asset's component).
                if (res != null && res.IndexOf(':') >= 0) return (Resources.Load(res.Substring(0, res.IndexOf(':')), typeof(GameObject)) as GameObject)?.GetComponent(res.Substring(res.IndexOf(':') + 1));
                if (res != null) return Resources.Load(res, type);
                if (token["fields"] != null || token["type"] != null || token["name"] != null) return ReadAsset(token, "", m_Path, type);
                string r = (string)token["$ref"];
                if (r == null || m_Root == null) return null;
                string typeName = null;
                int colon = r.LastIndexOf(':');
                if (colon >= 0) { typeName = r.Substring(colon + 1); r = r.Substring(0, colon); }
                Transform t = r.Trim('/').Length == 0 || r == "." ? m_Root.transform : m_Root.transform.Find(r);
                if (t == null)
                {
                    Debug.LogWarning("Resources: " + m_Path + ": no object at '" + r + "'");
                    return null;
                }
                if (typeName != null) return t.gameObject.GetComponent(typeName);
                if (type.IsAssignableFrom(typeof(GameObject))) return t.gameObject;
                if (typeof(Component).IsAssignableFrom(type)) return t.gameObject.GetComponent(type);
                return null;
            }
        }
    }

    internal static class TypeFinder
    {
        static readonly Dictionary<string, Type> s_Found = new Dictionary<string, Type>();

        internal static Type Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Type t;
            if (s_Found.TryGetValue(name, out t)) return t;
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = a.GetType(name, false);
                if (t != null) break;
            }
            if (t == null)
            {
                foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type x in types)
                        if (x != null && x.Name == name && typeof(Object).IsAssignableFrom(x)) { t = x; break; }
                    if (t != null) break;
                }
            }
            if (t != null) s_Found[name] = t;
            return t;
        }
    }
}
