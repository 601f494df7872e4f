using System.Collections.Generic;
using SaveGame.Slots;

namespace SaveGame.Areas
{
	/// <summary>
	/// The tutorial items and groups already played (slot.tutorials); ids are kept unique.
	/// </summary>
	public class Tutorials
	{
		private SWSlot slot;

		public Tutorials(SWSlot slot, Dictionary<string, object> jsonDict)
		{
			this.slot = slot;

			if (jsonDict == null || !jsonDict.ContainsKey("tutorials"))
				return;

			Deserialize(jsonDict["tutorials"] as Dictionary<string, object>);
		}

		void Deserialize(Dictionary<string, object> tutorials)
		{
			if (tutorials == null)
				return;

			slot.tutorials.executedTutorialItems = DeserializeStringList(tutorials, "executedTutorialItems");
			slot.tutorials.executedTutorialGroups = DeserializeStringList(tutorials, "executedTutorialGroups");
		}

		/// <summary>
		/// A missing key, or a value that is not a string array (an empty array among them), gives
		/// an empty list.
		/// </summary>
		List<string> DeserializeStringList(Dictionary<string, object> tutorials, string key)
		{
			object value;
			string[] array = tutorials.TryGetValue(key, out value) ? value as string[] : null;
			return array == null ? new List<string>() : new List<string>(array);
		}

		public void SetExecutedTutorialItem(string itemId)
		{
			if (!slot.tutorials.executedTutorialItems.Contains(itemId))
				slot.tutorials.executedTutorialItems.Add(itemId);
		}

		public void RemoveExecutedTutorialItem(string itemId)
		{
			slot.tutorials.executedTutorialItems.Remove(itemId);
		}

		public bool IsExecutedTutorialItem(string itemId)
		{
			return slot.tutorials.executedTutorialItems.Contains(itemId);
		}

		public void SetExecutedTutorialGroup(string groupId)
		{
			if (!slot.tutorials.executedTutorialGroups.Contains(groupId))
				slot.tutorials.executedTutorialGroups.Add(groupId);
		}

		public bool IsExecutedTutorialGroup(string groupId)
		{
			return slot.tutorials.executedTutorialGroups.Contains(groupId);
		}
	}
}
