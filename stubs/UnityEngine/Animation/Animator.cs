// Stand-in for UnityEngine.Animator and its assets: parameters kept, one current state per layer advancing in simulated time, states changed by Play or by triggers;
// the clip events of the current state (the clip of its name) call the methods of the animator's GameObject when its time passes them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // A clip event: the method functionName of the animator's GameObject scripts, with the parameter its signature asks for.
    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public string stringParameter = "";
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        [SerializeField] private float m_Length;
        [SerializeField] private bool m_Loop;
        [SerializeField] private AnimationEvent[] m_Events = new AnimationEvent[0];

        public float length { get { return m_Length; } }
        public bool isLooping { get { return m_Loop; } }

        internal AnimationEvent[] Events { get { return m_Events ?? new AnimationEvent[0]; } }
    }

    // A transition in a controller asset (stand-in data): on its layer, from a state (empty = any state) to another
    // when the parameter (a trigger, consumed, or a true bool) is set, or, with no parameter, when `from` has played to its end.
    [Serializable]
    public class AnimatorTransitionRule
    {
        public int layer;
        public string from;
        public string to;
        public string parameter;
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] m_AnimationClips = new AnimationClip[0];
        // Entry state of each layer ("" when not given).
        [SerializeField] private string[] m_EntryStates = new string[0];
        [SerializeField] private AnimatorTransitionRule[] m_Transitions = new AnimatorTransitionRule[0];
        [SerializeField] private StateMachineBehaviour[] m_Behaviours = new StateMachineBehaviour[0];

        internal int LayerCount { get { return Math.Max(1, m_EntryStates != null ? m_EntryStates.Length : 0); } }
        internal string EntryState(int layer) { return m_EntryStates != null && layer < m_EntryStates.Length ? m_EntryStates[layer] ?? "" : ""; }
        internal AnimatorTransitionRule[] Transitions { get { return m_Transitions ?? new AnimatorTransitionRule[0]; } }
        internal StateMachineBehaviour[] Behaviours { get { return m_Behaviours ?? new StateMachineBehaviour[0]; } }

        // A state plays the clip of its name; 1 s when there is none.
        internal float StateLength(string state)
        {
            AnimationClip c = StateClip(state);
            return c != null && c.length > 0f ? c.length : 1f;
        }

        internal AnimationClip StateClip(string state)
        {
            if (m_AnimationClips != null)
                foreach (AnimationClip c in m_AnimationClips)
                    if (c != null && c.name == state) return c;
            return null;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        private string m_Name;
        private float m_Time;
        private float m_Length;

        internal AnimatorStateInfo(string name, float time, float length)
        {
            m_Name = name ?? "";
            m_Time = time;
            m_Length = length;
        }

        // Whole loops count in the integer part, as in Unity.
        public float normalizedTime { get { return m_Length > 0f ? m_Time / m_Length : 0f; } }
        public float length { get { return m_Length; } }
        public int fullPathHash { get { return Animator.StringToHash(m_Name ?? ""); } }

        public bool IsName(string name) { return name == (m_Name ?? "") || name == "Base Layer." + m_Name; }
    }

    public class Animator : Behaviour
    {
        private sealed class Layer
        {
            public string state;
            public float time;
            public bool entered;    // set on entering a state: its events at time 0 are still due
        }

        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private float m_Speed = 1f;

        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly List<string> m_PendingTriggers = new List<string>();
        private readonly List<Layer> m_Layers = new List<Layer>();
        private StateMachineBehaviour[] m_Behaviours;

        // Every trigger set on this animator, in order, for tests to read.
        public List<string> FiredTriggers { get; } = new List<string>();

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        // Unity's hash of a name (CRC-32 of its UTF-8 bytes).
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return (int)~crc;
        }

        #region Parameters

        public void SetTrigger(string name)
        {
            if (!m_PendingTriggers.Contains(name)) m_PendingTriggers.Add(name);
            FiredTriggers.Add(name);
        }

        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public bool GetBool(string name) { bool v; return m_PendingTriggers.Contains(name) || (m_Bools.TryGetValue(name, out v) && v); }

        public void SetInteger(string name, int value) { m_Ints[name] = value; }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        #endregion

        #region States

        public void Play(string stateName) { Play(stateName, 0, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (layer < 0) layer = 0;
            Enter(layer, stateName, float.IsInfinity(normalizedTime) ? 0f : normalizedTime * Length(stateName));
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Layer l = LayerAt(layerIndex);
            return new AnimatorStateInfo(l.state, l.time, Length(l.state));
        }

        private float Length(string state) { return m_Controller != null ? m_Controller.StateLength(state) : 1f; }

        private Layer LayerAt(int index)
        {
            while (m_Layers.Count <= index)
                m_Layers.Add(new Layer { state = m_Controller != null ? m_Controller.EntryState(m_Layers.Count) : "", entered = true });
            return m_Layers[index];
        }

        private void Enter(int layer, string state, float time)
        {
            Layer l = LayerAt(layer);
            StateMachineBehaviour[] behaviours = Behaviours();
            foreach (StateMachineBehaviour b in behaviours) b.OnStateExit(this, GetCurrentAnimatorStateInfo(layer), layer);
            l.state = state ?? "";
            l.time = time;
            l.entered = true;
            foreach (StateMachineBehaviour b in behaviours) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(layer), layer);
        }

        // Each animator works on its own copies of the controller's state behaviours, as in Unity.
        private StateMachineBehaviour[] Behaviours()
        {
            if (m_Behaviours == null)
            {
                List<StateMachineBehaviour> copies = new List<StateMachineBehaviour>();
                if (m_Controller != null)
                    foreach (StateMachineBehaviour b in m_Controller.Behaviours)
                        if (b != null) copies.Add(Instantiate(b));
                m_Behaviours = copies.ToArray();
            }
            return m_Behaviours;
        }

        #endregion

        private void Update()
        {
            float dt = Time.deltaTime * m_Speed;
            AnimatorTransitionRule[] rules = m_Controller != null ? m_Controller.Transitions : new AnimatorTransitionRule[0];
            if (rules.Length == 0)
            {
                // No transitions given: a trigger takes layer 0 to the state of its name.
                string[] triggers = m_PendingTriggers.ToArray();
                m_PendingTriggers.Clear();
                foreach (string trigger in triggers) Enter(0, trigger, 0f);
            }
            int layers = Math.Max(m_Layers.Count, m_Controller != null ? m_Controller.LayerCount : 0);
            foreach (AnimatorTransitionRule r in rules) if (r != null) layers = Math.Max(layers, r.layer + 1);
            for (int i = 0; i < layers; i++)
            {
                Layer l = LayerAt(i);
                string state = l.state;
                float from = l.time;
                bool entered = l.entered;
                l.entered = false;
                l.time += dt;
                FireEvents(state, from, l.time, entered);
                if (this == null || !isActiveAndEnabled) return;
                if (l.state != state) continue;
                foreach (AnimatorTransitionRule r in rules)
                {
                    if (r == null || r.layer != i || (!string.IsNullOrEmpty(r.from) && r.from != l.state)) continue;
                    bool fire;
                    if (string.IsNullOrEmpty(r.parameter)) fire = l.time >= Length(l.state) && l.state != r.to;
                    else fire = m_PendingTriggers.Remove(r.parameter) || (l.state != r.to && GetBool(r.parameter));
                    if (fire) { Enter(i, r.to, 0f); break; }
                }
                foreach (StateMachineBehaviour b in Behaviours()) b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(i), i);
            }
        }

        // The state's clip events whose time lies in (from, to] (from included just after entering), each loop of a looping clip.
        private void FireEvents(string state, float from, float to, bool entered)
        {
            AnimationClip clip = m_Controller != null ? m_Controller.StateClip(state) : null;
            if (clip == null || clip.Events.Length == 0 || to < from) return;
            float len = clip.length > 0f ? clip.length : 1f;
            int first = clip.isLooping ? (int)Math.Floor(from / len) : 0, last = clip.isLooping ? (int)Math.Floor(to / len) : 0;
            for (int k = first; k <= last; k++)
                foreach (AnimationEvent e in clip.Events)
                {
                    if (e == null) continue;
                    float at = k * len + e.time;
                    if (!(at > from || (entered && at >= from)) || at > to) continue;
                    SendEvent(e);
                    if (this == null || !isActiveAndEnabled) return;
                }
        }

        // As Unity: every script on this GameObject with a method of that name gets it, with the parameter its signature asks for.
        private void SendEvent(AnimationEvent e)
        {
            bool received = false;
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                if (mb == null || string.IsNullOrEmpty(e.functionName)) continue;
                foreach (MethodInfo m in Messages.ByName(mb.GetType(), e.functionName))
                {
                    object[] args;
                    if (!EventArgs(m, e, out args)) continue;
                    received = true;
                    Lifecycle.Call(mb, m, args);
                    break;
                }
            }
            if (!received) Debug.LogError("AnimationEvent '" + e.functionName + "' on animator " + name + " has no receiver!");
        }

        private static bool EventArgs(MethodInfo m, AnimationEvent e, out object[] args)
        {
            ParameterInfo[] ps = m.GetParameters();
            args = null;
            if (ps.Length == 0) return true;
            Type p = ps[0].ParameterType;
            if (p == typeof(AnimationEvent)) args = new object[] { e };
            else if (p == typeof(float)) args = new object[] { e.floatParameter };
            else if (p == typeof(int)) args = new object[] { e.intParameter };
            else if (p == typeof(string)) args = new object[] { e.stringParameter };
            else if (typeof(Object).IsAssignableFrom(p) && (e.objectReferenceParameter == null || p.IsInstanceOfType(e.objectReferenceParameter)))
                args = new object[] { e.objectReferenceParameter };
            return args != null;
        }
    }
}
