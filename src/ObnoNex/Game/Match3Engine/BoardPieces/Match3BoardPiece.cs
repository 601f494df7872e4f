using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A board piece of the match-3 engine. neighbors are the eight cells around it on the grid;
/// links are the same cells seen from the gravity of the piece (BottomLink is where its tile falls
/// to), and can be rewired (tunnels, portals) with SetLink. A piece is reserved by the falling tile
/// (or effect) that is about to occupy it.
/// </summary>
public class Match3BoardPiece : AbstractBoardPiece
{
	#region Enums
	/// <summary>
	/// Clockwise from Top; even values are the four sides. Count sizes the arrays.
	/// </summary>
	public enum LinkType
	{
		Top = 0,
		TopRight = 1,
		Right = 2,
		BottomRight = 3,
		Bottom = 4,
		BottomLeft = 5,
		Left = 6,
		TopLeft = 7,
		Count = 8
	}

	/// <summary>
	/// Where the tiles of this piece fall to.
	/// </summary>
	public enum TileGravityDirection
	{
		Bottom = 0,
		Top = 1,
		Left = 2,
		Right = 3
	}
	#endregion

	#region Serialized data
	[Header("Match3 piece")]
	public TileGravityDirection gravityDirection = TileGravityDirection.Bottom;

	[SerializeField]
	protected bool allowTileFalling = true;

	public bool isTunnelPiece = false;
	public bool ignoredByDiagonalFall = false;
	public bool cantBeTarget = false;

	/// <summary>
	/// Rule used to put a tile on the piece when the board is built and the piece has none. An
	/// empty rule leaves the piece without a tile.
	/// </summary>
	public TileSpawnRule initialTileSpawnRule = new TileSpawnRule();
	#endregion

	#region Runtime data
	[HideInInspector]
	public Match3BoardPiece[] neighbors = new Match3BoardPiece[(int)LinkType.Count];

	protected Match3BoardPiece[] links = new Match3BoardPiece[(int)LinkType.Count];

	/// <summary>
	/// Links set by hand (tunnels, portals); they survive UpdateLinks.
	/// </summary>
	protected Match3BoardPiece[] customLinks = new Match3BoardPiece[(int)LinkType.Count];
	protected bool[] hasCustomLink = new bool[(int)LinkType.Count];

	private object reservedBy;
	private AbstractTile reservedByTile;

	private bool isCompacted;
	private bool compactedCachedAllowFalling;

	/// <summary>
	/// The piece's state as the level built it, for ResetToInitialCachedData.
	/// </summary>
	private bool initialIsEmpty;
	private bool initialIsBlocked;
	private bool initialAllowTileFalling;
	private bool initialDataCached;

	private TileSpawnerBehavior tileSpawner;
	#endregion

	#region Properties
	public virtual bool AllowTileFalling
	{
		get { return allowTileFalling && !isCompacted; }
		set { allowTileFalling = value; }
	}

	public override bool IsEmpty
	{
		get { return base.IsEmpty || isCompacted; }
		set { base.IsEmpty = value; }
	}

	/// <summary>
	/// A blocker tile that does not fall blocks its piece while it holds it, as cages and hidden cells
	/// block theirs, so the cells below it fill from the sides. A block set on the piece meanwhile (a
	/// cage, a hidden cell) is not kept: the piece opens when the blocker breaks.
	/// </summary>
	public override bool IsBlocked
	{
		get { return base.IsBlocked || HoldsStillBlocker; }
		set { base.IsBlocked = value && !HoldsStillBlocker; }
	}

	private bool HoldsStillBlocker
	{
		get { return tile != null && tile.IsBlocker && tile.gravity != null && !tile.gravity.AffectsGravity; }
	}

	public bool IsCompacted
	{
		get { return isCompacted; }
	}

	public bool IsReserved
	{
		get { return reservedBy != null; }
	}

	public AbstractTile ReservedByTile
	{
		get { return reservedByTile; }
	}

	public bool IsTileSpawner
	{
		get
		{
			if (tileSpawner == null)
			{
				tileSpawner = GetComponent<TileSpawnerBehavior>();
			}
			return tileSpawner != null && tileSpawner.enabled && !isCompacted;
		}
	}

