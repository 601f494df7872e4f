/*
 * Keeps a save slot's inbox, a list of locations that each hold a list of rewards, and reads or
 * edits that list in place on the slot. The constructor appends locations and rewards parsed from
 * the "inbox" JSON array. After that, every method scans slot.inbox linearly with exact,
 * case-sensitive string comparison. AddReward creates a missing location and merges a reward into
 * an existing one of the same name by summing quantities, so names within a location stay unique
 * as long as rewards arrive through it.
 */
namespace SaveGame.Areas.V_1_1 {
  using System;
  using System.Collections.Generic;

  using SaveGame.Slots.V_1_1;

  using ObnoNex.RewardsSystem;
  using ObnoNex.Utils;

  public class Inbox {
    private SWSlot_V_1_1 slot;

    /// <summary>
    /// With a null jsonDict nothing is loaded. Otherwise the "inbox" value is used only when its
    /// runtime type is exactly Dictionary&lt;string, object&gt;[], so a List or object[] is skipped
    /// without error. Loading appends to slot.inbox and does not clear what is already there.
    /// </summary>
    public Inbox(SWSlot_V_1_1 slot, Dictionary<string, object> jsonDict) {
      this.slot = slot;

      if (jsonDict == null) {
        return;
      }

      if (jsonDict["inbox"].GetType() != typeof(Dictionary<string, object>[])) {
        return;
      }

      Deserialize(jsonDict["inbox"] as Dictionary<string, object>[]);
    }

    void Error(string sender) {
      throw new ArgumentException(sender + ": Inbox is not ready");
    }

    void Deserialize(Dictionary<string, object>[] inbox) {
      foreach (var location in inbox) {
        var inboxSlot = new InboxSlot((string)location["location"]);

        // A location whose "rewards" value has any other type is still added, with an empty reward
        // list.
        if (location["rewards"].GetType() == typeof(Dictionary<string, object>[])) {
          foreach (var reward in location["rewards"] as Dictionary<string, object>[]) {
            var rewardObject = new Reward(
              StarWarsUtils.TryGetValue(reward, "name", "MemoryDiscs"),
              StarWarsUtils.TryGetValue(reward, "quantity", 0),
              StarWarsUtils.TryGetValue(reward, "family", "Currency"),
              StarWarsUtils.TryGetValue(reward, "chapterName", "Jakku"));

            inboxSlot.rewards.Add(rewardObject);
          }
        }

        slot.inbox.Add(inboxSlot);
      }
    }

    /// <summary>
    /// count always equals the returned array's length, and names come back in slot.inbox order.
    /// </summary>
    public string[] GetAllLocations(out int count) {
      var locations = new string[slot.inbox.Count];

      for (var i = 0; i < locations.Length; i++) {
        locations[i] = slot.inbox[i].location;
      }

      count = locations.Length;
      return locations;
    }

    public bool ExistLocation(string location) {
      for (var i = 0; i < slot.inbox.Count; i++) {
        if (slot.inbox[i].location == location) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns the stored reward list itself, so a caller's changes write straight into the save
    /// slot; returns null when the location is unknown.
    /// </summary>
    public List<Reward> GetRewardsFromLocation(string location) {
      for (var i = 0; i < slot.inbox.Count; i++) {
        if (slot.inbox[i].location == location) {
          return slot.inbox[i].rewards;
        }
      }
      return null;
    }

    private List<Reward> GetRewardsSlotFromLocation(string location) {
      for (var i = 0; i < slot.inbox.Count; i++) {
        if (slot.inbox[i].location == location) {
          return slot.inbox[i].rewards;
        }
      }
      return null;
    }

    public void NewLocation(string location) {
      if (!ExistLocation(location)) {
        slot.inbox.Add(new InboxSlot(location));
      }
    }

    public void RemoveLocation(string location) {
      if (ExistLocation(location)) {
        for (var i = 0; i < slot.inbox.Count; i++) {
          if (slot.inbox[i].location == location) {
            slot.inbox.RemoveAt(i);
            return;
          }
        }
      }
    }

    private InboxSlot GetLocation(string location) {
      for (var i = 0; i < slot.inbox.Count; i++) {
        if (slot.inbox[i].location == location) {
          return slot.inbox[i];
        }
      }
      return null;
    }

    public bool ExistReward(string location, string key) {
      if (!ExistLocation(location)) {
        return false;
      }

      var inbox = GetLocation(location);

      for (var i = 0; i < inbox.rewards.Count; i++) {
        if (inbox.rewards[i].name == key) {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// A missing location is created first, which is why the lookup below cannot return null.
    /// Example: a location holds MemoryDiscs with quantity 5; adding a MemoryDiscs reward of 3
    /// leaves one entry with 8 and does not store the passed object. A reward with a new name
    /// stores the passed Reward itself.
    /// </summary>
    public void AddReward(string location, Reward reward) {
      if (!ExistLocation(location)) {
        NewLocation(location);
      }

      var rewards = GetRewardsSlotFromLocation(location);

      if (!ExistReward(location, reward.name)) {
        rewards.Add(reward);
      } else {
        for (var i = 0; i < rewards.Count; i++) {
          if (rewards[i].name == reward.name) {
            rewards[i].quantity += reward.quantity;
          }
        }
      }
    }

    /// <summary>
    /// Removes only the first reward with that name; unknown locations or names are ignored.
    /// </summary>
    public void RemoveReward(string location, string key) {

      if (ExistLocation(location) && ExistReward(location, key)) {
        var rewards = GetRewardsSlotFromLocation(location);

        for (var i = 0; i < rewards.Count; i++) {
          if (rewards[i].name == key) {
            rewards.RemoveAt(i);
            return;
          }
        }
      }
    }
  }
}
