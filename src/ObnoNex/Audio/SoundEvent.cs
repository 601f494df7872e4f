/*
 * Holds one serializable description of a sound request: its lookup key, clip, whether it is music
 * or loops, the action, the channel, a delay and a flag about current music. The class only stores
 * these values and applies no checks. The empty constructor leaves every field at its default. The
 * second constructor sets all fields except soundAction and timeDelay, which keep Play and 0.
 */
namespace ObnoNex.Audio
{
    using System;
    using ElmeNex.Core.Utils;
    using ElmeNex.Engine.Audio;
    using UnityEngine;

    [Serializable]
    public class SoundEvent
    {
        /// <summary>
        /// These are plain values with no behaviour here; what Play, Stop and PlayQueued do is
        /// decided by the code that reads SoundAction.
        /// </summary>
        [Serializable]
        public enum SoundEventAction
        {
            Play,
            Stop,
            PlayQueued
        };

        [SerializeField]
        protected string keyName;

        [SerializeField]
        protected AudioClip audioClip;

        [SerializeField]
        protected bool isMusic;

        [SerializeField]
        protected bool loop;

        [SerializeField]
        protected SoundEventAction soundAction;

        [SerializeField]
        protected AudioChannel.ChannelType audioChannel;

        /// <summary>
        /// Stored as given; nothing in this class checks its sign or its unit.
        /// </summary>
        [SerializeField]
        protected float timeDelay;

        [SerializeField]
        protected bool ignoreCurrentMusic;

        public SoundEvent() {}

        public SoundEvent(
            string _keyName,
            AudioClip _audioClip,
            bool _isMusic,
            bool _loop,
            AudioChannel.ChannelType _audioChannel,
            bool _ignoreCurrentMusic)
        {
            keyName = _keyName;
            audioClip = _audioClip;
            isMusic = _isMusic;
            loop = _loop;
            audioChannel = _audioChannel;
            ignoreCurrentMusic = _ignoreCurrentMusic;
        }

        public string KeyName { get { return keyName; } set { keyName = value; } }

        public AudioClip AudioClip { get { return audioClip; } set { audioClip = value; } }

        public bool IsMusic { get { return isMusic; } set { isMusic = value; } }

        public bool Loop { get { return loop; } set { loop = value; } }

        public SoundEventAction SoundAction { get { return soundAction; } set { soundAction = value; } }


        public AudioChannel.ChannelType AudioChannel { get { return audioChannel; } set { audioChannel = value; } }

        public float TimeDelay { get { return timeDelay; } set { timeDelay = value; } }

        public bool IgnoreCurrentMusic { get { return ignoreCurrentMusic; } set { ignoreCurrentMusic = value; } }
    }
}
