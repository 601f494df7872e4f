/*
 * Serializable user profile values.
 */
using System;
namespace SaveGame.Slots.V_1_1
{
	[System.Serializable]
	public class UserSlot
	{
		public int age;
		public string currentMap;
		public bool isAdult;
		public int timesBoot;
		public int totalWins;

		/// <summary>
		/// currentMap stays null, and timesBoot and totalWins keep their default of zero.
		/// </summary>
		public UserSlot()
		{
			this.age = 0;
			this.isAdult = false;
		}
	}
}
