/*
 * Copies the user's adult flag and age from the "user" section into the slot, with fallbacks of
 * false and 1, and keeps the two consistent when the age is set.
 */
using System.Collections.Generic;
using SaveGame.Slots.None;
using ObnoNex.Utils;

namespace SaveGame.Areas.None {
	
	public class User {
		
		private SWSlot_None slot;
		
		public User(SWSlot_None slot, Dictionary<string, object> jsonDict) {
			this.slot = slot;
			
			if (jsonDict == null) return;
			
			Deserialize(jsonDict["user"] as Dictionary<string, object>);
		}
		
		private void Deserialize(Dictionary<string, object> user) {
			slot.user.isAdult = user.TryGetValue<bool>("isAdult", false);
			slot.user.age = user.TryGetValue<int>("age", 1);
		}

		public int GetAge() {
			return slot.user.age;
		}

		public bool IsAdult() {
			return slot.user.isAdult;
		}

		public void SetAge(int newAge) {
			slot.user.age = newAge;
			// The adult flag is derived from the age here: 18 gives true and 17 gives false.
			slot.user.isAdult = newAge >= 18;
		}
		
	}
}
