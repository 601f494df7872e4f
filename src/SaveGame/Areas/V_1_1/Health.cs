/*
 * Loads lives and the two deadlines from the "health" section. It then keeps the refill time
 * consistent with the configured maximum lives and regeneration period, both on load and whenever
 * the refill time is set. Lives and the infinite-lives deadline are stored as given.
 */
using System.Collections.Generic;
using SaveGame.Slots.V_1_1;
using ObnoNex.AppManager;

namespace SaveGame.Areas.V_1_1 {

	public class Health {

		private SWSlot_V_1_1 slot;

		public Health(SWSlot_V_1_1 slot, Dictionary<string, object> jsonDict) {
			this.slot = slot;

			if (jsonDict == null) return;

			Deserialize(jsonDict["health"] as Dictionary<string, object>);
		}

		private void Deserialize(Dictionary<string, object> health) {
			slot.health.lives = (int)health["lives"];
            // Parsed times go through ToUniversalTime before being stored.
            slot.health.timeToRefill = System.DateTime.Parse(health["timeToRefill"] as string).ToUniversalTime();
			slot.health.timeToEndOfInfiniteLives = System.DateTime.Parse(health["timeToEndOfInfiniteLives"] as string).ToUniversalTime();

			int maxlives = DordaTo.Instance.configuration.settings.MaxLives;
			int regenSeconds = DordaTo.Instance.configuration.settings.RegenerationTimeInSeconds;
			// With full lives, the refill time is set to now. Otherwise, a future refill time is
			// capped at the seconds needed to regain the missing lives. With 5 maximum lives, 3
			// current lives and 600 seconds each, the cap is 1200, so a stored time 1800 seconds
			// ahead is moved back to now plus 1200. A refill time already in the past is left as
			// it is.
			if (maxlives - slot.health.lives == 0) {
				slot.health.timeToRefill = UnbiasedTime.Instance.Now();
			} else if (slot.health.timeToRefill.CompareTo(UnbiasedTime.Instance.Now()) > 0) {
				if ((slot.health.timeToRefill - UnbiasedTime.Instance.Now()).TotalSeconds > (maxlives - slot.health.lives) * regenSeconds) {
					slot.health.timeToRefill = UnbiasedTime.Instance.Now().AddSeconds((maxlives - slot.health.lives) * regenSeconds);
				}
			}
		}

		public int Lives {
			get {
				return slot.health.lives;
			}
			set {
				slot.health.lives = value;
			}
		}

		public System.DateTime TimeToRefill {
			get {
				return slot.health.timeToRefill;
			}
			set {
				int maxlives = DordaTo.Instance.configuration.settings.MaxLives;
				int regenSeconds = DordaTo.Instance.configuration.settings.RegenerationTimeInSeconds;
				if (maxlives - slot.health.lives == 0) {
					value = UnbiasedTime.Instance.Now();
				} else if (slot.health.timeToRefill.CompareTo(UnbiasedTime.Instance.Now()) > 0) {
					if ((value - UnbiasedTime.Instance.Now()).TotalSeconds > (maxlives - slot.health.lives) * regenSeconds) {
						value = UnbiasedTime.Instance.Now().AddSeconds((maxlives - slot.health.lives) * regenSeconds);
					}
				}
				slot.health.timeToRefill = value;
			}
		}

		public System.DateTime TimeToEndOfInfiniteLives {
			get {
				return slot.health.timeToEndOfInfiniteLives;
			}
			set {
				slot.health.timeToEndOfInfiniteLives = value;
			}
		}

	}

}
