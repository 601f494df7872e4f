using ElmeNex.Core.Utils;

/// <summary>
/// Brings drop tiles (scrap to take down to the bottom of the board) in through the spawners; with
/// autoCalculeByWinCondition it brings as many as the drop goals still need.
/// </summary>
public class DroppersTileSpawnerController : AbstractSpawnerController
{
	protected override int CalculateTilesFromWinCondition()
	{
		if (!Singleton<Match3Manager>.IsInstanceValid || Match3Manager.Instance.WinConditions == null)
		{
			return -1;
		}

		int needed = -1;
		foreach (AbstractWinCondition winCondition in Match3Manager.Instance.WinConditions.GetWinConditions())
		{
			DropWinCondition drop = winCondition as DropWinCondition;
			if (drop != null)
			{
				needed = (needed < 0 ? 0 : needed) + drop.GetPendingToSpawn();
			}
		}
		return needed;
	}

	protected override bool IsSpawnedTile(AbstractTile tile)
	{
		return tile is DropTile || base.IsSpawnedTile(tile);
	}
}
