using System;
using System.Collections.Generic;
using SaveGame.Slots;
using ObnoNex.AppManager;
using ObnoNex.Utils;

namespace SaveGame.Areas
{
	/// <summary>
	/// Lives and their refill times in slot.health. Times are kept in the device's local time, as
	/// UnbiasedTime gives it.
	/// </summary>
	public class Health
	{
		private SWSlot slot;

		public Health(SWSlot slot, Dictionary<string, object> jsonDict)
		{
			this.slot = slot;

			// A null dictionary or a save without "health" keeps the slot's values.
			if (jsonDict == null || !jsonDict.ContainsKey("health"))
				return;

			Deserialize(jsonDict["health"] as Dictionary<string, object>);
		}

		void Deserialize(Dictionary<string, object> health)
		{
			if (health == null)
				return;

			slot.health.lives = health.TryGetValue<int>("lives", 0);
			slot.health.timeToRefill = ToLocal(health.TryGetValue<DateTime>("timeToRefill", DateTime.MinValue));
			slot.health.timeToEndOfInfiniteLives = ToLocal(health.TryGetValue<DateTime>("timeToEndOfInfiniteLives", DateTime.MinValue));
		}

		/// <summary>
		/// Saved times are UTC text; the extremes stay as they are.
		/// </summary>
		static DateTime ToLocal(DateTime time)
		{
			if (time == DateTime.MinValue || time == DateTime.MaxValue || time.Kind != DateTimeKind.Utc)
				return time;
			return time.ToLocalTime();
		}

		public int Lives
		{
			get { return slot.health.lives; }
			set { slot.health.lives = value; }
		}

		/// <summary>
		/// At full lives the refill time is now. Otherwise it is kept within the time the missing
		/// lives need: with 5 lives at most, 3 left and 1800 s each, at most 3600 s from now.
		/// </summary>
		public DateTime TimeToRefill
		{
			get { return slot.health.timeToRefill; }
			set
			{
				DateTime now = UnbiasedTime.Instance.Now();
				int missingLives = DordaTo.Instance.configuration.settings.MaxLives - slot.health.lives;
				int regenSeconds = DordaTo.Instance.configuration.settings.RegenerationTimeInSeconds;
				if (missingLives <= 0)
				{
					value = now;
				}
				else if ((value - now).TotalSeconds > (double)missingLives * regenSeconds)
				{
					value = now.AddSeconds((double)missingLives * regenSeconds);
				}
				slot.health.timeToRefill = value;
			}
		}

		public DateTime TimeToEndOfInfiniteLives
		{
			get { return slot.health.timeToEndOfInfiniteLives; }
			set { slot.health.timeToEndOfInfiniteLives = value; }
		}
	}
}
