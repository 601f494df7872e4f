/*
 * Plays clips through pooled AudioSources grouped by channel. getChannel creates a channel and its
 * holder object the first time a type is asked for. Each play takes a source from that channel's
 * pool, and ApplyVolume sets the source's volume from the master and channel decibels. The volume
 * setters store decibels and re-apply them to every pooled source. MusicFadeIn and Fade share
 * currentMusic: a fade only drives its new source while that source is still the current music.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

namespace ElmeNex.Engine.Audio
{
    /// <summary>
    /// Plain Unity sound player: one AudioChannel (with its pool of AudioSources) per channel type,
    /// a music channel that fades, and master / music / sfx volumes in decibels (-80 is silent,
    /// 0 unity gain). A source's volume is the product of the master and its channel gains.
    /// </summary>
    public class SoundManager5 : Singleton<SoundManager5>
    {
        public const float MIN_VOLUME = -80f;
        public const float DEFAULT_VOLUME = 0f;

        /// <summary>
        /// Filled only by getChannel and never emptied; ApplyVolumes reaches just the channels made
        /// so far.
        /// </summary>
        private readonly Dictionary<AudioChannel.ChannelType, AudioChannel> channels = new Dictionary<AudioChannel.ChannelType, AudioChannel>();
        private float masterVolume = DEFAULT_VOLUME;
        /// <summary>
        /// The source that the last MusicFadeIn started. A Fade whose source is no longer this one
        /// leaves that source alone.
        /// </summary>
        private AudioSource currentMusic;
        private AudioListener ownListener;
        private GameObject listener3d;

        #region Channels
        public AudioChannel getChannel(AudioChannel.ChannelType type)
        {
            AudioChannel channel;
            if (!channels.TryGetValue(type, out channel))
            {
                // The holder is named after the type, for example MusicChannel. As a child of this
                // manager, its sources are destroyed with the manager.
                GameObject holder = new GameObject(type + "Channel");
                holder.transform.SetParent(transform, false);
                channel = new AudioChannel(holder);
                channels.Add(type, channel);
            }
            return channel;
        }

        private static float ToGain(float decibels)
        {
            // Decibels to linear gain, 10^(dB/20): 0 gives 1, -6 gives about 0.5 and -20 gives
            // 0.1. -80 and below give exactly 0 instead of 0.0001.
            return decibels <= MIN_VOLUME ? 0f : Mathf.Pow(10f, decibels / 20f);
        }

        private void ApplyVolume(AudioChannel channel, AudioSource source, float fade = 1f)
        {
            // The gains multiply, then the fade is applied. Master -6 dB (0.5) and channel -20 dB
            // (0.1) give 0.05, or half of that at fade 0.5. Positive decibels cannot push the
            // volume past 1.
            source.volume = Mathf.Clamp01(ToGain(masterVolume) * ToGain(channel.volume) * fade);
        }

        private void ApplyVolumes()
        {
            foreach (AudioChannel channel in channels.Values)
            {
                foreach (AudioSource source in channel.audioPoolManager.GeneralPool.Sources)
                {
                    if (source != null)
                    {
                        // Fade is 1 here, so a source in the middle of a music fade jumps to full
                        // level until Fade's next frame writes its fraction again.
                        ApplyVolume(channel, source);
                    }
                }
            }
        }
        #endregion

        #region Play
        public AudioSource PlaySound(AudioClip clip, bool loop, Action onFinished, AudioChannel.ChannelType channelType)
        {
            if (clip == null)
            {
                return null;
            }
            AudioChannel channel = getChannel(channelType);
            // When all sixteen sources are busy, this one has just been stopped and taken from
            // another sound.
            AudioSource source = channel.audioPoolManager.GeneralPool.GetFreeAudioSource();
            source.clip = clip;
            source.loop = loop;
            ApplyVolume(channel, source);
            source.Play();
            if (onFinished != null)
            {
                StartCoroutine(WaitEnd(source, clip, onFinished));
            }
            return source;
        }

        public void PlayDelayedSound(AudioClip clip, float delay, bool loop, AudioChannel.ChannelType channelType)
        {
            StartCoroutine(PlayAfter(clip, delay, loop, channelType));
        }

        private IEnumerator PlayAfter(AudioClip clip, float delay, bool loop, AudioChannel.ChannelType channelType)
        {
            yield return new WaitForSeconds(delay);
            PlaySound(clip, loop, null, channelType);
        }

        private IEnumerator WaitEnd(AudioSource source, AudioClip clip, Action onFinished)
        {
            // Waits the clip's length in scaled time, then waits while the source still plays the
            // same clip. A looping sound reports only when it is stopped or given another clip,
            // and a destroyed source ends the wait.
            yield return new WaitForSeconds(clip.length);
            yield return new WaitWhile(() => source != null && source.isPlaying && source.clip == clip);
            onFinished();
        }

        public void PlayBoardFx(AudioClip clip)
        {
            PlaySound(clip, false, null, AudioChannel.ChannelType.BoardSfx);
        }

        /// <summary>
        /// The new music fades in over fadeTime seconds while the current one fades out. If the same
        /// clip is already playing and ignoreCurrentMusic is false, nothing changes.
        /// </summary>
        public void MusicFadeIn(AudioClip clip, float fadeTime, bool loop, bool ignoreCurrentMusic)
        {
            if (clip == null)
            {
                return;
            }
            // With ignoreCurrentMusic set, the same clip starts again on another source and
            // crossfades with itself.
            if (!ignoreCurrentMusic && currentMusic != null && currentMusic.isPlaying && currentMusic.clip == clip)
            {
                return;
            }
            AudioChannel channel = getChannel(AudioChannel.ChannelType.Music);
            AudioSource previous = currentMusic;
            currentMusic = channel.audioPoolManager.GeneralPool.GetFreeAudioSource();
            currentMusic.clip = clip;
            currentMusic.loop = loop;
            // Starts silent, so nothing is heard at full level before the first Fade frame.
            ApplyVolume(channel, currentMusic, 0f);
            currentMusic.Play();
            StartCoroutine(Fade(channel, currentMusic, previous, fadeTime));
        }

        private IEnumerator Fade(AudioChannel channel, AudioSource fadingIn, AudioSource fadingOut, float fadeTime)
        {
            float elapsed = 0f;
            while (elapsed < fadeTime)
            {
                // Uses unscaled time, so a fade still runs when Time.timeScale is 0. With fadeTime
                // 2, after 0.5 s t is 0.25: the new music plays at a quarter of its gain and the
                // old at three quarters.
                elapsed += Time.unscaledDeltaTime;
                float t = fadeTime > 0f ? Mathf.Clamp01(elapsed / fadeTime) : 1f;
                // If a later MusicFadeIn took over, this source becomes that call's fadingOut, and
                // that call's own Fade lowers it.
                if (fadingIn != null && fadingIn == currentMusic)
                {
                    ApplyVolume(channel, fadingIn, t);
                }
                if (fadingOut != null)
                {
                    ApplyVolume(channel, fadingOut, 1f - t);
                }
                yield return null;
            }
            // A source that the pool has handed back out as the current music again keeps playing.
            if (fadingOut != null && fadingOut != currentMusic)
            {
                fadingOut.Stop();
            }
            if (fadingIn != null && fadingIn == currentMusic)
            {
                // Needed when fadeTime is 0 or less: then the loop never ran and the source is
                // still silent.
                ApplyVolume(channel, fadingIn);
            }
        }
        #endregion

        #region Volumes
        public void SetMasterVolume(float decibels)
        {
            // Stored as given; -80 dB or lower silences every channel.
            masterVolume = decibels;
            ApplyVolumes();
        }

        public void ResetMasterVolume()
        {
            SetMasterVolume(DEFAULT_VOLUME);
        }

        public void SetMusicVolume(float decibels)
        {
            getChannel(AudioChannel.ChannelType.Music).volume = decibels;
            ApplyVolumes();
        }

        public void ResetMusicVolume()
        {
            SetMusicVolume(DEFAULT_VOLUME);
        }

        public float GetMusicVolume()
        {
            return getChannel(AudioChannel.ChannelType.Music).volume;
        }

        /// <summary>
        /// Every channel but music follows the sfx volume.
        /// </summary>
        public void SetMasterSFXVolume(float decibels)
        {
            // Creates any channel not made yet, so BoardSfx, UI and VO get the value even before
            // they first play.
            foreach (AudioChannel.ChannelType type in Enum.GetValues(typeof(AudioChannel.ChannelType)))
            {
                if (type != AudioChannel.ChannelType.Music)
                {
                    getChannel(type).volume = decibels;
                }
            }
            ApplyVolumes();
        }

        public void ResetSFXVolume()
        {
            SetMasterSFXVolume(DEFAULT_VOLUME);
        }

        public float GetSFXVolume()
        {
            // SFX stands for all non-music channels, which SetMasterSFXVolume keeps equal.
            return getChannel(AudioChannel.ChannelType.SFX).volume;
        }
        #endregion

        #region 3D Listener
        /// <summary>
        /// Moves the listening point to the given object (a camera, usually): it gets an enabled
        /// AudioListener and this manager's own listener is switched off.
        /// </summary>
        public bool Enable3dListener(GameObject listener)
        {
            if (listener == null)
            {
                return false;
            }
            AudioListener audioListener = listener.GetComponent<AudioListener>();
            if (audioListener == null)
            {
                audioListener = listener.AddComponent<AudioListener>();
            }
            audioListener.enabled = true;
            if (ownListener != null)
            {
                // Switches the manager's own listener off so it does not listen alongside the new
                // one. Before any Disable3dListener call there is none to switch off.
                ownListener.enabled = false;
            }
            // Remembered so that Disable3dListener(null) knows which object to switch off.
            listener3d = listener;
            return true;
        }

        /// <summary>
        /// Gives the listening point back to this manager. With null, whatever object had it.
        /// </summary>
        public void Disable3dListener(GameObject listener)
        {
            GameObject target = listener != null ? listener : listener3d;
            if (target != null)
            {
                AudioListener audioListener = target.GetComponent<AudioListener>();
                if (audioListener != null)
                {
                    audioListener.enabled = false;
                }
            }
            if (target == listener3d)
            {
                listener3d = null;
            }
            if (ownListener == null)
            {
                // The manager gets its own listener the first time the listening point is given
                // back.
                ownListener = gameObject.AddComponent<AudioListener>();
            }
            ownListener.enabled = true;
        }
        #endregion
    }
}
