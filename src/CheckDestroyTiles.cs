/*
 * Counts destroyed tiles of one color or type between Init and Destroy, adding each tile's
 * TileValue. It fires OnFullDestroyed each time the running total reaches the target number.
 */
using System;
using UnityEngine;

[Serializable]
public class CheckDestroyTiles
{
	[SerializeField] protected DestroyTilesPair tileData;
	public DestroyTilesPair TileData{ get{ return tileData; } }

	public Action<DestroyTilesPair,AbstractTile> OnTileDestroyed;
	public Action<DestroyTilesPair,AbstractTile> OnFullDestroyed;

	public void Init(DestroyTilesPair _tileData)
	{
		tileData = _tileData;
		Match3TurnDirector.OnAnyTileDestroyed += Match3TurnDirector_OnAnyTileDestroyed;
	}

	public void Destroy()
	{
		Match3TurnDirector.OnAnyTileDestroyed -= Match3TurnDirector_OnAnyTileDestroyed;
	}

	void Match3TurnDirector_OnAnyTileDestroyed(AbstractTile tile)
	{
		if(tileData.isByColor)
		{
			if(tileData.tileColor == tile.tileColor)
			{
				IncrementCount (tile);
			}
		}else
		{
			if(tileData.tileType == tile.tileType)
			{
				IncrementCount (tile);
			}
		}

		// Overflow carries over. Example: number 5, current 4 and tile value 2 give 6, one event,
		// then current 1. At most one OnFullDestroyed fires per destroyed tile.
		if(tileData.current >= tileData.number)
		{
			if(OnFullDestroyed != null)
			{
				OnFullDestroyed.Invoke (tileData, tile);
			}
			tileData.current -= tileData.number;
		}
	}

	void IncrementCount(AbstractTile tile)
	{
		tileData.current += tile.TileValue;
		if(OnTileDestroyed != null)
		{
			OnTileDestroyed.Invoke (tileData, tile);
		}
	}
}
