// Stand-in for Fabric's Component: an audio node named after the event it answers, with its mixer group
// override; it plays through an AudioSource on its object when there is one, and tells the EventManager
// when it completes or stops.
using UnityEngine;
using UnityEngine.Audio;

namespace Fabric
{
	public class Component : MonoBehaviour
	{
		public bool _overrideAudioMixerGroup;
		public AudioMixerGroup _audioMixerGroup;

		private bool playing;
		private float startTime;

		public bool IsPlaying()
		{
			return playing;
		}

		/// <summary>
		/// Seconds since the component started playing; 0 when it is not playing.
		/// </summary>
		public float GetTime()
		{
			return playing ? Time.time - startTime : 0f;
		}

		internal void Play()
		{
			playing = true;
			startTime = Time.time;
			AudioSource source = GetComponent<AudioSource>();
			if (source != null)
				source.Play();
		}

		internal void Stop()
		{
			if (!playing)
				return;
			AudioSource source = GetComponent<AudioSource>();
			if (source != null)
				source.Stop();
			Finish(EventNotificationType.STOP);
		}

		// Without an AudioSource a sound lasts one frame; with one, as long as the source plays.
		private void Update()
		{
			if (!playing)
				return;
			AudioSource source = GetComponent<AudioSource>();
			if ((source == null && Time.time > startTime) || (source != null && !source.isPlaying))
				Finish(EventNotificationType.COMPLETE);
		}

		private void OnDisable()
		{
			Stop();
		}

		private void Finish(EventNotificationType type)
		{
			playing = false;
			EventManager.Instance.Notify(type, gameObject.name, gameObject);
		}
	}
}
