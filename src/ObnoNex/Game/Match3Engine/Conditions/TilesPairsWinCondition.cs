using UnityEngine;

/// <summary>
/// A goal of tile pairs (collect, drop): each pair counts up to its number from 0 when the goal starts. Met when
/// every pair is complete; its progress is the share of the pairs' numbers counted.
/// </summary>
public abstract class TilesPairsWinCondition : AbstractWinCondition
{
	public DestroyTilesPair[] destroyTiles = new DestroyTilesPair[0];

	public override void InitComponent()
	{
		base.InitComponent();
		foreach (DestroyTilesPair pair in destroyTiles)
		{
			pair.current = 0;
		}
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
