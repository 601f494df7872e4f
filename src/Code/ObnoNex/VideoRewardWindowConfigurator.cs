/*
 * Switches a reward popup between a "watch video" state and an active double-reward state by
 * toggling buttons, text and a countdown group. DynamicConfigure and the ads layer's
 * end-of-double-reward event both go through UpdateUI. Entering the double-reward state, or
 * re-enabling the object, starts a coroutine that rewrites the countdown label once per second.
 * Awake subscribes to the ads event and to both headlines' translation events, and OnDestroy stops
 * coroutines and removes the ads subscription.
 */
using UnityEngine;
using System.Collections;
using ObnoNex.Utils;
using ObnoNex.Ads;
using UnityEngine.UI;

namespace Code.ObnoNex
{
	public class VideoRewardWindowConfigurator : WindowViewConfigurator
	{
		public GameObject playButton;
		public GameObject watchVideoText;
		public Localize headline; 
		public Localize nonRomanicHeadline;

		[Header ("Video Ad active")]
		public GameObject okButton;
		public GameObject countDownGroup;
		public Text countDownText;
		private string timeCounter;
		private WaitForSeconds waitForSeconds;

		protected override void DynamicConfigure (WindowViewConfiguration configuration)
		{
			base.DynamicConfigure (configuration);
			UpdateUI (configuration.Context);
		}

		public void UpdateUI (WindowContext _context)
		{
			if (_context == WindowContext.VideoRewardPopup_watchVideo)
			{
				countDownGroup.SetActive (false);
				okButton.SetActive (false);

				playButton.SetActive (true);
				// Only the watch-video context and the double-enabled context change anything; any
				// other context leaves the current visibility as it is.
				watchVideoText.gameObject.SetActive (true);
			}
			else if (_context == WindowContext.VideoRewardPopup_doubleEnabled)
			{
				countDownGroup.SetActive (true);
				okButton.SetActive (true);

				playButton.SetActive (false);
				watchVideoText.gameObject.SetActive (false);
				// The countdown starts only if this object is active and the ads layer still
				// reports double reward enabled; otherwise the group is shown with its last text.
				StartTimeCounter ();
			}
		}

		private void Awake ()
		{
			AdsManager.OnEndDoubleReward += HandleOnEndDoubleReward;
			// After every translation the "{0}" placeholder is filled with the current reward
			// multiplier, so a headline of "x{0}" with a multiplier of 2 becomes "x2".
			headline.OnTranslated += delegate {
				this.headline.SetText (this.headline.GetText ().Replace ("{0}", ElmeNex.Core.Utils.Singleton<global::ObnoNex.AppManager.DordaTo>.Instance.configuration.settings.GetRewardMultiplier ().ToString ()));
			};
			nonRomanicHeadline.OnTranslated += delegate {
				this.nonRomanicHeadline.SetText (this.nonRomanicHeadline.GetText ().Replace ("{0}", ElmeNex.Core.Utils.Singleton<global::ObnoNex.AppManager.DordaTo>.Instance.configuration.settings.GetRewardMultiplier ().ToString ()));
			};
		}

		private void HandleOnEndDoubleReward ()
		{
			this.UpdateUI (WindowContext.VideoRewardPopup_watchVideo);
		}
			
		private void OnEnable ()
		{
			StartTimeCounter ();
		}

		private void OnDestroy ()
		{
			StopAllCoroutines ();
			AdsManager.OnEndDoubleReward -= HandleOnEndDoubleReward;
		}

		protected void StartTimeCounter ()
		{
			if (this.gameObject.activeSelf && AdsManager.IsDoubleRewardEnabled ()) {
				// Stopping first keeps a single countdown loop running when OnEnable and UpdateUI
				// both call this.
				StopAllCoroutines ();
				StartCoroutine (UpdateTimeCounter ());
			}
		}

		protected IEnumerator UpdateTimeCounter ()
		{
			waitForSeconds = new UnityEngine.WaitForSeconds (1);
			// The loop never ends by itself; it stops through StopAllCoroutines or when Unity
			// deactivates or destroys the object.
			while (true) {
				countDownText.text = ElmeNex.Core.Utils.Singleton<global::ObnoNex.AppManager.DordaTo>.Instance.currencyController.DoubleRewardTimeToString ();
				yield return waitForSeconds;
			}
		}
	}
}
