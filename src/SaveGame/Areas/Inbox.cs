/*
 * Keeps a list of inbox locations on the save slot, each holding a list of rewards. The
 * constructor parses the "inbox" JSON array into InboxSlots when it has the expected type, passing
 * fallback values for reward fields. Every lookup by location or reward name is a linear scan
 * returning the first match. AddReward creates the location when needed and merges quantities into
 * rewards of the same name, while the remove methods drop the first matching entry.
 */
using System.Collections.Generic;
using ObnoNex.RewardsSystem;
using ObnoNex.Utils;
using SaveGame.Slots;

namespace SaveGame.Areas
{
	public class Inbox
	{

		private SWSlot 		slot;

		public Inbox (SWSlot slot, Dictionary<string, object> jsonDict)
		{
			this.slot = slot;

			if (jsonDict == null)
				return;

			// The "inbox" entry must exist and be non-null, since its type is read with GetType;
			// any type other than a dictionary array leaves the inbox as it already is.
			if (jsonDict ["inbox"].GetType () != typeof(Dictionary<string, object>[]))
				return;

			Deserialize (jsonDict ["inbox"] as Dictionary<string, object>[]);
		}

		void Error (string sender)
		{
			throw new System.ArgumentException (sender + ": Inbox is not ready");
		}

		void Deserialize (Dictionary<string, object>[] inbox)
		{
			Reward reward;
			InboxSlot inboxSlot;
			foreach (Dictionary<string, object> location in inbox)
			{
				inboxSlot = new InboxSlot ((string)location ["location"]);
				// A location whose "rewards" value is not a dictionary array is still added, just
				// with no rewards.
				if (location ["rewards"].GetType () == typeof(Dictionary<string, object>[]))
				{
					foreach (Dictionary<string, object> rewardData in location ["rewards"] as Dictionary<string, object>[])
					{
						reward = new Reward(
							rewardData.TryGetValue<string>  ("name",  "MemoryDiscs"),
							rewardData.TryGetValue<int> 	("quantity", 0),
							rewardData.TryGetValue<string>  ("family", "Currency"),
							rewardData.TryGetValue<string>  ("chapterName", "Jakku"));
						
						inboxSlot.rewards.Add (reward);
					}
				}

				// Loaded locations are appended without a duplicate check, unlike NewLocation.
				slot.inbox.Add (inboxSlot);
			}
		}

		/// <summary>
		/// An empty inbox yields an empty array and a count of 0; count always equals the array
		/// length.
		/// </summary>
		public string[] GetAllLocations (out int count)
		{
			string[] locations = new string[slot.inbox.Count];

			for (int i=0; i<locations.Length; i++)
			{
				locations[i] = slot.inbox[i].location;
			}

			count = locations.Length;

			return locations;
		}

		public bool ExistLocation (string location)
		{
			for (int i=0; i<slot.inbox.Count; i++)
			{
				if (slot.inbox[i].location == location)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the slot's own list, so callers that change it change the save data; null means
		/// the location does not exist.
		/// </summary>
		public List<Reward> GetRewardsFromLocation (string location)
		{
			for (int i=0; i<slot.inbox.Count; i++)
			{
				if (slot.inbox[i].location == location)
				{
					return slot.inbox[i].rewards;
				}
			}

			return null;
		}

		private List<Reward> GetRewardsSlotFromLocation (string location)
		{
			for (int i=0; i<slot.inbox.Count; i++)
			{
				if (slot.inbox[i].location == location)
				{
					return slot.inbox[i].rewards;
				}
			}

			return null;
		}

		/// <summary>
		/// Calling this for a location that already exists does nothing, so AddReward can call it
		/// unconditionally after its check.
		/// </summary>
		public void NewLocation (string location)
		{
			if (!ExistLocation (location))
			{
				slot.inbox.Add (new InboxSlot (location));
			}
		}

		/// <summary>
		/// Only the first entry with that name is removed.
		/// </summary>
		public void RemoveLocation (string location)
		{
			if (ExistLocation (location))
			{
				for (int i=0; i<slot.inbox.Count; i++)
				{
					if (slot.inbox[i].location == location)
					{
						slot.inbox.RemoveAt (i);
						break;
					}
				}
			}
		}

		private InboxSlot GetLocation (string location)
		{
			for (int i=0; i<slot.inbox.Count; i++)
			{
				if (slot.inbox[i].location == location)
				{
					return slot.inbox[i];
				}
			}

			return null;
		}

		public bool ExistReward (string location, string key)
		{
			if (!ExistLocation (location))
			{
				return false;
			}

			InboxSlot inboxSlot = GetLocation (location);
			for (int i=0; i<inboxSlot.rewards.Count; i++)
			{
				if (inboxSlot.rewards[i].name == key)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The passed Reward object itself is stored when new; otherwise its quantity is added to
		/// every reward of that name, so 5 MemoryDiscs plus 3 gives 8.
		/// </summary>
		public void AddReward (string location, Reward reward)
		{
			if (!ExistLocation (location))
			{
				NewLocation (location);
			}

			List<Reward> rewardsSlot = GetRewardsSlotFromLocation (location);
			if (!ExistReward (location, reward.name))
			{	
				rewardsSlot.Add (reward);
			}
			else
			{
				for (int i=0; i<rewardsSlot.Count; i++)
				{
					if (rewardsSlot[i].name == reward.name)
					{
						rewardsSlot[i].quantity += reward.quantity;
					}
				}
			}
		}

		/// <summary>
		/// Removes the whole first reward entry with that name, whatever its quantity.
		/// </summary>
		public void RemoveReward (string location, string key)
		{
			if (ExistLocation (location) && ExistReward (location, key))
			{
				List<Reward> rewardsSlot = GetRewardsSlotFromLocation (location);
				for (int i=0; i<rewardsSlot.Count; i++)
				{
					if (rewardsSlot[i].name == key)
					{
						rewardsSlot.RemoveAt (i);
						break;
					}
				}
			}
		}
	}
}
