/*
 * Keeps a save slot's power-up inventory as name/quantity entries in slot.items.powerUps, filled
 * from dictionary data at construction. Callers register a name with AddPowerUp before changing
 * its quantity; the increment, set and decrement methods throw ArgumentNullException for unknown
 * names. Reads return new PowerUp objects, so editing them leaves the slot unchanged.
 */
using System;
using System.Collections.Generic;
using SaveGame.Managers;
using SaveGame.Saver;
using ObnoNex.ItemSystem;
using SaveGame.Slots;
using UnityEngine;

namespace SaveGame.Areas {
    public class PowerUps {
        private SWSlot slot;

        public PowerUps(SWSlot slot, Dictionary<string, object> jsonDict) {
            this.slot = slot;
            if (jsonDict == null)
                return;
            // Requires a "powerUps" key when jsonDict is non-null; a value that is not a
            // dictionary array loads nothing.
            Deserialize(jsonDict["powerUps"] as Dictionary<string, object>[]);
        }

        private void Error(string sender) {
            throw new ArgumentException(sender + ": PowerUps is not ready");
        }

        private void Deserialize(Dictionary<string, object>[] powerUps) {
            if (powerUps == null)
                return;

            foreach (Dictionary<string, object> pups in powerUps) {
                // Each entry needs "name" and an int-boxed "quantity", or the casts throw. Entries
                // are appended unchecked, so a repeated name gives two slots and lookups see only
                // the first.
                PowerUpsSlot currentPowerUp = new PowerUpsSlot((string)pups["name"], (int)pups["quantity"]);
                this.slot.items.powerUps.Add(currentPowerUp);
            }
        }

        private static void ErrorMessage(string key) {
            throw new System.ArgumentNullException("The power up doesn't exist! " + key);
        }

        public bool ExistsPowerUp(string name) {
            for (int i = 0; i < this.slot.items.powerUps.Count; i++) {
                if (this.slot.items.powerUps[i].name == name)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// New names start at quantity 0; an existing name returns false and changes nothing.
        /// </summary>
        public bool AddPowerUp(string name) {
            if (ExistsPowerUp(name) == false) {
                this.slot.items.powerUps.Add(new PowerUpsSlot(name, 0));
                return true;
            }
            return false;
        }

        /// <summary>
        /// ErrorMessage always throws, so GetPowerUpSlot below only runs for known names.
        /// </summary>
        public void IncrementPowerUp(string key, int ammount) {
            if (ExistsPowerUp(key) == false) {
                ErrorMessage(key);
            }
            GetPowerUpSlot(key).quantity += ammount;
        }

        public void SetPowerUp(string key, int ammount) {
            if (ExistsPowerUp(key) == false) {
                ErrorMessage(key);
            }
            GetPowerUpSlot(key).quantity = ammount;
        }

        /// <summary>
        /// No bounds apply, so decrementing 2 by 5 stores -3.
        /// </summary>
        public void DecrementPowerUp(string key, int ammount) {
            if (ExistsPowerUp(key) == false) {
                ErrorMessage(key);
            }
            GetPowerUpSlot(key).quantity -= ammount;
        }

        /// <summary>
        /// No existence check here: an unknown name makes GetPowerUpSlot return null, and reading
        /// item.name then throws NullReferenceException.
        /// </summary>
        public PowerUp GetPowerUp(string name) {
            PowerUp powerUp;
            powerUp = new PowerUp();

            PowerUpsSlot item = GetPowerUpSlot(name);
            powerUp.name = item.name;
            powerUp.quantity = item.quantity;
            return powerUp;
        }

        public List<PowerUp> GetAllPowerUps() {
            List<PowerUp> items = new List<PowerUp>();
            for (int i = 0; i < this.slot.items.powerUps.Count; i++) {

                PowerUpsSlot currentItemSlot = this.slot.items.powerUps[i];

                // Null entries are skipped, so the result can be shorter than the stored list.
                if (currentItemSlot == null)
                    continue;

                PowerUp newPowerUp = new PowerUp();
                newPowerUp.name = currentItemSlot.name;
                newPowerUp.quantity = currentItemSlot.quantity;
                items.Add(newPowerUp);
            }
            return items;
        }

        /// <summary>
        /// Returns the first slot with that name, or null when none matches.
        /// </summary>
        private PowerUpsSlot GetPowerUpSlot(string name) {
            for (int i = 0; i < this.slot.items.powerUps.Count; i++) {
                if (this.slot.items.powerUps[i].name == name)
                    return this.slot.items.powerUps[i];
            }
            return null;
        }
    }

}
