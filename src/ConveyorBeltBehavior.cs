/*
 * Moves tiles one cell along a conveyor belt, with each belt cell carrying this component.
 * InitComponent binds the cell to its board piece from the configuration. InitRenderer then links
 * the previous and next cells, works out teleport positions and builds the belt graphics. A step
 * runs as MoveTileStart, MoveTileUpdateRef, MoveTileDoMove and MoveTileEnd: the tile is cached and
 * the next piece reserved, the board references are handed over, the tile is tweened, and then
 * gravity and the reservation are released. The cached tile is the state that ties these four
 * calls together.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using DG.Tweening;

public class ConveyorBeltBehavior : MonoBehaviour
{
    /// <summary>
    /// When set, InitComponent destroys the piece's current tile and spawns in its place a tile of
    /// the type looked up by name for empty belt cells.
    /// </summary>
    public bool IsEmptyTile;
    /// <summary>
    /// Duration in seconds of each tween started by MoveTileDoMove.
    /// </summary>
    public float timeToMove = 0.4f;

    protected ConveyorBeltBoardPieceRenderer renderer;
    protected ConveyorBeltBehavior next;
    protected ConveyorBeltBehavior prev;
    /// <summary>
    /// Tile carried during the current step, set only in MoveTileStart; it is null when the cell
    /// had no tile, and the step then runs without tweening anything.
    /// </summary>
    protected AbstractTile cachedTile;
    
    /// <summary>
    /// Computed only in InitRenderer and only for teleporter cells; otherwise both stay at the zero
    /// vector.
    /// </summary>
    protected Vector3 teleportSourPos;
    protected Vector3 teleportDestPos;

    private AbstractBoardPiece ownerPiece;
    private ConveyorBeltConfiguration.ConveyorBeltCellConfiguration config;

    private TileSpawnerBehavior spawner;
    private bool isTeleport;


    public ConveyorBeltBehavior Prev
    {
        get { return prev; }
    }

    public ConveyorBeltBehavior Next
    {
        get { return next; }
    }

    public Match3BoardPiece BoardPiece
    {
        get { return ownerPiece as Match3BoardPiece; }
    }

    public ConveyorBeltController.ConveyorBeltSense Sense
    {
        get { return (ConveyorBeltController.ConveyorBeltSense) config.Sense; }
    }

    public ConveyorBeltController.ConveyorBeltSense PrevSense
    {
        // Returns None when there is no previous cell.
        get { return prev != null ? (ConveyorBeltController.ConveyorBeltSense) prev.config.Sense : ConveyorBeltController.ConveyorBeltSense.None; }
    }

    public Vector3 TeleportSourcePos
    {
        get { return teleportSourPos; }
    }

    public Vector3 TeleportDestinPos
    {
        get { return teleportDestPos; }
    }

    private bool IsSpawner
    {
        get { return spawner != null; }
    }

    /// <summary>
    /// A null piece leaves the current link unchanged; otherwise the link is replaced and the
    /// graphics are redrawn to match it.
    /// </summary>
    public void SetPrevPiece( AbstractBoardPiece piece )
    {
        if (piece != null)
        {
            prev = piece.GetComponent<ConveyorBeltBehavior>();
            UpdateGraphics();
        }
    }

    public bool IsTeleporter
    {
        get { return isTeleport; }
    }

    public void InitComponent( ConveyorBeltConfiguration.ConveyorBeltCellConfiguration _config )
    {
        config = _config;
        // The configuration's row and column index the board grid, so config must describe a cell
        // that exists on the board.
        ownerPiece = Singleton<Match3Manager>.Instance.boardData[config.Row,config.Col];
        isTeleport = config.IsTeleport;
        spawner = GetComponent<TileSpawnerBehavior>();
        
        if ( IsEmptyTile )
        {
            ownerPiece.Tile.DestroyGameObject();
            var tileType = Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileByName("ConveyorBeltEmptyTile");
            (ownerPiece as Match3BoardPiece).Tile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(ownerPiece.BoardPosition, tileType);
            Debug.Log("EMPTY FAKE TILE CREATED!");
        }
        Match3Logic.OnWinGameInmediate += WinLose;
        Match3Logic.OnLoseGameInmediate += WinLose;
    }

    private void OnDestroy()
    {
        Match3Logic.OnWinGameInmediate -= WinLose;
        Match3Logic.OnLoseGameInmediate -= WinLose;
    }

    /// <summary>
    /// When the game is won or lost at once, clears the moving flag on whatever tile this cell last
    /// cached.
    /// </summary>
    private void WinLose()
    {
        if (cachedTile != null)
        {
            cachedTile.IsMoving = false;
        }
    }

    /// <summary>
    /// Teleport setup reads next.Sense, which comes from the next cell's configuration, so
    /// InitComponent must already have run on every belt cell. Both neighbour pieces need this
    /// component for next and prev to be non-null.
    /// </summary>
    public void InitRenderer( ConveyorBeltBoardPieceRenderer rendererPrefab )
    {
        var nextPiece = Singleton<Match3Manager>.Instance.boardData[config.NextRow, config.NextCol];
        next = nextPiece.GetComponent<ConveyorBeltBehavior>();

        var prevPiece = Singleton<Match3Manager>.Instance.boardData[config.PrevRow, config.PrevCol];
        prev = prevPiece.GetComponent<ConveyorBeltBehavior>();

        if ( isTeleport )
        {
            // Source offset: if the piece has a link on the side the belt points to, the tile
            // leaves opposite to the next cell's sense; otherwise it leaves one unit along its own
            // sense. For example, sense Right with no right link gives position + (1, 0, 0).
            var link = (ownerPiece as Match3BoardPiece).GetLink(GetLinkBySense((ConveyorBeltController.ConveyorBeltSense) config.Sense));
            var sourceOffset = link == null ? GetOffsetBySense((ConveyorBeltController.ConveyorBeltSense)config.Sense) : GetOffsetBySense(GetOppositeSense(next.Sense));
            teleportSourPos = transform.position + sourceOffset;

            // Destination offset: if the next piece has no link on the side facing back along this
            // sense, the tile appears one unit on that side (sense Right gives next position +
            // (-1, 0, 0)); otherwise it appears opposite to the next cell's sense.
            var destLink = (next.ownerPiece as Match3BoardPiece).GetLink(GetOppositeLinkBySense((ConveyorBeltController.ConveyorBeltSense)config.Sense));
            var destOffset = destLink == null ? GetOffsetBySense(GetOppositeSense((ConveyorBeltController.ConveyorBeltSense) config.Sense)) : GetOffsetBySense(GetOppositeSense(next.Sense));
            teleportDestPos = next.transform.position + destOffset;
        }

        CreateRenderer(rendererPrefab);
    }

    protected virtual void CreateRenderer( ConveyorBeltBoardPieceRenderer rendererPrefab )
    {
        // The null check means the renderer is instantiated only once, parented at this cell's
        // origin on the owner piece's layer; later calls only redraw.
        if ( renderer == null && rendererPrefab != null )
        {
            var rendererObj = Instantiate(rendererPrefab.gameObject);
            renderer = rendererObj.GetComponent<ConveyorBeltBoardPieceRenderer>();
            renderer.gameObject.layer = ownerPiece.gameObject.layer;
            renderer.gameObject.transform.SetParent(transform);
            renderer.gameObject.transform.localPosition = Vector3.zero;
        }

        UpdateGraphics();
    }

    protected virtual void UpdateGraphics()
    {
        if ( renderer == null )
        {
            return;
        }
        renderer.InitComponent();
        renderer.UpdateRenderer(this);
    }

    private bool ExistTile
    {
        get { return cachedTile != null; }
    }

    /// <summary>
    /// Does nothing when there is no next cell. The next piece is reserved even when cachedTile is
    /// null.
    /// </summary>
    public void MoveTileStart()
    {
        if ( next != null )
        {

            cachedTile = ownerPiece.Tile;
            if ( ExistTile)
            {
                cachedTile.IsMoving = true;
                // Gravity stays off until MoveTileEnd turns it back on.
                cachedTile.gravity.AffectsGravity = false;
            }

            next.BoardPiece.ReservePiece(this, cachedTile);
        }
    }

    /// <summary>
    /// Requires next to be set. When the cell was empty, null is written to the next piece's
    /// TileRef.
    /// </summary>
    public void MoveTileUpdateRef()
    {
        if ( ExistTile )
        {
            cachedTile.BoardPiece = next.BoardPiece;
        }
        next.BoardPiece.TileRef = cachedTile;
    }

    /// <summary>
    /// OnFinish runs when the tween completes, or at once when there is no tile, so the caller gets
    /// a callback on every path.
    /// </summary>
    public void MoveTileDoMove(System.Action OnFinish)
    {
        if (cachedTile != null)
        {
            if ( IsTeleporter )
            {

                // A copy of the tile model slides from this cell out to teleportSourPos. Meanwhile
                // the real tile jumps to teleportDestPos and slides into the next cell, and the
                // copy is destroyed when that tween ends.
                var fakeGO = (GameObject) Instantiate(cachedTile.tileModelTransform.gameObject);
                fakeGO.gameObject.layer = cachedTile.gameObject.layer;
                fakeGO.transform.position = transform.position;
                fakeGO.transform.DOMove(teleportSourPos, timeToMove);

                cachedTile.transform.position = teleportDestPos;
                cachedTile.transform.DOMove(next.BoardPiece.transform.position, timeToMove)
                .OnComplete(() => 
                {
                    Destroy(fakeGO);
                    if (OnFinish != null)
                    {
                        OnFinish();
                    }
                });
            }
            else
            {
                // Non-teleport moves tween in local space toward the next piece's local position.
                cachedTile.transform.DOLocalMove(next.BoardPiece.transform.localPosition, timeToMove).OnComplete(() =>
                {
                    if (OnFinish != null)
                    {
                        OnFinish();
                    }
                });
            }
        }
        else
        {
            if (OnFinish != null)
            {
                OnFinish();
            }
        }
    }

    /// <summary>
    /// Releases the reservation made in MoveTileStart; both steps are skipped together when next is
    /// null.
    /// </summary>
    public void MoveTileEnd()
    {
        if (next != null)
        {
            if (cachedTile != null)
            {
                cachedTile.IsMoving = false;
                cachedTile.gravity.AffectsGravity = true;
            }
            next.BoardPiece.UnreservePiece(this);
        }
    }

    public Match3BoardPiece.LinkType GetOppositeLinkBySense( ConveyorBeltController.ConveyorBeltSense sense )
    {
        return GetLinkBySense(GetOppositeSense(sense));
    }

    public Match3BoardPiece.LinkType GetLinkBySense( ConveyorBeltController.ConveyorBeltSense sense )
    {
        switch (sense)
        {
            case ConveyorBeltController.ConveyorBeltSense.Left:    return Match3BoardPiece.LinkType.Left;
            case ConveyorBeltController.ConveyorBeltSense.Top:     return Match3BoardPiece.LinkType.Top;
            case ConveyorBeltController.ConveyorBeltSense.Right:   return Match3BoardPiece.LinkType.Right;
            case ConveyorBeltController.ConveyorBeltSense.Bottom:  return Match3BoardPiece.LinkType.Bottom;
            // None, or any other sense, maps to LinkType.Count.
            default:                                               return Match3BoardPiece.LinkType.Count;
        }
    }

    public ConveyorBeltController.ConveyorBeltSense GetOppositeSense( ConveyorBeltController.ConveyorBeltSense sense )
    {
        switch (sense)
        {
            case ConveyorBeltController.ConveyorBeltSense.Left:     return ConveyorBeltController.ConveyorBeltSense.Right;
            case ConveyorBeltController.ConveyorBeltSense.Top:      return ConveyorBeltController.ConveyorBeltSense.Bottom;
            case ConveyorBeltController.ConveyorBeltSense.Right:    return ConveyorBeltController.ConveyorBeltSense.Left;
            case ConveyorBeltController.ConveyorBeltSense.Bottom:   return ConveyorBeltController.ConveyorBeltSense.Top;
            default:                                                return ConveyorBeltController.ConveyorBeltSense.None;
        }
    }

    private Vector3 GetOffsetBySense( ConveyorBeltController.ConveyorBeltSense sense )
    {
        // One unit in the given direction, with positive y for Top; None gives the zero vector.
        var offset = 1f;

        switch (sense)
        {
            case ConveyorBeltController.ConveyorBeltSense.Right:    return new Vector3(offset, 0, 0);
            case ConveyorBeltController.ConveyorBeltSense.Bottom:   return new Vector3(0, -offset, 0);
            case ConveyorBeltController.ConveyorBeltSense.Left:     return new Vector3(-offset, 0, 0);
            case ConveyorBeltController.ConveyorBeltSense.Top:      return new Vector3(0, offset, 0);
            default:                                                return Vector3.zero;
        }
    }
}
