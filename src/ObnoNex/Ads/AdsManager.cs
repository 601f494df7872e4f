/*
 * Keeps a time-limited double-reward window and a saved, growing chance of granting a double
 * reward inside it, both stored on Singleton<DordaTo>.Instance.memoryCard.currency. GiveReward
 * opens the window by setting its end time to now plus the configured minutes and resetting the
 * chance. AskForDoubleReward rolls against that chance only while the window is open: a hit resets
 * the chance and a miss raises it. ShouldApplyDoubleReward reads a per-level flag, set through
 * SetGrantedDoubleRewardInLatestLevel, and honours it only while the window is open. Times come
 * from UnbiasedTime rather than the device clock.
 */
#region Using Declarations
using DebugTools;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using System.Collections.Generic;
#endregion

namespace ObnoNex.Ads
{
	public class AdsManager : MonoBehaviour
	{
		#region Fields
		static AdsManager instance;
		public static event System.Action gameLoadAnalyticEvent;
		public static event System.Action tapStoryMapAnalyticEvent;
		public static event System.Action offerAcceptedAnalyticEvent;
		public static event System.Action boostTimerActivatedAnalyticEvent;
		public static event System.Action videoAdDidFailToPlayEvent;
		public static event System.Action<bool> shouldRewardEvent;
		
		/// <summary>
		/// The setter raises OnGivenReward on every assignment, even when the value does not
		/// change.
		/// </summary>
		private static bool givenReward = false;
		public static event System.Action<bool> OnGivenReward;
		public static bool GivenReward
		{
			get { return givenReward; }
			set
			{
				givenReward = value;
				
				if (OnGivenReward != null)
				{
					OnGivenReward(givenReward);
				}
			}
		}

		string rewardsBoostVideoAdId;	
		private static float timeScaleBeforeShowVideo;
		#endregion

		#region Public Methods

		string ITUNES_APP_ID
		{
			get
			{
				return Singleton<DordaTo>.Instance.configuration.settings.GetItunesAppId();
			}
		}

		void Awake()
		{
			// Each Awake overwrites the static reference, so the static ad callbacks reach
			// whichever instance woke last.
			instance = this;
		}
		
		void Start()
		{
			// Init runs at once if DordaTo is already ready; otherwise it waits for the
			// OnDordaToReady event.
			if (DordaTo.isReady)
			{
				Init();
			}
			else
			{
				DordaTo.OnDordaToReady += this.Init;
			}
			
		}
		
		void Init()
		{
		}
		
		public static void EnableDoubleReward()
		{
			// Example: with a configured 30 minutes, the window ends 30 minutes after the current
			// unbiased time. The chance is reset before the game is saved.
			Singleton<DordaTo>.Instance.memoryCard.currency.TimeToEndDoubleReward = UnbiasedTime.Instance.Now().AddMinutes(Singleton<DordaTo>.Instance.configuration.settings.GetRewardTimeInMinutes());
			ResetChance();
			Singleton<DordaTo>.Instance.SaveGame();
		}
		
		public static bool IsDoubleRewardEnabled()
		{
			return (Singleton<DordaTo>.Instance.memoryCard.currency.TimeToEndDoubleReward > UnbiasedTime.Instance.Now());
		}

		public static System.Action OnEndDoubleReward;
		public static System.DateTime GetTimeToEndDoubleReward()
		{
			// OnEndDoubleReward fires on every call made after expiry, not just once.
			if (Singleton<DordaTo>.Instance.memoryCard.currency.TimeToEndDoubleReward <= UnbiasedTime.Instance.Now() && OnEndDoubleReward != null)
			{
				OnEndDoubleReward();
			}
			
			return Singleton<DordaTo>.Instance.memoryCard.currency.TimeToEndDoubleReward;
		}
		
		static float GetCurrentAccumulatedChance()
		{
			// Until the first roll after a reset, the configured initial chance is used instead of
			// the stored accumulated value.
			if (!Singleton<DordaTo>.Instance.memoryCard.currency.HasAskedForReward)
			{
				Debug.Log("Current chance " + Singleton<DordaTo>.Instance.configuration.settings.GetInitialChance());
				return Singleton<DordaTo>.Instance.configuration.settings.GetInitialChance();
			}	
			else	
			{
				Debug.Log("Current chance " + Singleton<DordaTo>.Instance.memoryCard.currency.AccumulatedChanceOfDoubleReward);
				return Singleton<DordaTo>.Instance.memoryCard.currency.AccumulatedChanceOfDoubleReward;		
			}
		}
		
		static void IncreaseChance()
		{
			Debug.Log ("Increase chance to " + (Singleton<DordaTo>.Instance.memoryCard.currency.AccumulatedChanceOfDoubleReward + Singleton<DordaTo>.Instance.configuration.settings.GetChanceIncrement()));
			// Clamp01 keeps the chance at or below 1. Example: 0.95 plus an increment of 0.1 is
			// stored as 1.
			Singleton<DordaTo>.Instance.memoryCard.currency.AccumulatedChanceOfDoubleReward  = Mathf.Clamp01(Singleton<DordaTo>.Instance.memoryCard.currency.AccumulatedChanceOfDoubleReward + Singleton<DordaTo>.Instance.configuration.settings.GetChanceIncrement());
			Singleton<DordaTo>.Instance.SaveGame();
		}
		
