/*
 * Loads the item part of a save slot: a name-to-int keys dictionary, a list of consumables, and
 * the PowerUps helper built from the same "items" section. Afterwards AddKey and GetKey work on
 * the dictionary, and the consumable methods scan the list by name and change quantities on
 * slot.items directly.
 */
using System.Collections.Generic;
using SaveGame.Slots;
using ObnoNex.Utils;

namespace SaveGame.Areas
{
	public class Items 
	{
		private SWSlot 		slot;

		public PowerUps powerUps;

		public Items (SWSlot slot, Dictionary<string, object> jsonDict)
		{
			this.slot = slot;

			//Create new
			if (jsonDict == null)
			{
				// Only the keys dictionary is created here; the consumables list is used as the
				// slot already holds it.
				if (slot.items.keys == null)
					slot.items.keys = new Dictionary<string, int>();

				powerUps = new PowerUps (slot, null);

				return;
			}

			if (jsonDict.ContainsKey ("items"))
			{
				powerUps = new PowerUps (slot, jsonDict ["items"] as Dictionary<string, object>);

				//Key
				if ((jsonDict ["items"] as Dictionary<string, object>).ContainsKey ("keys"))
				{
					// Loaded keys go into the existing dictionary with Add, which throws if a key
					// is already present or if the dictionary is null on this path.
					foreach(KeyValuePair<string, object> key in (jsonDict ["items"] as Dictionary<string, object>) ["keys"] as Dictionary<string, object>)
					{
						slot.items.keys.Add (key.Key, (int)key.Value);
					}
				}

				//Consumibles
				if ((jsonDict ["items"] as Dictionary<string, object>).ContainsKey ("consumibles"))
				{
					object cons = (jsonDict ["items"] as Dictionary<string, object>) ["consumibles"];
					// Only an exact dictionary array is accepted; any other type skips consumables
					// without error.
					if (cons.GetType () == typeof(Dictionary<string, object>[]))
					{
						PowerUpsSlot pus;
						foreach(Dictionary<string, object> con in cons as Dictionary<string, object>[])
						{
							// Each consumable needs a string "name" and an int "quantity", or the
							// casts throw.
							pus = new PowerUpsSlot ((string)con["name"], (int)con["quantity"]);
							slot.items.consumibles.Add (pus);
						}
					}

				}
			}
			else
			{
				// With no "items" section, keys and consumables stay as the slot already holds
				// them.
				powerUps = new PowerUps (slot, null);
			}
		}

		/// <summary>
		/// Sets rather than adds: AddKey("a", 3) then AddKey("a", 5) stores 5.
		/// </summary>
		public void AddKey (string key, int value)
		{
			if (slot.items.keys.ContainsKey (key))
				slot.items.keys[key] = value;
			else
				slot.items.keys.Add (key, value);
		}
		public int GetKey (string key)
		{
			return slot.items.keys.ContainsKey (key) ? slot.items.keys[key] : 0;
		}

		/// <summary>
		/// Adds to the first entry with that name, or appends a new entry holding the given
		/// quantity.
		/// </summary>
		public void AddConsumible (string key, int value)
		{
			for (int i = 0; i < slot.items.consumibles.Count; i++)
			{
				if (slot.items.consumibles [i].name == key)
				{
					slot.items.consumibles [i].quantity += value;
					return;
				}
			}

			slot.items.consumibles.Add (new PowerUpsSlot { name = key, quantity = value });
		}
		/// <summary>
		/// Quantity is clamped at 0, so removing 5 from 2 leaves 0; every entry with that name is
		/// reduced, and an unknown name changes nothing.
		/// </summary>
		public void RemoveConsumible (string key, int value)
		{
			for (int i=0; i<slot.items.consumibles.Count; i++)
			{
				if (slot.items.consumibles [i].name == key)
				{
					slot.items.consumibles [i].quantity -= value;
					if (slot.items.consumibles [i].quantity < 0)
						slot.items.consumibles [i].quantity = 0;	
				}
			}
		}
		/// <summary>
		/// Returns the first matching quantity, or 0 when the name is not in the list.
		/// </summary>
		public int GetConsumibleQuantity (string key)
		{
			for (int i=0; i<slot.items.consumibles.Count; i++)
			{
				if (slot.items.consumibles [i].name == key)
					return slot.items.consumibles [i].quantity;	
			}
			return 0;
		}
	}
}
