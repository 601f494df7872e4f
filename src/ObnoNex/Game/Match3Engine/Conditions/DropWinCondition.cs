using UnityEngine;

/// <summary>
/// Drop goal: drop tiles are collected when they reach a despawner cell at the bottom of the board
/// (DropTileDespawnerBehaviour). Each collected tile that matches a pair adds one to its current.
/// Met when every pair is complete.
/// </summary>
public class DropWinCondition : TilesPairsWinCondition
{
	public override string messageError
	{
		get { return CheckErrors() ? "DropWinCondition: no tiles to drop" : string.Empty; }
	}

	public override void InitComponent()
	{
		base.InitComponent();
		DropTileDespawnerBehaviour.OnDropTileCollected -= HandleOnDropTileCollected;
		DropTileDespawnerBehaviour.OnDropTileCollected += HandleOnDropTileCollected;
	}

	protected virtual void OnDestroy()
	{
		DropTileDespawnerBehaviour.OnDropTileCollected -= HandleOnDropTileCollected;
	}

	/// <summary>
	/// Whether the collected tiles fly to the goal frames.
	/// </summary>
	protected virtual bool TilesFlyToUI
	{
		get { return false; }
	}

	protected override void InitializeGoalInfo()
	{
		base.InitializeGoalInfo();
		foreach (DestroyTilesPair pair in destroyTiles)
		{
			CreateAndInitializeGoalInfo(pair.specificTileThumbnail, Remaining(pair).ToString(), TilesFlyToUI, pair);
		}
	}

	private void HandleOnDropTileCollected(AbstractTile tile)
	{
		if (IsReached || tile == null || !IsOnActiveBoard)
		{
			return;
		}

		foreach (DestroyTilesPair pair in destroyTiles)
		{
			// A pair without a type takes any drop tile.
			if (pair.current < pair.number && (TileMatchesPair(tile, pair) || (!pair.isByColor && !pair.isByFamily && pair.tileType == 0)))
			{
				pair.current++;
				UpdateGoalInfo(this, Remaining(pair).ToString(), "-1", tile);
				CheckWin();
				return;
			}
		}
	}

	/// <summary>
	/// Drop tiles still to collect, minus those already on the board.
	/// </summary>
	public int GetPendingToSpawn()
	{
		int pending = 0;
		foreach (DestroyTilesPair pair in destroyTiles)
		{
			pending += Remaining(pair);
		}
		return Mathf.Max(0, pending - DropTile.aliveDropTiles);
	}
}
