/*
 * Turns UI requests into audio events by sending an event name with PLAY or STOP through
 * AudioEventsBroadcaster, always with null as the third argument.
 */
using UnityEngine;

public class GameUiAudioLibrary : AbstractAudioLibrary 
{

	[Space(5f)]
	[Header ("Game UI Logic Audio")]
	public string goalReachedAudioEvent;

	public void ReproduceRepetitiveClip( string repetitiveSound )
	{
		AudioEventsBroadcaster.SendAudioEvent(repetitiveSound,MasterSoundManager.EventOption.PLAY,null);
	}

	public void StartRepetitiveSound( string repetitiveSound )
	{
		AudioEventsBroadcaster.SendAudioEvent(repetitiveSound,MasterSoundManager.EventOption.PLAY,null);
	}

	/// <summary>
	/// STOP takes effect only if the name matches the one given to StartRepetitiveSound.
	/// </summary>
	public void StopRepetitiveSound( string repetitiveSound )
	{
		AudioEventsBroadcaster.SendAudioEvent(repetitiveSound,MasterSoundManager.EventOption.STOP,null);
	}
	
	public void ReproduceGoalReachedClip()
	{
		AudioEventsBroadcaster.SendAudioEvent(goalReachedAudioEvent,MasterSoundManager.EventOption.PLAY,null);
	}
}
