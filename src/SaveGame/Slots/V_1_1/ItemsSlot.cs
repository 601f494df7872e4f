/*
 * Serializable item inventory: two lists and a string-to-int keys map, all created empty.
 */
using System;
using System.Collections.Generic;
namespace SaveGame.Slots.V_1_1
{
	[System.Serializable]
	public class ItemsSlot
	{
		public List<PowerUpsSlot> powerUps;
		/// <summary>
		/// Uses the same element type as powerUps.
		/// </summary>
		public List<PowerUpsSlot> consumibles;
		public Dictionary<string, int> keys;

		public ItemsSlot()
		{
			this.powerUps = new List<PowerUpsSlot>();
			this.consumibles = new List<PowerUpsSlot>();
			this.keys = new Dictionary<string, int>();
		}
	}
}
