/*
 * Loads the soft and hard coin balances from the "currencies" section, each falling back to 0, and
 * offers get, add and set access to them in the slot.
 */
using System.Collections.Generic;
using SaveGame.Slots.V_1_1;
using ObnoNex.Utils;

namespace SaveGame.Areas.V_1_1 {
	
	public class Currency {
		
		private SWSlot_V_1_1 slot;
		
		public Currency (SWSlot_V_1_1 slot, Dictionary<string, object> jsonDict) {
			this.slot = slot;
			
			if (jsonDict == null) return;
			
			Deserialize(jsonDict["currencies"] as Dictionary<string, object>);
		}
		
		private void Deserialize(Dictionary<string, object> currencies) {
            slot.currencies.softCoins = currencies.TryGetValue<int>("softCoins", 0);
		    slot.currencies.hardCoins = currencies.TryGetValue<int>("hardCoins", 0);
        }

        public int GetSoftCoins() {
			return slot.currencies.softCoins;
		}
		/// <summary>
		/// Adds a signed amount with no lower bound, so a negative amount larger than the balance
		/// leaves it below zero. Integer addition in C# is unchecked by default, so it wraps on
		/// overflow.
		/// </summary>
		public void AddSoftCoins(int ammount) {
			slot.currencies.softCoins += ammount;
		}
		public void SetSoftCoins(int ammount) {
			slot.currencies.softCoins = ammount;
		}
		public int GetHardCoins() {
			return slot.currencies.hardCoins;
		}
		/// <summary>
		/// Follows the same rules as AddSoftCoins: signed, with no bound.
		/// </summary>
		public void AddHardCoins(int ammount) {
			slot.currencies.hardCoins += ammount;
		}
		public void SetHardCoins(int ammount) {
			slot.currencies.hardCoins = ammount;
		}

	}
}
