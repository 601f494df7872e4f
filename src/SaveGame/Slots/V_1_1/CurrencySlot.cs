/*
 * Two currency counts, both starting at zero.
 */
using System;
namespace SaveGame.Slots.V_1_1
{
	[System.Serializable]
	public class CurrencySlot
	{
		public int softCoins;
		public int hardCoins;

		public CurrencySlot()
		{
			this.softCoins = 0;
			this.hardCoins = 0;
		}
	}
}
