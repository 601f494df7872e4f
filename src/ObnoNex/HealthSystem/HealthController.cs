using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

namespace ObnoNex.HealthSystem
{
	/// <summary>
	/// The player's lives, kept in the save game (memoryCard.health). Playing a level takes a life
	/// when the level loads and winning it, or leaving it before the first move, gives the life back,
	/// so a lost level or one abandoned after a move costs one. Missing lives come back one every RegenerationTimeInSeconds: the save keeps the moment
	/// all lives are full again (TimeToRefill), read on the unbiased clock. Unlimited lives last
	/// until TimeToEndOfInfiniteLives and make playing free.
	/// </summary>
	public class HealthController : MonoBehaviour
	{
		/// <summary>
		/// Static events, so listeners must unsubscribe themselves.
		/// </summary>
		public static event Action OnLivesValueChanged;
		/// <summary>
		/// The refill countdown of a life reached zero: a life came back.
		/// </summary>
		public static event Action OnTimerReachedZero;
		public static event Action OnInfiniteLivesChanged;

		private bool initialized;
		/// <summary>
		/// True from the life taken at a level load until it is given back, the timer refills the lives
		/// to the maximum, or the next level loads.
		/// </summary>
		private bool lifeConsumedInCurrentLevel;
		private bool wasInfiniteLivesActive;

		#region Unity
		private void OnDestroy()
		{
			Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
		}

		private void Update()
		{
			if (!initialized)
			{
				return;
			}

			RefreshLives();

			bool infinite = IsInfiniteLivesActive;
			if (infinite != wasInfiniteLivesActive)
			{
				wasInfiniteLivesActive = infinite;
				RaiseInfiniteLivesChanged();
			}
		}
		#endregion

		#region Init
		/// <summary>
		/// Runs after the memory card is loaded: lives refilled while the game was closed are
		/// counted at once.
		/// </summary>
		public void InitComponent()
		{
			Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
			Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;
			initialized = true;
			RefreshLives();
			wasInfiniteLivesActive = IsInfiniteLivesActive;
		}
		#endregion

		#region Queries
		public bool IsInfiniteLivesActive
		{
			get
			{
				if (!HasSave())
				{
					return false;
				}
				return Singleton<DordaTo>.Instance.memoryCard.health.TimeToEndOfInfiniteLives > Now();
			}
		}

		public int MaxLives
		{
			get { return Singleton<DordaTo>.Instance.configuration.settings.MaxLives; }
		}

		public int GetLivesLeft()
		{
			RefreshLives();
			return Singleton<DordaTo>.Instance.memoryCard.health.Lives;
		}

		public bool IsLifeAtMax()
		{
			return GetLivesLeft() >= MaxLives;
		}

		/// <summary>
		/// Seconds until every life is back; 0 at full lives.
		/// </summary>
		public int GetSecondsToRefillLives()
		{
			if (IsLifeAtMax())
			{
				return 0;
			}
			double seconds = (Singleton<DordaTo>.Instance.memoryCard.health.TimeToRefill - Now()).TotalSeconds;
			return Mathf.Max(0, Mathf.CeilToInt((float)seconds));
		}

		/// <summary>
		/// Seconds until the next life comes back; 0 at full lives.
		/// </summary>
		public int GetSecondsToNextLife()
		{
			int secondsToFull = GetSecondsToRefillLives();
			if (secondsToFull <= 0)
			{
				return 0;
			}
			int regenSeconds = RegenerationSeconds();
			int missingLives = MaxLives - Singleton<DordaTo>.Instance.memoryCard.health.Lives;
			return Mathf.Max(0, secondsToFull - (missingLives - 1) * regenSeconds);
		}

		public int GetSecondsToEndOfInfiniteLives()
		{
			if (!IsInfiniteLivesActive)
			{
				return 0;
			}
			double seconds = (Singleton<DordaTo>.Instance.memoryCard.health.TimeToEndOfInfiniteLives - Now()).TotalSeconds;
			return Mathf.Max(0, Mathf.CeilToInt((float)seconds));
		}

		/// <summary>
		/// The timer to show: the time left of unlimited lives (isUnlimitedTime true), else the time
		/// to the next life as "mm:ss" (hours in front when longer), or empty at full lives.
		/// </summary>
		public string HealthTimeToString(out bool isUnlimitedTime)
		{
			isUnlimitedTime = IsInfiniteLivesActive;
			int seconds = isUnlimitedTime ? GetSecondsToEndOfInfiniteLives() : GetSecondsToNextLife();
			if (!isUnlimitedTime && seconds <= 0)
			{
				return string.Empty;
			}

			TimeSpan time = TimeSpan.FromSeconds(seconds);
			if (time.TotalHours >= 1)
			{
				return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
			}
			return string.Format("{0:00}:{1:00}", time.Minutes, time.Seconds);
		}
		#endregion

