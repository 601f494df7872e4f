using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElmeNex.Engine.Audio
{
    /// <summary>
    /// One output channel of SoundManager5: its own volume (in decibels, 0 is unity gain and -80
    /// silent) and a pool of AudioSources that play its sounds.
    /// </summary>
    [Serializable]
    public class AudioChannel
    {
        public enum ChannelType
        {
            SFX = 0,
            Music = 1,
            BoardSfx = 2,
            UI = 3,
            VO = 4,
        }

        public float volume = 0f;
        public AudioPoolManager audioPoolManager;

        public AudioChannel(GameObject holder)
        {
            audioPoolManager = new AudioPoolManager(holder);
        }
    }

    [Serializable]
    public class AudioPoolManager
    {
        public AudioPool GeneralPool;

        public AudioPoolManager(GameObject holder)
        {
            GeneralPool = new AudioPool(holder);
        }
    }

    /// <summary>
    /// AudioSources on one GameObject. A free source is one that is not playing; when all are busy
    /// a new one is added, up to MAX_SOURCES, after which the oldest one is taken over.
    /// </summary>
    [Serializable]
    public class AudioPool
    {
        public const int MAX_SOURCES = 16;

        private readonly GameObject holder;
        private readonly List<AudioSource> sources = new List<AudioSource>();
        private int nextToReuse = 0;

        public AudioPool(GameObject _holder)
        {
            holder = _holder;
        }

        public List<AudioSource> Sources
        {
            get { return sources; }
        }

        public AudioSource GetFreeAudioSource()
        {
            sources.RemoveAll(source => source == null);
            for (int i = 0; i < sources.Count; i++)
            {
                if (!sources[i].isPlaying)
                {
                    return sources[i];
                }
            }
            if (sources.Count < MAX_SOURCES)
            {
                AudioSource source = holder.AddComponent<AudioSource>();
                source.playOnAwake = false;
                sources.Add(source);
                return source;
            }
            nextToReuse = (nextToReuse + 1) % sources.Count;
            sources[nextToReuse].Stop();
            return sources[nextToReuse];
        }

        /// <summary>
        /// The first source of the pool that is playing this clip, or null.
        /// </summary>
        public AudioSource FindAudioSourceForClip(AudioClip clip)
        {
            for (int i = 0; i < sources.Count; i++)
            {
                if (sources[i] != null && sources[i].isPlaying && sources[i].clip == clip)
                {
                    return sources[i];
                }
            }
            return null;
        }
    }
}