	public TileSpawnerBehavior TileSpawner
	{
		get
		{
			if (tileSpawner == null)
			{
				tileSpawner = GetComponent<TileSpawnerBehavior>();
			}
			return tileSpawner;
		}
	}

	// Geometric neighbours
	public Match3BoardPiece Top { get { return neighbors[(int)LinkType.Top]; } }
	public Match3BoardPiece Right { get { return neighbors[(int)LinkType.Right]; } }
	public Match3BoardPiece Bottom { get { return neighbors[(int)LinkType.Bottom]; } }
	public Match3BoardPiece Left { get { return neighbors[(int)LinkType.Left]; } }

	// Gravity links
	public Match3BoardPiece TopLink { get { return links[(int)LinkType.Top]; } }
	public Match3BoardPiece BottomRightLink { get { return links[(int)LinkType.BottomRight]; } }
	public Match3BoardPiece BottomLink { get { return links[(int)LinkType.Bottom]; } }
	public Match3BoardPiece BottomLeftLink { get { return links[(int)LinkType.BottomLeft]; } }
	#endregion

	#region Init
	public override void InitComponent(AbstractBoardRenderer _boardRenderer)
	{
		CacheInitialData();
		base.InitComponent(_boardRenderer);
		UpdateLinks();
	}

	private void CacheInitialData()
	{
		if (!initialDataCached)
		{
			initialIsEmpty = isEmpty;
			initialIsBlocked = isBlocked;
			initialAllowTileFalling = allowTileFalling;
			initialDataCached = true;
		}
	}
	#endregion

	#region Links
	/// <summary>
	/// Looks up the eight cells around the piece on the board data.
	/// </summary>
	public void UpdateNeighbors(BoardData boardData)
	{
		for (int i = 0; i < (int)LinkType.Count; i++)
		{
			BoardCoord offset = GetLinkOffset((LinkType)i);
			neighbors[i] = boardData != null ? boardData[boardPosition.row + offset.row, boardPosition.col + offset.col] as Match3BoardPiece : null;
		}
	}

	/// <summary>
	/// Rebuilds the gravity links from the neighbours (compacted neighbours leave no link), then
	/// puts back the links set by hand.
	/// </summary>
	public void UpdateLinks()
	{
		if (boardPosition.IsValid && Match3Manager.IsInstanceValid && Match3Manager.Instance.boardData != null
			&& Match3Manager.Instance.boardData[boardPosition] == this)
		{
			UpdateNeighbors(Match3Manager.Instance.boardData);
		}

		int rotation = GetGravityRotation(gravityDirection);
		for (int i = 0; i < (int)LinkType.Count; i++)
		{
			if (hasCustomLink[i])
			{
				links[i] = customLinks[i];
				continue;
			}
			Match3BoardPiece neighbour = neighbors[(i + rotation) % (int)LinkType.Count];
			links[i] = (neighbour != null && !neighbour.IsCompacted && !isCompacted) ? neighbour : null;
		}
	}

	public Match3BoardPiece GetLink(LinkType type)
	{
		if (type == LinkType.Count)
		{
			return null;
		}
		return links[(int)type];
	}

	public void SetLink(LinkType type, Match3BoardPiece piece)
	{
		if (type == LinkType.Count)
		{
			return;
		}
		links[(int)type] = piece;
		customLinks[(int)type] = piece;
		hasCustomLink[(int)type] = true;
	}

	public Match3BoardPiece GetNeighbor(LinkType type)
	{
		return type == LinkType.Count ? null : neighbors[(int)type];
	}

	/// <summary>
	/// Row and column step of each link type, row growing downward.
	/// </summary>
	public static BoardCoord GetLinkOffset(LinkType type)
	{
		switch (type)
		{
			case LinkType.Top: return new BoardCoord(-1, 0);
			case LinkType.TopRight: return new BoardCoord(-1, 1);
			case LinkType.Right: return new BoardCoord(0, 1);
			case LinkType.BottomRight: return new BoardCoord(1, 1);
			case LinkType.Bottom: return new BoardCoord(1, 0);
			case LinkType.BottomLeft: return new BoardCoord(1, -1);
			case LinkType.Left: return new BoardCoord(0, -1);
			case LinkType.TopLeft: return new BoardCoord(-1, -1);
		}
		return new BoardCoord(0, 0);
	}

