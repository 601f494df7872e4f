/*
 * Event level that adds a checkpoint flag and its own reward lists, which are false and empty by
 * default.
 */
using System.Collections.Generic;

using ObnoNex.RewardsSystem;

namespace Core.Json.Levels
{
	[System.Serializable]
	public class EventLevel : AbstractLevel
	{
		public bool isCheckpoint;
		public List<List<Reward>> rewards;
		public List<Reward> infiniteReward;

		public EventLevel() : base()
		{
			this.isCheckpoint = false;
			this.rewards = new List<List<Reward>>();
			this.infiniteReward = new List<Reward>();
		}
	}
}
