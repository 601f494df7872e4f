// Stand-in for UnityEngine.Audio's mixer, snapshots and groups: exposed values kept in a dictionary, the last snapshot transitioned to
// recorded, groups in a tree whose levels add up.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        // Parameter names the asset exposes; when none are listed, every name is exposed (at 0 dB until set).
        [SerializeField] private string[] m_ExposedParameters = new string[0];
        [SerializeField] private List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();
        private readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();

        // The snapshot last transitioned to (null until one is), for tests to read.
        public AudioMixerSnapshot CurrentSnapshot { get; internal set; }

        private bool IsExposed(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            return m_ExposedParameters == null || m_ExposedParameters.Length == 0 || System.Array.IndexOf(m_ExposedParameters, name) >= 0;
        }

        public bool SetFloat(string name, float value)
        {
            if (!IsExposed(name)) return false;
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            if (!IsExposed(name)) return false;
            m_Values.TryGetValue(name, out value);
            return true;
        }

        // The snapshot of that name; one is made for a name the asset does not list.
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            foreach (AudioMixerSnapshot s in m_Snapshots)
                if (s != null && s.name == name) { s.audioMixer = this; return s; }
            AudioMixerSnapshot made = new AudioMixerSnapshot();
            made.name = name;
            made.audioMixer = this;
            m_Snapshots.Add(made);
            return made;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        [SerializeField] private AudioMixer m_AudioMixer;

        public AudioMixer audioMixer { get { return m_AudioMixer; } internal set { m_AudioMixer = value; } }

        // The fade is not simulated: the mixer records this snapshot at once.
        public void TransitionTo(float timeToReach)
        {
            if (m_AudioMixer != null) m_AudioMixer.CurrentSnapshot = this;
        }
    }

    // A group sends its output to its parent group; its volume is the mixer's exposed parameter named in the asset.
    public class AudioMixerGroup : Object
    {
        [SerializeField] private AudioMixer m_AudioMixer;
        [SerializeField] private AudioMixerGroup m_Parent;
        [SerializeField] private string m_VolumeParameter;

        public AudioMixer audioMixer { get { return m_AudioMixer; } }

        // The level in dB at which what plays into this group is heard: its volume and its parents', for the host to read.
        public float Level
        {
            get
            {
                float level = 0f, volume;
                for (AudioMixerGroup g = this; g != null; g = g.m_Parent)
                    if (g.m_AudioMixer != null && g.m_AudioMixer.GetFloat(g.m_VolumeParameter, out volume)) level += volume;
                return level;
            }
        }
    }
}
