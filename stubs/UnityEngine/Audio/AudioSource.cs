// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener: no sound, but a source knows whether it plays, in simulated time,
// and the mixer group it plays into.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        // A blank clip lasts 0 s; Create gives one of a known length (samples / frequency).
        public float length { get { return m_Length; } }
    }

    public class AudioSource : Behaviour
    {
        // Every clip any source started, in order, for tests to read; cleared when the engine resets.
        public static readonly List<AudioClip> PlayedClips = new List<AudioClip>();

        static AudioSource() { EngineHost.OnReset += () => PlayedClips.Clear(); }

        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private Audio.AudioMixerGroup m_OutputAudioMixerGroup;
        private bool m_Playing;
        private float m_Time;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }

        // A non-looping clip stops by itself once its length has passed.
        public bool isPlaying { get { return m_Playing; } }

        public void Play()
        {
            m_Playing = true;
            m_Time = 0f;
            if (m_Clip != null) PlayedClips.Add(m_Clip);
        }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null) Play();
        }

        private void OnDisable()
        {
            Stop();
        }

        private void Update()
        {
            if (!m_Playing) return;
            m_Time += Time.deltaTime;
            if (m_Clip == null || (!m_Loop && m_Time >= m_Clip.length)) Stop();
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
