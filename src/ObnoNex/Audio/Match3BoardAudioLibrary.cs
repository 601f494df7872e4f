using UnityEngine;

/// <summary>
/// Audio of the match-3 board: its combo sounds rise with the combo count and stay on the last one.
/// </summary>
public class Match3BoardAudioLibrary : BoardAudioLibrary
{
	public string[] comboAudioEvents;
	public float comboDelay = 0.1f;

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
}
