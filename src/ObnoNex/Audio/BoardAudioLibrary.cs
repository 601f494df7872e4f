using UnityEngine;

/// <summary>
/// Audio of a board (the match-3 board or a map): its music and the sounds of its elements
/// appearing and being touched.
/// </summary>
public class BoardAudioLibrary : AbstractAudioLibrary
{
	[Header("Board Audio")]
	public string musicAudioEvent;
	public string[] appearAudioEvents;
	public string[] touchAudioEvents;

	private string currentMusic = string.Empty;

	public string CurrentMusic { get { return currentMusic; } }

	/// <summary>
	/// Moves the music to the given state (the library's own music when none is given).
	/// </summary>
	public void ReproduceMusicClip(string music = null)
	{
		string state = string.IsNullOrEmpty(music) ? musicAudioEvent : music;
		if (string.IsNullOrEmpty(state))
		{
			return;
		}
		currentMusic = state;
		AudioEventsBroadcaster.SendMusicEvent(state, MasterSoundManager.EventOption.SWITCH, null);
	}

	/// <summary>
	/// Stops the music this library started; nothing happens when none plays.
	/// </summary>
	public void StopMusicClip()
	{
		if (string.IsNullOrEmpty(currentMusic))
		{
			return;
		}
		AudioEventsBroadcaster.SendMusicEvent(currentMusic, MasterSoundManager.EventOption.STOP, null);
		currentMusic = string.Empty;
	}

	public void ReproduceAppearClip()
	{
		ReproduceAudioEvent(RandomEvent(appearAudioEvents));
	}

	public void ReproduceTouchClip()
	{
		ReproduceAudioEvent(RandomEvent(touchAudioEvents));
	}
}
