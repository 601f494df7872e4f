/*
 * Holds a save slot's item data: a name-to-value dictionary of keys, a list of consumables with
 * quantities, and a PowerUps helper over the same slot. The constructor copies keys and
 * consumables from the "items" JSON section and hands that section to PowerUps; every path through
 * it sets powerUps. All other methods read or change slot.items directly, matching names exactly.
 */
namespace SaveGame.Areas.V_1_1 {
  using System.Collections.Generic;

  using SaveGame.Slots.V_1_1;
  using ObnoNex.Utils;

  public class Items {
    private SWSlot_V_1_1 slot;
    public PowerUps powerUps;

    public Items(SWSlot_V_1_1 slot, Dictionary<string, object> jsonDict) {
      this.slot = slot;

      if (jsonDict == null) {
        if (slot.items.keys == null) {
          slot.items.keys = new Dictionary<string, int>();
        }

        powerUps = new PowerUps(slot, null);
        return;
      }

      if (jsonDict.ContainsKey("items")) {
        powerUps = new PowerUps(slot, jsonDict["items"] as Dictionary<string, object>);

        if ((jsonDict["items"] as Dictionary<string, object>).ContainsKey("keys")) {
          foreach (var key
            in ((jsonDict["items"] as Dictionary<string, object>)["keys"] as Dictionary<string, object>)) {
            // Dictionary.Add throws on a key that is already present, and the (int) unbox throws
            // unless the value was boxed as an int.
            slot.items.keys.Add(key.Key, (int)key.Value);
          }
        }

        if ((jsonDict["items"] as Dictionary<string, object>).ContainsKey("consumibles")) {
          var jsonConsumibles = (jsonDict["items"] as Dictionary<string, object>)["consumibles"];

          if (jsonConsumibles.GetType() == typeof(Dictionary<string, object>[])) {
            foreach (var powerup in jsonConsumibles as Dictionary<string, object>[]) {
              var powerUp = new PowerUpsSlot((string)powerup["name"], (int)powerup["quantity"]);
              slot.items.consumibles.Add(powerUp);
            }
          }
        }

        return;
      }

      powerUps = new PowerUps(slot, null);
    }

    /// <summary>
    /// Overwrites rather than sums: AddKey("k", 3) followed by AddKey("k", 2) leaves 2.
    /// </summary>
    public void AddKey(string key, int value) {
      if (slot.items.keys.ContainsKey(key)) {
        slot.items.keys[key] = value;
      } else {
        slot.items.keys.Add(key, value);
      }
    }

    /// <summary>
    /// An absent key reads as 0, the same as a stored 0.
    /// </summary>
    public int GetKey(string key) {
      if (slot.items.keys.ContainsKey(key)) {
        return slot.items.keys[key];
      }
      return 0;
    }

    public void AddConsumible(string key, int value) {
      for (int i = 0; i < slot.items.consumibles.Count; i++) {
        if (slot.items.consumibles[i].name == key) {
          slot.items.consumibles[i].quantity += value;
          return;
        }
      }

      slot.items.consumibles.Add(
        new PowerUpsSlot {
          name = key,
          quantity = value
      }
      );
    }

    /// <summary>
    /// Subtracts from every entry with the name and clamps at zero, so 2 minus 5 leaves 0. The
    /// entry stays in the list, and an unknown name changes nothing.
    /// </summary>
    public void RemoveConsumible(string key, int value) {
      for (int i = 0; i < slot.items.consumibles.Count; i++) {
        if (slot.items.consumibles[i].name == key) {
          slot.items.consumibles[i].quantity -= value;
          if (slot.items.consumibles[i].quantity < 0) {
            slot.items.consumibles[i].quantity = 0;
          }
        }
      }
    }

    public int GetConsumibleQuantity(string key) {
      for (int i = 0; i < slot.items.consumibles.Count; i++) {
        if (slot.items.consumibles[i].name == key) {
          return slot.items.consumibles[i].quantity;
        }
      }
      return 0;
    }
  }
}
