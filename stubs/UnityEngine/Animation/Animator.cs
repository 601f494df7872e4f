// Stand-in for UnityEngine.Animator and its assets: parameters kept, one current state per layer advancing in simulated time, states changed by Play or by triggers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        [SerializeField] private float m_Length;

        public float length { get { return m_Length; } }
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

        public AnimationClip[] animationClips { get { return m_AnimationClips != null ? (AnimationClip[])m_AnimationClips.Clone() : new AnimationClip[0]; } }

        internal string EntryState(int layer) { return m_EntryStates != null && layer < m_EntryStates.Length ? m_EntryStates[layer] ?? "" : ""; }
        internal AnimatorTransitionRule[] Transitions { get { return m_Transitions ?? new AnimatorTransitionRule[0]; } }
        internal StateMachineBehaviour[] Behaviours { get { return m_Behaviours ?? new StateMachineBehaviour[0]; } }

        // A state plays the clip of its name; 1 s when there is none.
        internal float StateLength(string state)
        {
            if (m_AnimationClips != null)
                foreach (AnimationClip c in m_AnimationClips)
                    if (c != null && c.name == state && c.length > 0f) return c.length;
            return 1f;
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

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; m_Behaviours = null; } }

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
        public int GetInteger(string name) { int v; return m_Ints.TryGetValue(name, out v) ? v : 0; }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }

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
                m_Layers.Add(new Layer { state = m_Controller != null ? m_Controller.EntryState(m_Layers.Count) : "" });
            return m_Layers[index];
        }

        private void Enter(int layer, string state, float time)
        {
            Layer l = LayerAt(layer);
            StateMachineBehaviour[] behaviours = Behaviours();
            foreach (StateMachineBehaviour b in behaviours) b.OnStateExit(this, GetCurrentAnimatorStateInfo(layer), layer);
            l.state = state ?? "";
            l.time = time;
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
            int layers = m_Layers.Count;
            foreach (AnimatorTransitionRule r in rules) if (r != null) layers = Math.Max(layers, r.layer + 1);
            for (int i = 0; i < layers; i++)
            {
                Layer l = LayerAt(i);
                l.time += dt;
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
    }
}