	public static LinkType GetOppositeLink(LinkType type)
	{
		if (type == LinkType.Count)
		{
			return LinkType.Count;
		}
		return (LinkType)(((int)type + 4) % (int)LinkType.Count);
	}

	/// <summary>
	/// Steps to turn the neighbour ring so that "bottom" points along the gravity.
	/// </summary>
	private static int GetGravityRotation(TileGravityDirection direction)
	{
		switch (direction)
		{
			case TileGravityDirection.Top: return 4;
			case TileGravityDirection.Left: return 2;
			case TileGravityDirection.Right: return 6;
		}
		return 0;
	}
	#endregion

	#region Reservation
	/// <summary>
	/// Marks the piece as taken by the given tile; owner is whoever moves it there and must release it.
	/// </summary>
	public void ReservePiece(object owner, AbstractTile _tile)
	{
		reservedBy = owner;
		reservedByTile = _tile;
	}

	/// <summary>
	/// Only the owner that reserved the piece can release it.
	/// </summary>
	public void UnreservePiece(object owner)
	{
		if (reservedBy == null || reservedBy == owner || (owner is Component && reservedBy is Component
			&& (owner as Component).gameObject == (reservedBy as Component).gameObject))
		{
			reservedBy = null;
			reservedByTile = null;
		}
	}

	public void ForceUnreservePiece()
	{
		reservedBy = null;
		reservedByTile = null;
	}
	#endregion

	#region Tile
	/// <summary>
	/// Puts the tile back on the centre of the piece, keeping its depth.
	/// </summary>
	public void ResetTilePosition()
	{
		if (tile != null)
		{
			Vector3 position = LocalPosition;
			position.z = tile.transform.localPosition.z;
			tile.transform.localPosition = position;
		}
	}
	#endregion

	#region Cached data
	/// <summary>
	/// Brings the piece back to how the level built it. setEmpty and setAllowFall are applied on top
	/// when given; destroyTile removes the tile it holds.
	/// </summary>
	public void ResetToInitialCachedData(bool setEmpty, bool destroyTile, bool setAllowFall)
	{
		CacheInitialData();
		isEmpty = initialIsEmpty || setEmpty;
		isBlocked = initialIsBlocked;
		allowTileFalling = initialAllowTileFalling || setAllowFall;

		if (destroyTile && tile != null)
		{
			AbstractTile oldTile = tile;
			Tile = null;
			Destroy(oldTile.gameObject);
		}

		UpdateLinks();
		Match3BoardRenderer.LaunchEventBordersNeedRecalculation();
	}
	#endregion

	#region Compact
	/// <summary>
	/// A compacted piece is out of play: its tile is destroyed and no tile falls into it.
	/// </summary>
	public virtual void SetCompacted(bool compacted)
	{
		if (isCompacted == compacted)
		{
			return;
		}

		isCompacted = compacted;
		if (compacted)
		{
			compactedCachedAllowFalling = allowTileFalling;
			if (tile != null)
			{
				AbstractTile oldTile = tile;
				oldTile.Destroy();
				if (tile == oldTile)
				{
					Tile = null;
				}
			}
			ForceUnreservePiece();
		}
		else
		{
			allowTileFalling = compactedCachedAllowFalling;
		}

		if (pieceRenderer != null)
		{
			pieceRenderer.gameObject.SetActive(!compacted);
		}
	}
	#endregion

	#region Initial tile
	/// <summary>
	/// True when the board should put a tile on this piece when it is built.
	/// </summary>
	public bool NeedsInitialTile()
	{
		return tile == null && !IsEmpty && !IsBlocked && initialTileSpawnRule != null && initialTileSpawnRule.HasEntries;
	}
	#endregion
}
