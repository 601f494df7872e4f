/*
 * Plays a voice-over at most once per completed level of the current map, remembering each played
 * level in PlayerPrefs. Init supplies the level-to-audio list that both the check and the reset
 * walk.
 */
using UnityEngine;
using System;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using System.Collections.Generic;

public class VOAudioController : MonoBehaviour
{

	public bool sendAsNormalAudio;
	public List<VOAudioLevel> levelAudios;

	public VOAudioController() { }

	public void Init(List<VOAudioLevel> _levelAudios)
	{
		levelAudios = _levelAudios;
	}

	String GetMapEventKey(int levelNum)
	{
		// For a map named "Hoth" and level 3, the key is "VO_Event_Hoth_3", so the memory is per
		// map and level.
		return "VO_Event_" + Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap() + "_" + levelNum;
	}

	public void CheckVOAudio(int lastLevelCompleted, Action OnFinish = null)
	{
		foreach (VOAudioLevel level in levelAudios)
		{
			// Every entry matching the level is processed. A second entry for the same level finds
			// the flag already set and only logs.
			if (level.levelCompleted.Equals(lastLevelCompleted))
			{
				String EVENT_KEY = GetMapEventKey(lastLevelCompleted);

				if (PlayerPrefs.GetInt(EVENT_KEY, 0) == 0)
				{
					// OnFinish is handed only to the send call, so it is never invoked when the
					// audio was already played.
					if (sendAsNormalAudio)
                        AudioEventsBroadcaster.SendAudioEvent(level.audioKey, MasterSoundManager.EventOption.PLAY, OnFinish);
					else
                        AudioEventsBroadcaster.SendVOEvent(level.audioKey, MasterSoundManager.EventOption.PLAY, OnFinish);
					PlayerPrefs.SetInt(EVENT_KEY, 1);
				}
				else
				{
					Debug.Log("EVENT VO AUDIO NOT PLAYED, PLAYERPREFS");
				}
			}
		}
	}

	public void ResetVOAudios()
	{
		foreach (VOAudioLevel level in levelAudios)
		{
			String EVENT_KEY = GetMapEventKey(level.levelCompleted);
			// Only the keys for the current map are cleared, so the voice-overs can play again
			// there.
			PlayerPrefs.DeleteKey(EVENT_KEY);
		}
	}

    [Serializable]
	public class VOAudioLevel
	{

		public int levelCompleted;
		public string audioKey = string.Empty;

		public VOAudioLevel(int _levelCompleted, string _audioKey)
		{
			levelCompleted = _levelCompleted;
			audioKey = _audioKey;
		}
	}
}
