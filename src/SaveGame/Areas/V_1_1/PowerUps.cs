/*
 * Manages the power-up list in slot.items.powerUps, where each entry is a name and a quantity. The
 * constructor appends entries from the "powerUps" array of the items section that Items passes in.
 * Increment, Set and Decrement throw ArgumentNullException for an unknown name, so an entry must
 * exist, for example through AddPowerUp, before its quantity changes. The getters hand back
 * PowerUp copies, so editing them does not change the save.
 */
namespace SaveGame.Areas.V_1_1 {

  using System;
  using System.Collections.Generic;

  using JsonFx.Json;

  using SaveGame.Slots.V_1_1;

  using ObnoNex.ItemSystem;
  using ObnoNex.Utils;

  public class PowerUps {
    private SWSlot_V_1_1 slot;

    public PowerUps(SWSlot_V_1_1 slot, Dictionary<string, object> jsonDict) {
      this.slot = slot;

      if (jsonDict == null) {
        return;
      }

      // A "powerUps" value that is not a Dictionary<string, object>[] becomes null and loads
      // nothing.
      Deserialize(jsonDict["powerUps"] as Dictionary<string, object>[]);
    }

    void Error(string sender) {
      throw new ArgumentException(sender + ": PowerUps is not ready");
    }

    void Deserialize(Dictionary<string, object>[] powerUps) {
      if (powerUps == null) {
        return;
      }

      foreach (var powerup in powerUps) {
        // Each element needs "name" and an int-boxed "quantity"; entries are appended without a
        // duplicate check.
        var power = new PowerUpsSlot((string)powerup["name"], (int)powerup["quantity"]);
        slot.items.powerUps.Add(power);
      }
    }

    static void ErrorMessage(string key) {
      throw new ArgumentNullException("The power up doesn't exist! " + key);
    }

    public bool ExistsPowerUp(string name) {
      for (var i = 0; i < slot.items.powerUps.Count; i++) {
        if (slot.items.powerUps[i].name == name) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns true only when a new entry with quantity 0 was added; an existing entry keeps its
    /// quantity.
    /// </summary>
    public bool AddPowerUp(string name) {
      if (!ExistsPowerUp(name)) {
        slot.items.powerUps.Add(new PowerUpsSlot(name, 0));
        return true;
      }

      return false;
    }

    public void IncrementPowerUp(string key, int ammount) {
      if (!ExistsPowerUp(key)) {
        ErrorMessage(key);
      }

      GetPowerUpSlot(key).quantity += ammount;
    }

    public void SetPowerUp(string key, int ammount) {
      if (!ExistsPowerUp(key)) {
        ErrorMessage(key);
      }

      GetPowerUpSlot(key).quantity = ammount;
    }

    /// <summary>
    /// No lower bound is applied: a quantity of 3 decremented by 5 becomes -2.
    /// </summary>
    public void DecrementPowerUp(string key, int ammount) {
      if (!ExistsPowerUp(key)) {
        ErrorMessage(key);
      }

      GetPowerUpSlot(key).quantity -= ammount;
    }

    public PowerUp GetPowerUp(string name) {
      var powerUp = new PowerUp();
      var power = this.GetPowerUpSlot(name);

      powerUp.name = power.name;
      powerUp.quantity = power.quantity;

      return powerUp;
    }

    public List<PowerUp> GetAllPowerUps() {
      var powerUps = new List<PowerUp>();

      for (int i = 0; i < this.slot.items.powerUps.Count; i++) {
        PowerUpsSlot powerUp = this.slot.items.powerUps[i];
        if (powerUp == null) {
          continue;
        }

        var powerup = new PowerUp();
        powerup.name = powerUp.name;
        powerup.quantity = powerUp.quantity;
        powerUps.Add(powerup);
      }

      return powerUps;
    }

    /// <summary>
    /// Returns the first entry with the exact name, or null.
    /// </summary>
    PowerUpsSlot GetPowerUpSlot(string name) {
      for (var i = 0; i < slot.items.powerUps.Count; i++) {
        if (slot.items.powerUps[i].name == name) {
          return slot.items.powerUps[i];
        }
      }

      return null;
    }
  }
}
