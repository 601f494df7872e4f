// Stand-in for Fabric's Component: an audio node named after the event it answers, with its mixer group
// override (or its parent component's group); it plays through an AudioSource on its object, sent to that group, when
// there is one, and else as a group of the components under it; it tells the EventManager when it completes or stops.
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

		/// <summary>
		/// A component without an AudioSource plays while a component under it plays.
		/// </summary>
		public bool IsPlaying()
		{
			return playing || (GetComponent<AudioSource>() == null && ChildPlaying());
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
			{
				source.outputAudioMixerGroup = MixerGroup();
				source.Play();
			}
		}

		/// <summary>
		/// Stopping a group stops the components under it.
		/// </summary>
		internal void Stop()
		{
			AudioSource source = GetComponent<AudioSource>();
			if (source == null)
			{
				foreach (Transform child in transform)
				{
					Component component = child.GetComponent<Component>();
					if (component != null)
						component.Stop();
				}
			}
			if (!playing)
				return;
			if (source != null)
				source.Stop();
			Finish(EventNotificationType.STOP);
		}

		// Without an AudioSource a sound lasts one frame, or as long as a component under it plays; with one, as long
		// as the source plays.
		private void Update()
		{
			if (!playing)
				return;
			AudioSource source = GetComponent<AudioSource>();
			if ((source == null && Time.time > startTime && !ChildPlaying()) || (source != null && !source.isPlaying))
				Finish(EventNotificationType.COMPLETE);
		}

		private void OnDisable()
		{
			Stop();
		}

		private bool ChildPlaying()
		{
			foreach (Transform child in transform)
			{
				Component component = child.GetComponent<Component>();
				if (component != null && component.IsPlaying())
					return true;
			}
			return false;
		}

		private AudioMixerGroup MixerGroup()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component component = t.GetComponent<Component>();
				if (component != null && component._overrideAudioMixerGroup && component._audioMixerGroup != null)
					return component._audioMixerGroup;
			}
			return null;
		}

		private void Finish(EventNotificationType type)
		{
			playing = false;
			EventManager.Instance.Notify(type, gameObject.name, gameObject);
		}
	}
}
