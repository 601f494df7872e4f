// Stand-in for UnityEngine.GameObject: components, activation, tags/layers, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_ActiveInHierarchy;
        internal int m_SceneHandle;
        string m_Tag = "Untagged";
        int m_Layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            base.name = name;
            m_SceneHandle = SceneManager.HandleForNewObject();
            bool rect = false;
            if (components != null)
                foreach (Type t in components) if (t == typeof(RectTransform)) rect = true;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineHost.Register(this);
            Lifecycle.SyncActive(this);
            if (components != null)
                foreach (Type t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy { get { return m_ActiveInHierarchy; } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Lifecycle.SyncActive(this);
        }

        public string tag
        {
            get { return m_Tag; }
            // Any non-empty string is accepted and null or empty becomes Untagged, while Unity
            // rejects a tag that is not defined in the Tag Manager with an error.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public int layer
        {
            get { return m_Layer; }
            // Any int is stored, while Unity accepts only layers 0 to 31 and reports an error
            // otherwise.
            set { m_Layer = value; }
        }

        /// <summary>
        /// This is a plain string comparison; Unity also reports an error when the tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        internal bool IsTemplate { get { return m_SceneHandle == SceneManager.TemplateHandle; } }

        internal void MoveToScene(int handle)
        {
            m_SceneHandle = handle;
            foreach (Transform child in m_Transform.m_Children) child.m_GameObject.MoveToScene(handle);
        }

        #region Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                    return m_Transform.ReplaceWithRect();
                return componentType.IsInstanceOfType(m_Transform) ? m_Transform : null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            }
            // No DisallowMultipleComponent check is made here, while Unity refuses a second
            // component of such a type.
            Component c = (Component)Activator.CreateInstance(componentType, true);
            return AttachComponent(c, true);
        }

        internal Component AttachComponent(Component c, bool activate)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (activate) Lifecycle.ActivateComponent(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t && !c.m_Destroyed) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                Type t = c.GetType();
                if ((t.Name == type || t.FullName == type) && !c.m_Destroyed) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
                if (c is T t && !c.m_Destroyed) results.Add(t);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            return c is T t ? t : default(T);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !m_ActiveInHierarchy) return null;
            Component own = GetComponent(type);
            if (own != null) return own;
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                Component c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            Component c = GetComponentInParent(typeof(T), includeInactive);
            return c is T t ? t : default(T);
        }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.m_ActiveInHierarchy) continue;
                Component c = t.m_GameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(includeInactive, results);
        }

        void CollectInChildren<T>(bool includeInactive, List<T> results)
        {
            if (!includeInactive && !m_ActiveInHierarchy) return;
            foreach (Component c in m_Components)
                if (c is T t && !c.m_Destroyed) results.Add(t);
            foreach (Transform child in m_Transform.m_Children)
                child.m_GameObject.CollectInChildren(includeInactive, results);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInParent(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            for (Transform p = m_Transform; p != null; p = p.m_Parent)
            {
                if (!includeInactive && !p.m_GameObject.m_ActiveInHierarchy) continue;
                foreach (Component c in p.m_GameObject.m_Components)
                    if (c is T t && !c.m_Destroyed) results.Add(t);
            }
        }

        #endregion

        #region Find

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') >= 0)
            {
                bool rootOnly = name.StartsWith("/");
                string path = rootOnly ? name.Substring(1) : name;
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? null : path.Substring(slash + 1);
                foreach (GameObject go in EngineHost.LiveObjects())
                {
                    if (!go.m_ActiveInHierarchy || go.name != first) continue;
                    if (rootOnly && go.m_Transform.m_Parent != null) continue;
                    Transform found = rest == null ? go.m_Transform : go.m_Transform.Find(rest);
                    if (found != null && found.m_GameObject.m_ActiveInHierarchy) return found.m_GameObject;
                }
                return null;
            }
            foreach (GameObject go in EngineHost.LiveObjects())
                if (go.m_ActiveInHierarchy && go.name == name) return go;
            return null;
        }

        #endregion

        #region Messages

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Deliver(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        bool Deliver(string methodName, object value)
        {
            if (!m_ActiveInHierarchy) return false;
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                MethodInfo m = Lifecycle.FindMethod(c.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                Lifecycle.Call(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            return received;
        }

        #endregion
    }
}
