/*
 * Plays the rewards-boost video ad when the ads layer reports it ready. While the component lives
 * (Awake to OnDestroy), a granted reward switches the configurator on the same GameObject into its
 * double-reward state.
 */
using UnityEngine;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using ObnoNex.AppManager;
using ObnoNex.Ads;

namespace Code.ObnoNex
{
	public class VideoRewardWindowLogic : StarWarsWindowLogic
	{
		/// <summary>
		/// Shows the video.
		/// </summary>
		public void ShowVideo ()
		{
			if (AdsManager.IsRewardsBoostVideoReady ()) {
				Debug.LogError ("VIDEO READY. SHOWING");
				AdsManager.ShowRewardsBoostVideo ();
			} else {
				Debug.LogError ("VIDEO NOT READY");
			}
		}

		void Awake ()
		{
			AdsManager.OnGivenReward += OnVideoAdWatched;
		}

		void OnDestroy ()
		{
			AdsManager.OnGivenReward -= OnVideoAdWatched;
		}

		void OnVideoAdWatched (bool wasGiven)
		{
			Debug.LogError ("[VideoRewardWindowLogic] OnVideoAdWatched " + wasGiven);
			if (wasGiven) {
				// A VideoRewardWindowConfigurator must sit on this same GameObject; a declined
				// reward (false) changes nothing.
				GetComponent <VideoRewardWindowConfigurator> ().UpdateUI (WindowContext.VideoRewardPopup_doubleEnabled);
			}
		}
	}
}
