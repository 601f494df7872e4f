using ElmeNex.Core.Utils;

/// <summary>
/// Brings the tiles of its rule in through the spawners; with autoCalculeByWinCondition it brings
/// as many as the collect goals for those tiles still need, minus those already on the board.
/// </summary>
public class SpecificTileSpawnerController : AbstractSpawnerController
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
			WinCollectTiles collect = winCondition as WinCollectTiles;
			if (collect == null)
			{
				continue;
			}
			foreach (DestroyTilesPair pair in collect.destroyTiles)
			{
				if (!pair.isByColor && IsRuleType(pair.tileType))
				{
					needed = (needed < 0 ? 0 : needed) + UnityEngine.Mathf.Max(0, pair.number - pair.current);
				}
			}
		}
		return needed < 0 ? needed : UnityEngine.Mathf.Max(0, needed - CountSpawnedTilesOnBoard());
	}

	private bool IsRuleType(int tileType)
	{
		foreach (RuleEntry entry in spawnRule.ruleEntries)
		{
			if (entry != null && entry.tileType == tileType)
			{
				return true;
			}
		}
		return false;
	}
}
