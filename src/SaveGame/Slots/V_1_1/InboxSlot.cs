/*
 * Serializable inbox holding a location string and its list of rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.RewardsSystem;
namespace SaveGame.Slots.V_1_1
{
	[System.Serializable]
	public class InboxSlot
	{
		public string location;
		public List<Reward> rewards;
	
		/// <summary>
		/// location stays null here.
		/// </summary>
		public InboxSlot()
		{
			this.rewards = new List<Reward>();
		}
		/// <summary>
		/// Chains to this() so rewards is an empty list.
		/// </summary>
		public InboxSlot(string location) : this()
		{
			this.location = location;
		}
	}
}
