using UnityEngine;

namespace ElmeNex.Core.Utils
{
    /// <summary>
    /// Lazy singleton for MonoBehaviours. Instance looks in the scene first, then tries the
    /// Resources/Singleton/{TypeName} prefab, and only then builds a bare GameObject named after T.
    /// After application quit it returns null so that no object is created during teardown.
    /// Derived classes keep their own private Awake; OnDestroy is virtual and must call base.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;
        private static int quitFrame = -1;
        private static bool creating = false;

        public static T Instance
        {
            get
            {
                if (ApplicationIsQuitting)
                {
                    Debug.LogWarning(string.Format("[Singleton] Instance '{0}' already destroyed on application quit. Won't create again - returning null.", typeof(T)));
                    return null;
                }

                if (instance == null && !Find() && !creating)
                {
                    Create();
                }
                return instance;
            }
        }

        /// <summary>
        /// True when an instance is alive (already known or present in the scene). Never creates one.
        /// </summary>
        public static bool IsInstanceValid
        {
            get { return !ApplicationIsQuitting && (instance != null || Find()); }
        }

        /// <summary>
        /// Set by OnApplicationQuit; a world that starts over clears it.
        /// </summary>
        private static bool ApplicationIsQuitting
        {
            get { return quitFrame >= 0; }
        }

        static Singleton()
        {
            EngineHost.OnReset += () => quitFrame = -1;
        }

        private static bool Find()
        {
            T[] found = FindObjectsOfType<T>();
            if (found.Length == 0)
            {
                return false;
            }
            if (found.Length > 1)
            {
                Debug.LogError(string.Format("[Singleton] There should never be more than 1 {0}; using '{1}'.", typeof(T), found[0].name));
            }
            Register(found[0]);
            return true;
        }

        private static void Create()
        {
            creating = true;
            try
            {
                GameObject singleton;
                GameObject res = Resources.Load(string.Format("Singleton/{0}", typeof(T).Name)) as GameObject;
                if (res != null)
                {
                    // The far-off position keeps the prefab out of view until it is parented or shown.
                    singleton = Instantiate(res, new Vector3(1000, 1000, 0), Quaternion.identity) as GameObject;
                }
                else
                {
                    singleton = new GameObject();
                    singleton.AddComponent<T>();
                }
                singleton.name = typeof(T).Name;
                T component = singleton.GetComponent<T>();
                if (component == null)
                {
                    Debug.LogError(string.Format("[Singleton] The prefab Singleton/{0} has no {0} component.", typeof(T).Name));
                    return;
                }
                Register(component);
                Debug.Log(string.Format("[Singleton] An instance of {0} is needed in the scene, so '{1}' was created.", typeof(T), singleton.name));
            }
            finally
            {
                creating = false;
            }
        }

        private static void Register(T component)
        {
            instance = component;
            Singleton<T> singleton = component as Singleton<T>;
            if (singleton != null)
            {
                singleton.OnInstanceRegistered();
            }
        }

        /// <summary>
        /// Called once when this object becomes the instance (found in the scene or created).
        /// </summary>
        protected virtual void OnInstanceRegistered()
        {
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        protected virtual void OnApplicationQuit()
        {
            quitFrame = Time.frameCount;
        }
    }
}
