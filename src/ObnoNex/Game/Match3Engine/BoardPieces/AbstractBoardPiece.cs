using System;
using UnityEngine;

/// <summary>
/// One cell of a board. It holds at most one tile, knows its place on the board and owns the
/// renderer that draws the cell. The board renderer calls InitComponent once the board is built.
/// Tiles are siblings of the pieces under the board object, so a resting tile sits at LocalPosition.
/// </summary>
public abstract class AbstractBoardPiece : MonoBehaviour
{
	#region Events
	public delegate void TileChangedHandler(AbstractBoardPiece sender, AbstractTile newTile, AbstractTile oldTile);

	/// <summary>
	/// Raised whenever a piece gets another tile (null included).
	/// </summary>
	public static event TileChangedHandler OnTileChanged;
	#endregion

	#region Serialized data
	[SerializeField]
	protected AbstractTile tile;

	[SerializeField]
	protected bool isEmpty = false;

	[SerializeField]
	protected bool isBlocked = false;

	[Header("Renderer")]
	public GameObject pieceRendererPrefab;
	/// <summary>
	/// The renderer the piece's prefab holds (pieces that read it from Start, before InitComponent).
	/// </summary>
	[SerializeField]
	protected PieceRenderer pieceRenderer;
	#endregion

	#region Runtime data
	protected BoardCoord boardPosition = BoardCoord.Invalid;
	protected Board board;
	protected PieceRenderer backgroundRenderer;

	[HideInInspector]
	public BoardCoverer coveredBy;
	#endregion

	#region Properties
	/// <summary>
	/// Setting a tile also points the tile at this piece; the previous tile keeps its reference to
	/// this piece, since destroy handlers still read where it was.
	/// </summary>
	public virtual AbstractTile Tile
	{
		get { return tile; }
		set
		{
			AbstractTile oldTile = tile;
			tile = value;
			if (value != null && value.BoardPiece != this)
			{
				value.BoardPiece = this;
			}
			if (oldTile != value)
			{
				if (OnTileChanged != null)
				{
					OnTileChanged(this, value, oldTile);
				}
			}
		}
	}

	/// <summary>
	/// Raw access to the tile slot: no event and no link back from the tile.
	/// </summary>
	public AbstractTile TileRef
	{
		get { return tile; }
		set { tile = value; }
	}

	public BoardCoord BoardPosition
	{
		get { return boardPosition; }
		set { boardPosition = value; }
	}

	public Board Board
	{
		get
		{
			if (board == null)
			{
				board = GetComponentInParent<Board>();
			}
			return board;
		}
		set { board = value; }
	}

	public PieceRenderer PieceRenderer
	{
		get { return pieceRenderer; }
	}

	/// <summary>
	/// A hole of the board: it never holds a playable tile.
	/// </summary>
	public virtual bool IsEmpty
	{
		get { return isEmpty; }
		set { isEmpty = value; }
	}

	/// <summary>
	/// A blocked piece keeps its tile locked: nothing falls into or out of it.
	/// </summary>
	public virtual bool IsBlocked
	{
		get { return isBlocked; }
		set { isBlocked = value; }
	}

	public bool IsCovered
	{
		get { return coveredBy != null; }
	}

	public Vector3 LocalPosition
	{
		get { return transform.localPosition; }
	}
	#endregion

	#region MonoBehaviour
	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void OnDestroy()
	{
	}
	#endregion

	#region Init
	/// <summary>
	/// Called by the board renderer once every piece has its board position.
	/// </summary>
	public virtual void InitComponent(AbstractBoardRenderer _boardRenderer)
	{
		if (_boardRenderer != null && board == null)
		{
			board = _boardRenderer.GetComponent<Board>();
		}
		UpdatePieceRenderer();
	}

	/// <summary>
	/// Replaces the cell's renderer with a fresh copy of pieceRendererPrefab. Without a prefab, a
	/// PieceRenderer already under the piece is used.
	/// </summary>
	protected virtual void UpdatePieceRenderer()
	{
		if (pieceRendererPrefab != null)
		{
			if (pieceRenderer != null)
			{
				Destroy(pieceRenderer.gameObject);
			}
			GameObject rendererGO = Instantiate(pieceRendererPrefab);
			rendererGO.name = pieceRendererPrefab.name;
			rendererGO.transform.SetParent(transform, false);
			rendererGO.transform.localPosition = Vector3.zero;
			pieceRenderer = rendererGO.GetComponent<PieceRenderer>();
		}
		else if (pieceRenderer == null)
		{
			foreach (PieceRenderer childRenderer in GetComponentsInChildren<PieceRenderer>(true))
			{
				if (childRenderer != backgroundRenderer)
				{
					pieceRenderer = childRenderer;
					break;
				}
			}
		}

		if (pieceRenderer != null)
		{
			pieceRenderer.InitComponent();
		}
	}

	/// <summary>
	/// Puts a copy of the board's background renderer (cell background and borders) under the piece.
	/// </summary>
	public void SetBackground(GameObject backgroundPrefab)
	{
		if (backgroundPrefab == null)
		{
			return;
		}
		if (backgroundRenderer != null)
		{
			Destroy(backgroundRenderer.gameObject);
		}
		GameObject backgroundGO = Instantiate(backgroundPrefab);
		backgroundGO.name = backgroundPrefab.name;
		backgroundGO.SetActive(true);
		backgroundGO.transform.SetParent(transform, false);
		backgroundGO.transform.localPosition = Vector3.zero;
		backgroundRenderer = backgroundGO.GetComponent<PieceRenderer>();
		if (backgroundRenderer != null)
		{
			backgroundRenderer.InitComponent();
		}
	}
	#endregion

	#region Tile
	public void RemoveTile()
	{
		Tile = null;
	}
	#endregion

	#region Hits
	/// <summary>
	/// The piece under a destroyed tile, or under an effect, is hit once. Plain pieces ignore it.
	/// </summary>
	public virtual void HitPiece()
	{
	}

	public virtual bool HasLayers()
	{
		return false;
	}

	public virtual int GetLayersLeft()
	{
		return 0;
	}
	#endregion

	public override string ToString()
	{
		return string.Format("{0} {1}", name, boardPosition);
	}
}
