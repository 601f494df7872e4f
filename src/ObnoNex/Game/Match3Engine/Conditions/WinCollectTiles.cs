using UnityEngine;

/// <summary>
/// Collection goal: every destroyed tile that matches a pair (by type, colour or family) adds one
/// to that pair's current, until it reaches its number. Met when every pair is complete. The goal
/// frames show what is left of each pair.
/// </summary>
public class WinCollectTiles : TilesPairsWinCondition
{
	public bool tilesWillFlyToUI = true;

	public override string messageError
	{
		get { return CheckErrors() ? "WinCollectTiles: no tiles to collect" : string.Empty; }
	}

	public override void InitComponent()
	{
		base.InitComponent();
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
		Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
	}

	protected virtual void OnDestroy()
	{
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
	}

	protected override void InitializeGoalInfo()
	{
		base.InitializeGoalInfo();
		foreach (DestroyTilesPair pair in destroyTiles)
		{
			CreateAndInitializeGoalInfo(pair.specificTileThumbnail, Remaining(pair).ToString(), tilesWillFlyToUI, pair);
		}
	}

	/// <summary>
	/// The pair a destroyed tile counts for, or null.
	/// </summary>
	protected virtual DestroyTilesPair GetPairForTile(AbstractTile tile)
	{
		foreach (DestroyTilesPair pair in destroyTiles)
		{
			if (pair.current < pair.number && TileMatchesPair(tile, pair))
			{
				return pair;
			}
		}
		return null;
	}

	private void HandleOnAnyTileDestroyed(AbstractTile tile)
	{
		if (IsReached || tile == null || !IsOnActiveBoard)
		{
			return;
		}

		DestroyTilesPair pair = GetPairForTile(tile);
		if (pair == null)
		{
			return;
		}

		pair.current++;
		UpdateGoalInfo(this, Remaining(pair).ToString(), "-1", tile);
		CheckWin();
	}
}
