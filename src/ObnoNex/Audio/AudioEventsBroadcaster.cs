using System;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// The one door through which game code sends sound, voice, music and 3D events by name. Events
/// go to the MasterSoundManager (created if needed); nothing is sent while the application quits
/// or for an empty name.
/// </summary>
public static class AudioEventsBroadcaster
{
	private static MasterSoundManager Manager
	{
		get { return Singleton<MasterSoundManager>.Instance; }
	}

	public static void SendAudioEvent(string eventName, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY, Action onFinish = null)
	{
		if (string.IsNullOrEmpty(eventName) || Manager == null)
		{
			return;
		}
		Manager.SendSoundEvent(eventName, option, onFinish);
	}

	/// <summary>
	/// Sends the event after delay seconds.
	/// </summary>
	public static void SendAudioEvent(string eventName, float delay, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY)
	{
		if (string.IsNullOrEmpty(eventName) || Manager == null)
		{
			return;
		}
		Manager.SendSoundEvent(eventName, delay, option);
	}

	public static void SendVOEvent(string eventName, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY, Action onFinish = null)
	{
		if (string.IsNullOrEmpty(eventName) || Manager == null)
		{
			return;
		}
		Manager.SendVOEvent(eventName, option, onFinish);
	}

	/// <summary>
	/// Music is a state: PLAY or SWITCH moves the music to stateName, STOP stops it.
	/// </summary>
	public static void SendMusicEvent(string stateName, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.SWITCH, Action onFinish = null)
	{
		if (string.IsNullOrEmpty(stateName) || Manager == null)
		{
			return;
		}
		Manager.ChangeMusicState(stateName, option, onFinish);
	}

	public static void Send3DAudioEvent(string eventName, GameObject source, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY)
	{
		if (string.IsNullOrEmpty(eventName) || Manager == null)
		{
			return;
		}
		Manager.SendSoundEvent3D(eventName, source, option);
	}

	public static void Send3DAudioEvent(string eventName, AudioSource source, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY)
	{
		if (string.IsNullOrEmpty(eventName) || Manager == null)
		{
			return;
		}
		Manager.SendSoundEvent3D(eventName, source, option);
	}

	public static bool ExistAudioEvent(string eventName)
	{
		return !string.IsNullOrEmpty(eventName) && Manager != null && Manager.ExistAudioEvent(eventName);
	}
}
