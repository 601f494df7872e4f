/*
 * Reads the "store" section of a save dictionary into the slot's store lists, then records and
 * queries product ids in those same lists. This class keeps no state of its own: every call reads
 * or edits the lists held by the shared slot. Construction copies in any saved lists, and later
 * calls work on the result.
 */
using SaveGame.Slots.None;
using System.Collections.Generic;


namespace SaveGame.Areas.None {

	public class Store {

		private SWSlot_None slot;

		public Store(SWSlot_None slot, Dictionary<string, object> jsonDict) {
			this.slot = slot;

			// A null dictionary leaves the slot's store data as it was.
			if (jsonDict == null) return;

			if (jsonDict.ContainsKey("store")) {
				Deserialize(jsonDict["store"] as Dictionary<string, object>);
			}
		}

		private void Deserialize(Dictionary<string, object> store) {
			if (store == null) return;

			// Each key is optional. A missing key keeps whatever list the slot already had, while
			// a present value that is null or not a string array becomes an empty list.
			if (store.ContainsKey("bundlesProductIdsPurchased"))
			{
				slot.store.bundlesProductIdsPurchased = DeserializeStringList(store ["bundlesProductIdsPurchased"] as string[]);
			}

			if (store.ContainsKey("productIdsActives"))
			{
				slot.store.productIdsActives = DeserializeStringList(store ["productIdsActives"] as string[]);
			}
		}

		private List<string> DeserializeStringList(string[] stringArray) {
			if (stringArray == null) return new List<string>();
			return new List<string>(stringArray);
		}

		public void SaveProductIdActive(string productId)
		{
			// Adds only when absent, so each id appears once however often it is saved.
			if (!this.slot.store.productIdsActives.Contains (productId))
				this.slot.store.productIdsActives.Add (productId);
		}

		public bool IsProductIdActive (string productId)
		{
			// A null list counts as nothing active rather than raising an error.
			if (this.slot.store.productIdsActives == null)
				return false;
			
			for (int i = 0; i < this.slot.store.productIdsActives.Count; i++) {
				if (this.slot.store.productIdsActives[i] == productId)
					return true;

			}

			return false;
		}

		public void SaveBundleIdPurchased(string productId)
		{
			if (!this.slot.store.bundlesProductIdsPurchased.Contains (productId))
				this.slot.store.bundlesProductIdsPurchased.Add (productId);
		}

		public bool IsBundleIdPurchased (string productId)
		{
			if (this.slot.store.bundlesProductIdsPurchased == null)
				return false;

			for (int i = 0; i < this.slot.store.bundlesProductIdsPurchased.Count; i++) {
				if (this.slot.store.bundlesProductIdsPurchased [i] == productId)
					return true;
			}

			return false;
		}

	}

}