		static void ResetChance()
		{
			// The flag is cleared here so that the next read falls back to the initial chance, but
			// AskForDoubleReward sets it again right after calling this.
			Singleton<DordaTo>.Instance.memoryCard.currency.HasAskedForReward = false;
			Debug.Log ("reset chance to " + Singleton<DordaTo>.Instance.configuration.settings.GetBaseChance());
			Singleton<DordaTo>.Instance.memoryCard.currency.AccumulatedChanceOfDoubleReward = Singleton<DordaTo>.Instance.configuration.settings.GetBaseChance();
			Singleton<DordaTo>.Instance.SaveGame();
		}
		
		public static bool AskForDoubleReward()
		{
			bool result = false;
			
			if (!IsDoubleRewardEnabled())
			{
				return false;
			}
			
			// This gives a value in 0 to 1. Example: 412.7 becomes 0.4127, which is granted when
			// the current chance is 0.45.
			float randomValue = Random.Range(0f, 1000f)/1000f;
			Debug.Log("RANDOM " + randomValue);
			result = (randomValue < GetCurrentAccumulatedChance());
			
			if (result)
			{
				Debug.Log("RANDOM TRUE. CONCEDIDO EL DOUBLE REWARD");
				ResetChance ();
			}
			else
			{
				Debug.Log("RANDOM FALSE. DENEGADO EL DOUBLE REWARD. INCREMENTO CHANCE.");
				IncreaseChance();
			}
			
			// This flag is not saved here. It reaches storage only when a later SaveGame call
			// runs.
			Singleton<DordaTo>.Instance.memoryCard.currency.HasAskedForReward = true;
			
			return result;
		}
		
		public static void SetGrantedDoubleRewardInLatestLevel(bool newValue)
		{
			Singleton<DordaTo>.Instance.memoryCard.currency.GrantedDoubleRewardInLatestLevel = newValue;
		}
		
		
		public static bool ShouldApplyDoubleReward()
		{
			if (!IsDoubleRewardEnabled())
			{
				Debug.Log("Double Reward IS DISABLED.");
				return false;
			}
			
			// The per-level flag has no effect once the window has expired.
			return (Singleton<DordaTo>.Instance.memoryCard.currency.GrantedDoubleRewardInLatestLevel);
		}
		
		public static void GiveReward(string video_id)
		{
			Debug.LogError(video_id + " video ad should reward. Enable Double Reward");
			EnableDoubleReward();
		}
		
		bool TrackConversions()
		{
			return false;
		}
		
		void Segmentation()
		{
		}
		
		void AdsPolicy()
		{
		}
		
		/// <summary>
		/// Determines whether this instance has reached the minimum level to show interstitials.
		/// </summary>
		/// <returns><c>true</c> if this instance has reached the minimum level to show interstitials; otherwise, <c>false</c>.</returns>
		protected static bool MinLevelReached ()
		{
			// With no progression saved for the configured minimum chapter of "coreMemories", the
			// minimum counts as not reached.
			bool existProgression = Singleton<DordaTo>.Instance.memoryCard.GetProgression.ExistProgression(Singleton<DordaTo>.Instance.configuration.settings.GetMinChapter(), "coreMemories");
			if(!existProgression) return false;
			int lastfinished = Singleton<DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(Singleton<DordaTo>.Instance.configuration.settings.GetMinChapter(), "coreMemories");
			return lastfinished >= Singleton<DordaTo>.Instance.configuration.settings.GetMinLevelIndex();
		}

		/// <summary>
		/// Determines whether this instance is payer user.
		/// </summary>
		/// <returns><c>true</c> if this instance is payer user; otherwise, <c>false</c>.</returns>
		protected static bool IsPayerUser ()
		{
			// Both the payer flag and a total spend above the configured limit are needed. A payer
			// who spent exactly the limit does not qualify.
			return Singleton<DordaTo>.Instance.memoryCard.store.IsPayerUser && Singleton<DordaTo>.Instance.memoryCard.store.TotalAmountSpent > Singleton<DordaTo>.Instance.configuration.settings.GetMaxPaymentForAdsDisplay();
		}

		#endregion

		#region Boost Logic
		public static bool IsRewardsBoostVideoReady ()
		{
			return false;
		}
		
		public static void ShowRewardsBoostVideo ()
		{
		}
		#endregion
		
		#region Application Utils
		
		void OnApplicationPause(bool pauseStatus)
		{
		}
		#endregion
		
		#region Chartboost Events
		
		static void OnRewardedVideoAdDidLoadAd(string adUnitId)
		{
			// Each ad unit id is recorded once, so the load analytic event fires only on its first
			// load.
			if (instance != null && instance.loadedVideos != null && !instance.loadedVideos.Contains(adUnitId))
			{
				instance.loadedVideos.Add (adUnitId);
				if (gameLoadAnalyticEvent != null)
				{
					gameLoadAnalyticEvent ();
				}
			}
		}
		
		
		static void OnRewardedVideoAdDidAppear(string adUnitId)
		{
		}
		
		static void OnRewardedVideoAdDidFailToPlay(string adUnitId)
		{
		}
		
		static void OnRewardedVideoAdShouldReward(string adUnitId)
		{
		}
		
		static void OnRewardedVideoAdDidDisappear(string adUnitId)
		{
		}
		
		List<string> loadedVideos;
		#endregion
	}
}
