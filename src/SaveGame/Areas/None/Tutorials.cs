/*
 * Loads the executed tutorial items and groups from the "tutorials" section into the slot. It
 * exposes those same lists by reference, so callers that add to them change the slot directly.
 */
using SaveGame.Slots.None;
using System.Collections.Generic;


namespace SaveGame.Areas.None {

	public class Tutorials {

		private SWSlot_None slot;

		public Tutorials(SWSlot_None slot, Dictionary<string, object> jsonDict) {
			this.slot = slot;

			if (jsonDict == null) return;

			Deserialize(jsonDict["tutorials"] as Dictionary<string, object>);
		}

		private void Deserialize(Dictionary<string, object> tutorials) {
			if (tutorials == null) return;

			// A value that is null or not a string array becomes an empty list, so both properties
			// are non-null after a load.
			slot.tutorials.executedTutorialItems = DeserializeStringList(tutorials["executedTutorialItems"] as string[]);
			slot.tutorials.executedTutorialGroups = DeserializeStringList(tutorials["executedTutorialGroups"] as string[]);
		}

		private List<string> DeserializeStringList(string[] stringArray) {
			if (stringArray == null) return new List<string>();
			return new List<string>(stringArray);
		}
			
		public List<string> ExecutedTutorialItems {
			get {
				return slot.tutorials.executedTutorialItems;
			}
		}

		public List<string> ExecutedTutorialGroups {
			get {
				return slot.tutorials.executedTutorialGroups;
			}
		}

	}

}