		#region Changes
		/// <summary>
		/// Takes one life (nothing while unlimited lives last). Returns false without lives.
		/// </summary>
		public bool ConsumeLife()
		{
			if (IsInfiniteLivesActive)
			{
				return true;
			}

			int lives = GetLivesLeft();
			if (lives <= 0)
			{
				return false;
			}

			var health = Singleton<DordaTo>.Instance.memoryCard.health;
			DateTime now = Now();
			// The refill moment moves one regeneration later: from now when lives were full (or the
			// stored moment is already past), from the stored moment otherwise.
			DateTime start = (lives >= MaxLives || health.TimeToRefill < now) ? now : health.TimeToRefill;
			health.Lives = lives - 1;
			health.TimeToRefill = start.AddSeconds(RegenerationSeconds());

			SaveAndNotify();
			return true;
		}

		/// <summary>
		/// Gives back the life taken when the current level loaded (a won level, or one left before
		/// its first move, costs nothing).
		/// Does nothing when no life was taken, or when the timer has refilled the lives to the maximum
		/// since: the life is back already, and giving it again would go above the maximum.
		/// </summary>
		public void UndoConsumeLife()
		{
			RefreshLives();
			if (!lifeConsumedInCurrentLevel)
			{
				return;
			}
			lifeConsumedInCurrentLevel = false;
			AddLives(1);
		}

		/// <summary>
		/// Adds lives (bought or rewarded); they may go above the maximum.
		/// </summary>
		public void AddLives(int amount)
		{
			if (amount <= 0)
			{
				return;
			}

			int lives = GetLivesLeft();
			var health = Singleton<DordaTo>.Instance.memoryCard.health;
			DateTime refill = health.TimeToRefill;
			health.Lives = lives + amount;
			// Each life added is one regeneration less to wait; at full lives the setter pins the
			// refill moment to now.
			health.TimeToRefill = refill.AddSeconds(-(double)amount * RegenerationSeconds());

			SaveAndNotify();
		}

		/// <summary>
		/// Fills the lives up to the maximum (a new game, or a refill).
		/// </summary>
		public void FullRefill()
		{
			var health = Singleton<DordaTo>.Instance.memoryCard.health;
			if (health.Lives < MaxLives)
			{
				health.Lives = MaxLives;
			}
			health.TimeToRefill = Now();
			SaveAndNotify();
		}

		/// <summary>
		/// Unlimited lives for the given minutes, added to the time still left of them.
		/// </summary>
		public void AddInfiniteLivesMinutes(int minutes)
		{
			if (minutes <= 0)
			{
				return;
			}

			var health = Singleton<DordaTo>.Instance.memoryCard.health;
			DateTime now = Now();
			DateTime start = health.TimeToEndOfInfiniteLives > now ? health.TimeToEndOfInfiniteLives : now;
			health.TimeToEndOfInfiniteLives = start.AddMinutes(minutes);

			wasInfiniteLivesActive = true;
			Singleton<DordaTo>.Instance.SaveGame(false, null);
			RaiseInfiniteLivesChanged();
			RaiseLivesValueChanged();
		}
		#endregion

		#region Private
		/// <summary>
		/// Counts the lives that came back since the last look. The lives missing now are the
		/// regenerations left until the refill moment, rounded up.
		/// </summary>
		private void RefreshLives()
		{
			if (!HasSave())
			{
				return;
			}

			var health = Singleton<DordaTo>.Instance.memoryCard.health;
			int maxLives = MaxLives;
			int lives = health.Lives;
			if (lives >= maxLives)
			{
				return;
			}

			int regenSeconds = RegenerationSeconds();
			double secondsLeft = (health.TimeToRefill - Now()).TotalSeconds;
			int missingNow = secondsLeft <= 0 ? 0 : Mathf.CeilToInt((float)(secondsLeft / regenSeconds));
			int livesNow = maxLives - missingNow;
			if (livesNow <= lives)
			{
				return;
			}

			DateTime refill = health.TimeToRefill;
			health.Lives = livesNow;
			health.TimeToRefill = refill;
			lifeConsumedInCurrentLevel &= livesNow < maxLives;

			Singleton<DordaTo>.Instance.SaveGame(false, null);
			if (OnTimerReachedZero != null)
			{
				OnTimerReachedZero();
			}
			RaiseLivesValueChanged();
		}

		private void HandleOnLevelLoaded()
		{
			lifeConsumedInCurrentLevel = false;
			if (IsInfiniteLivesActive)
			{
				return;
			}
			lifeConsumedInCurrentLevel = ConsumeLife();
		}

		private void SaveAndNotify()
		{
			Singleton<DordaTo>.Instance.SaveGame(false, null);
			RaiseLivesValueChanged();
		}

		private void RaiseLivesValueChanged()
		{
			if (OnLivesValueChanged != null)
			{
				OnLivesValueChanged();
			}
		}

		private void RaiseInfiniteLivesChanged()
		{
			if (OnInfiniteLivesChanged != null)
			{
				OnInfiniteLivesChanged();
			}
		}

		private int RegenerationSeconds()
		{
			return Mathf.Max(1, Singleton<DordaTo>.Instance.configuration.settings.RegenerationTimeInSeconds);
		}

		private bool HasSave()
		{
			return Singleton<DordaTo>.IsInstanceValid
				&& Singleton<DordaTo>.Instance.memoryCard != null
				&& Singleton<DordaTo>.Instance.memoryCard.health != null
				&& Singleton<DordaTo>.Instance.configuration != null;
		}

		private static DateTime Now()
		{
			return UnbiasedTime.Instance.Now();
		}
		#endregion
	}
}
