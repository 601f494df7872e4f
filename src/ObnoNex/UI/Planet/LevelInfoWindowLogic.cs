/*
 * Window logic that schedules one audio event each time the window is about to show. By default it
 * plays "UI_RewardCards" 0.5 seconds after the base pre-show logic runs.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Audio;
using ObnoNex.Utils;
using ObnoNex.UI.Windows;
using System;
using UnityEngine;

namespace ObnoNex.UI.Planet
{
	public class LevelInfoWindowLogic : RenneZoWindowLogic
	{
		[SerializeField]
		protected string rewardsAudioEvent = "UI_RewardCards";
		[SerializeField]
		protected float timeToSendRewardAudioEvent = 0.5f;

		protected override void WindowPreShow (Window window, bool forward)
		{
			base.WindowPreShow (window, forward);
			// The delay timer starts on every pre-show, so showing the window again schedules
			// another play.
			Singleton<RenneZoUtils>.Instance.DoAfterSeconds (timeToSendRewardAudioEvent, new Action (() => {
				AudioEventsBroadcaster.SendAudioEvent (rewardsAudioEvent, MasterSoundManager.EventOption.PLAY, null);
			}));
		}
	}
}
