using System.Collections.Generic;

/// <summary>
/// Replicator of layered blockers: a group that is due to grow first thickens one of its blockers
/// that is below its layer cap (a layer more); it spreads into a neighbour only when all are at the
/// cap.
/// </summary>
public class SWReplicatorLayeredController : ReplicatorController
{
	protected override bool Replicate(ReplicationGroup group)
	{
		int left = group.maxTilesPerTurn;
		List<BlockerTile> thin = new List<BlockerTile>();
		foreach (AbstractTile tile in GetGroupTiles(group))
		{
			BlockerTile blocker = tile as BlockerTile;
			if (blocker != null && blocker.NumLayers > 0 && blocker.NumLayers < blocker.maxRegenLayers)
			{
				thin.Add(blocker);
			}
		}

		bool changed = false;
		while (left > 0 && thin.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, thin.Count);
			thin[index].RegenTile();
			thin.RemoveAt(index);
			left--;
			changed = true;
		}

		if (left > 0)
		{
			changed |= Grow(group, left);
		}
		return changed;
	}
}
