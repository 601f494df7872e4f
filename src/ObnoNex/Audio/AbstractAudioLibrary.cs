using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the audio libraries: a component that knows the audio event names of one part of the
/// game (board, map, game UI) and sends them through the AudioEventsBroadcaster.
/// </summary>
public abstract class AbstractAudioLibrary : MonoBehaviour
{
	/// <summary>
	/// Plays the event; an empty name plays nothing.
	/// </summary>
	public void ReproduceAudioEvent(string audioEvent)
	{
		AudioEventsBroadcaster.SendAudioEvent(audioEvent, MasterSoundManager.EventOption.PLAY, null);
	}

	/// <summary>
	/// Plays the event after delay seconds, unless this library is destroyed first.
	/// </summary>
	public void ReproduceAudioEventDelayed(string audioEvent, float delay)
	{
		if (delay <= 0f)
		{
			ReproduceAudioEvent(audioEvent);
			return;
		}
		StartCoroutine(PlayAfter(audioEvent, delay));
	}

	private IEnumerator PlayAfter(string audioEvent, float delay)
	{
		yield return new WaitForSeconds(delay);
		ReproduceAudioEvent(audioEvent);
	}
}
