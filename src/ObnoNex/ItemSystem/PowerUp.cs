using System;

namespace ObnoNex.ItemSystem
{
	/// <summary>
	/// A power-up and how many uses the player holds, as read from the save game (a copy: editing
	/// it does not change the save).
	/// </summary>
	[Serializable]
	public class PowerUp
	{
		public string name;
		public int quantity;
	}
}
