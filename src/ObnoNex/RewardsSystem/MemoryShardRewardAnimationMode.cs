namespace ObnoNex.RewardsSystem
{
	/// <summary>
	/// Where the memory shard reward particle flies: along the map to the next heroic level node,
	/// or to the shard counter on the screen.
	/// </summary>
	public enum MemoryShardRewardAnimationMode
	{
		GO_TO_NODE,
		GO_TO_UI
	}
}
