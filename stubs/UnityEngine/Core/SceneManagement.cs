// Stand-in for UnityEngine.SceneManagement: scenes known by name, loaded on the host's frames; a scene's root objects
// are created by EngineHost.SceneBuilder (the player), a single load first destroys what DontDestroyOnLoad did not keep.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        internal SceneManager.SceneData Data { get { return SceneManager.DataOf(m_Handle); } }

        public string name { get { SceneManager.SceneData d = Data; return d != null ? d.Name : null; } }
        public bool isLoaded { get { SceneManager.SceneData d = Data; return d != null && d.IsLoaded; } }

        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is Scene s && s.m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
        public override string ToString() { return name ?? "(invalid scene)"; }
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int Handle;
            public string Name;
            public string Path;
            public int BuildIndex;
            public bool IsLoaded;
        }

        internal const int TemplateHandle = -1;

        static readonly Dictionary<int, SceneData> s_Data = new Dictionary<int, SceneData>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<string> s_AutoIndexed = new List<string>();
        static int s_NextHandle;
        static int s_Active;
        static int s_DontDestroy;
        static int s_Building;
        internal static int s_TemplateMode;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        #region Internal

        internal static SceneData DataOf(int handle)
        {
            SceneData d;
            return s_Data.TryGetValue(handle, out d) ? d : null;
        }

        static SceneData NewScene(string name, int buildIndex)
        {
            SceneData d = new SceneData
            {
                Handle = ++s_NextHandle,
                Name = name,
                Path = "Assets/Scenes/" + name + ".unity",
                BuildIndex = buildIndex,
                IsLoaded = true,
            };
            s_Data[d.Handle] = d;
            return d;
        }

        internal static int HandleForNewObject()
        {
            if (s_TemplateMode > 0) return TemplateHandle;
            if (s_Building != 0) return s_Building;
            if (s_Active == 0)
            {
                SceneData d = NewScene("Untitled", -1);
                s_Loaded.Add(d);
                s_Active = d.Handle;
            }
            return s_Active;
        }

        internal static bool IsLoadedHandle(int handle)
        {
            SceneData d = DataOf(handle);
            return d != null && d.IsLoaded;
        }

        internal static int DontDestroyScene
        {
            get
            {
                if (s_DontDestroy == 0) s_DontDestroy = NewScene("DontDestroyOnLoad", -1).Handle;
                return s_DontDestroy;
            }
        }

        internal static void Reset()
        {
            s_Data.Clear();
            s_Loaded.Clear();
            s_Active = 0;
            s_DontDestroy = 0;
            s_Building = 0;
            s_TemplateMode = 0;
            foreach (string name in s_AutoIndexed) EngineHost.BuildScenes.Remove(name);
            s_AutoIndexed.Clear();
        }

        /// <summary>
        /// Unity refuses to load a scene that is missing from the build settings. Here, an unknown
        /// name is appended to EngineHost.BuildScenes and given the next index, and Reset removes
        /// these added names.
        /// </summary>
        static int BuildIndexOf(string name)
        {
            int i = EngineHost.BuildScenes.IndexOf(name);
            if (i >= 0) return i;
            EngineHost.BuildScenes.Add(name);
            s_AutoIndexed.Add(name);
            return EngineHost.BuildScenes.Count - 1;
        }

        static void PerformLoad(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                EngineHost.DestroyScenesObjects(go => go.m_SceneHandle != s_DontDestroy);
                foreach (SceneData old in s_Loaded.ToArray()) Unloaded(old);
            }
            SceneData d = NewScene(name, BuildIndexOf(name));
            s_Loaded.Add(d);
            Scene scene = new Scene(d.Handle);
            if (mode == LoadSceneMode.Single || s_Active == 0)
            {
                Scene previous = new Scene(s_Active);
                s_Active = d.Handle;
                Time.LevelLoaded();
                activeSceneChanged?.Invoke(previous, scene);
            }
            int outer = s_Building;
            s_Building = d.Handle;
            try
            {
                Lifecycle.Deferred(() => EngineHost.SceneBuilder?.Invoke(scene));
            }
            finally
            {
                s_Building = outer;
            }
            sceneLoaded?.Invoke(scene, mode);
        }

        static void Unloaded(SceneData d)
        {
            d.IsLoaded = false;
            s_Loaded.Remove(d);
            if (s_Active == d.Handle) s_Active = s_Loaded.Count > 0 ? s_Loaded[0].Handle : 0;
            sceneUnloaded?.Invoke(new Scene(d.Handle));
        }

        static AsyncOperation Queue(string name, LoadSceneMode mode, bool async)
        {
            AsyncOperation op = new AsyncOperation();
            if (name == null) { op.Complete(); return op; }
            op.m_Tick = o =>
            {
                // Progress rises by a fixed 0.3 per tick (0.3, 0.6, 0.9) rather than tracking real
                // loading work. An async load therefore activates on its fourth tick at the
                // earliest, and only once allowSceneActivation is true.
                if (async && o.m_Progress < 0.9f)
                {
                    o.m_Progress = Mathf.Min(0.9f, o.m_Progress + 0.3f);
                    return false;
                }
                if (!o.allowSceneActivation) return false;
                PerformLoad(name, mode);
                return true;
            };
            EngineHost.AddOperation(op);
            return op;
        }

        #endregion

        public static int sceneCount { get { return s_Loaded.Count; } }

        public static Scene GetActiveScene()
        {
            if (s_Active == 0) HandleForNewObject();
            return new Scene(s_Active);
        }

        public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index].Handle); }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData d in s_Loaded)
                if (d.Name == name || d.Path == name) return new Scene(d.Handle);
            return new Scene(0);
        }

        public static void LoadScene(string sceneName) { Queue(sceneName, LoadSceneMode.Single, false); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Queue(sceneName, LoadSceneMode.Single, true); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(sceneName, mode, true); }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData d = scene.Data;
            // Unity will not unload the last loaded scene, but this accepts it. Afterwards no
            // scene is active, and the next new object or GetActiveScene call creates an
            // "Untitled" scene.
            if (d == null || !d.IsLoaded || d.Handle == s_DontDestroy) return null;
            AsyncOperation op = new AsyncOperation();
            op.m_Tick = o =>
            {
                if (d.IsLoaded)
                {
                    EngineHost.DestroyScenesObjects(go => go.m_SceneHandle == d.Handle);
                    Unloaded(d);
                }
                return true;
            };
            EngineHost.AddOperation(op);
            return op;
        }
    }
}
