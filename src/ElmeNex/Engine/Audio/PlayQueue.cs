using ElmeNex.Core.Utils;
using UnityEngine;

namespace ElmeNex.Engine.Audio
{
    /// <summary>
    /// Plays one clip as many times as it is asked, one after the other: each play waits a random
    /// time between minDelay and maxDelay after the previous one, so bursts of the same sound are
    /// spread out instead of stacking.
    /// </summary>
    public class PlayQueue : MonoBehaviour
    {
        private AudioClip clip;
        private float minDelay;
        private float maxDelay;
        private int pending = 0;
        private float nextPlayTime = 0f;

        public AudioClip Clip
        {
            get { return clip; }
        }

        public void InitializePlayQueue(AudioClip _clip, float _minDelay, float _maxDelay)
        {
            clip = _clip;
            minDelay = _minDelay;
            maxDelay = _maxDelay;
        }

        public void PlayQueued()
        {
            pending++;
        }

        private void Update()
        {
            if (pending > 0 && Time.time >= nextPlayTime)
            {
                pending--;
                Singleton<SoundManager5>.Instance.PlaySound(clip, false, null, AudioChannel.ChannelType.SFX);
                nextPlayTime = Time.time + Random.Range(minDelay, maxDelay);
            }
        }
    }
}
