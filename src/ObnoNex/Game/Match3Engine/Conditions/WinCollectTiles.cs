using UnityEngine;

/// <summary>
/// Collection goal: every destroyed tile that matches a pair (by type, colour or family) adds one
/// to that pair's current, until it reaches its number. Met when every pair is complete. The goal
/// frames show what is left of each pair.
/// </summary>
public class WinCollectTiles : AbstractWinCondition
{
	public DestroyTilesPair[] destroyTiles = new DestroyTilesPair[0];

	public bool tilesWillFlyToUI = true;

	public override string messageError
	{
		get { return CheckErrors() ? "WinCollectTiles: no tiles to collect" : string.Empty; }
	}

	public override void InitComponent()
	{
		base.InitComponent();
		foreach (DestroyTilesPair pair in destroyTiles)
		{
			pair.current = 0;
		}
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

	public override object[] GetCondition()
	{
		return new object[] { destroyTiles };
	}

	public override AbstractWinCondition[] GetWinConditions()
	{
		return new AbstractWinCondition[] { this };
	}

	public override bool CheckErrors()
	{
		return destroyTiles == null || destroyTiles.Length == 0;
	}

	public override bool Check()
	{
		foreach (DestroyTilesPair pair in destroyTiles)
		{
			if (pair.current < pair.number)
			{
				return false;
			}
		}
		return true;
	}

	protected override void UpdateMinimumWinRequirement()
	{
	}

	public override float CalculateObjectiveProgress()
	{
		float total = 0f;
		float done = 0f;
		foreach (DestroyTilesPair pair in destroyTiles)
		{
			total += pair.number;
			done += Mathf.Min(pair.current, pair.number);
		}
		return total > 0f ? done / total : 1f;
	}
}
