using System.Collections.Generic;

/// <summary>
/// The falling and blocked state of a piece before a panel covered it, to give it back later.
/// </summary>
public class PanelCachedPieceProperties
{
	public Match3BoardPiece piece;
	public bool allowTileFalling;
	public bool isBlocked;

	public PanelCachedPieceProperties(Match3BoardPiece _piece)
	{
		piece = _piece;
		if (_piece != null)
		{
			allowTileFalling = _piece.AllowTileFalling;
			isBlocked = _piece.IsBlocked;
		}
	}
}

/// <summary>
/// The play flags of a tile before something locked it (a cage, a hidden cell), to give them back
/// with ResetTile. allCachedTiles lists the tiles cached and not yet reset.
/// </summary>
public class CachedTileProperties
{
	public static List<AbstractTile> allCachedTiles = new List<AbstractTile>();

	static CachedTileProperties()
	{
		UnityEngine.EngineHost.OnReset += () => allCachedTiles.Clear();
	}

	public AbstractTile tile;
	public bool canBeMatched;
	public bool isDestructible;
	public bool isUserMoveable;
	public bool cantBeTarget;
	public bool canBeShuffled;
	public bool affectsGravity;
	public bool hasColateralHits;

	public CachedTileProperties(AbstractTile _tile)
	{
		tile = _tile;
		if (_tile == null)
		{
			return;
		}
		canBeMatched = _tile.CanBeMatched;
		isDestructible = _tile.isDestructible;
		isUserMoveable = _tile.IsUserMoveable;
		cantBeTarget = _tile.cantBeTarget;
		canBeShuffled = _tile.canBeShuffled;
		affectsGravity = _tile.gravity != null && _tile.gravity.AffectsGravity;
		BlockerTile blocker = _tile as BlockerTile;
		if (blocker != null)
		{
			hasColateralHits = blocker.hasColateralHits;
		}
		if (!allCachedTiles.Contains(_tile))
		{
			allCachedTiles.Add(_tile);
		}
	}

	public void ResetTile()
	{
		allCachedTiles.Remove(tile);
		if (tile == null)
		{
			return;
		}
		tile.CanBeMatched = canBeMatched;
		tile.isDestructible = isDestructible;
		tile.IsUserMoveable = isUserMoveable;
		tile.cantBeTarget = cantBeTarget;
		tile.canBeShuffled = canBeShuffled;
		if (tile.gravity != null)
		{
			tile.gravity.AffectsGravity = affectsGravity;
		}
		BlockerTile blocker = tile as BlockerTile;
		if (blocker != null)
		{
			blocker.hasColateralHits = hasColateralHits;
		}
	}
}
