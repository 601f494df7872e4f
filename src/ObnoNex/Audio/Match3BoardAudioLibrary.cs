using UnityEngine;

/// <summary>
/// Audio of the match-3 board: the level music and the sounds of matches, combos, special tiles
/// and the end of the level. Combo sounds rise with the combo count and stay on the last one.
/// </summary>
public class Match3BoardAudioLibrary : BoardAudioLibrary
{
	[Header("Match3 Audio")]
	public string matchAudioEvent;
	public string[] comboAudioEvents;
	public string specialTileCreatedAudioEvent;
	public string noMoreMovesAudioEvent;
	public string levelWonAudioEvent;
	public string levelLostAudioEvent;
	public float comboDelay = 0.1f;

	/// <summary>
	/// The level music keys come from the level data ("Board_Music_[X]" already resolved).
	/// </summary>
	public void ReproduceLevelMusicClip(string musicKey)
	{
		ReproduceMusicClip(musicKey);
	}

	public void StopLevelMusicClip()
	{
		StopMusicClip();
	}

	public void ReproduceMatchClip()
	{
		ReproduceAudioEvent(matchAudioEvent);
	}

	/// <summary>
	/// Combo 1 plays the first combo sound, combo 2 the second... and beyond the list the last.
	/// </summary>
	public virtual void ReproduceComboClip(int combo)
	{
		if (comboAudioEvents == null || comboAudioEvents.Length == 0 || combo <= 0)
		{
			return;
		}
		int index = Mathf.Clamp(combo - 1, 0, comboAudioEvents.Length - 1);
		ReproduceAudioEventDelayed(comboAudioEvents[index], comboDelay);
	}

	public void ReproduceSpecialTileCreatedClip()
	{
		ReproduceAudioEvent(specialTileCreatedAudioEvent);
	}

	public void ReproduceNoMoreMovesClip()
	{
		ReproduceAudioEvent(noMoreMovesAudioEvent);
	}

	public void ReproduceLevelEndClip(bool won)
	{
		StopLevelMusicClip();
		ReproduceAudioEvent(won ? levelWonAudioEvent : levelLostAudioEvent);
	}
}
