/*
 * Runs a portal cell. A portal with isExitFromBoard false takes the tile above its connected
 * portal and delivers it to the cell below itself. Once board setup finishes, it resolves its
 * partner from connectedRow/connectedCol, links neighbours and initialises its renderer; only then
 * does Update start polling each frame. A teleport marks the board unstable and sends a visual
 * copy to the partner. It then moves a cloned tile into the reserved bottom cell and asks the
 * logic to recheck stability when the tile lands. OnTeleportFrom and OnTeleportTo tell listeners
 * such as the renderer to play effects.
 */
using ElmeNex.Core.Utils;
using System;
using System.Collections;
using DG.Tweening;

public class PortalBoardPiece : EmptyBoardPiece
{
    public delegate void TeleportCallback(AbstractTile tile, PortalBoardPiece from, PortalBoardPiece to);
    public bool isExitFromBoard;
    public PortalBoardPiece connectedTo;
    /// <summary>
    /// Read only when board setup finishes, where they overwrite connectedTo with the piece at that
    /// grid position.
    /// </summary>
    public int connectedRow;
    public int connectedCol;
    public TeleportCallback OnTeleportFrom;
    public TeleportCallback OnTeleportTo;

    /// <summary>
    /// Gates Update so no teleport is attempted before the partner and links are resolved.
    /// </summary>
    private bool initiated = false;
    private bool showDebug = false;

    #region Setup
    public override void InitComponent(AbstractBoardRenderer _boardRenderer)
    {
        base.InitComponent(_boardRenderer);
        // Each handler unsubscribes itself when it runs, so both fire once.
        Match3Logic.OnStartGame += Match3Logic_OnStartGame;
        AbstractBoardRenderer.OnBoardFinishedSetup += AbstractBoardRenderer_OnBoardFinishedSetup; 
    }

    private void Match3Logic_OnStartGame(int obj)
    {
        Match3Logic.OnStartGame -= Match3Logic_OnStartGame;
        // With AllowTileFalling true, an empty portal cell no longer counts as empty in
        // BackgroundBoardPieceRenderer.IsEmpty, unless it is a tunnel piece.
        AllowTileFalling = true;
    }

    private void AbstractBoardRenderer_OnBoardFinishedSetup(AbstractBoardRenderer sender)
    {
        AbstractBoardRenderer.OnBoardFinishedSetup -= AbstractBoardRenderer_OnBoardFinishedSetup;
        connectedTo = Singleton<Match3Manager>.Instance.boardData[connectedRow, connectedCol] as PortalBoardPiece;
        // A portal with isExitFromBoard set makes its Top neighbour's bottom link point at itself.
        // Any other portal links its own bottom to the cell at row + 1 in the same column; for
        // example, (3,5) links to (4,5).
        if (isExitFromBoard && Top != null)
        {
            Top.SetLink(Match3BoardPiece.LinkType.Bottom, this);
        }
        else if (!isExitFromBoard && Bottom != null)
        {
            AbstractBoardPiece otherBottom = Singleton<Match3Manager>.Instance.boardData[BoardPosition.row + 1, BoardPosition.col];
            SetLink(Match3BoardPiece.LinkType.Bottom, otherBottom as Match3BoardPiece);
        }

        (PieceRenderer as PortalBoardPieceRenderer).Init(this);

        // Set last, so polling starts only after the partner, links and renderer are ready.
        initiated = true;
    }

    #endregion


    public override void OnDestroy()
    {
        base.OnDestroy();
        Match3Logic.OnStartGame -= Match3Logic_OnStartGame;
        // Stops any teleport coroutine that is still waiting for the board.
        StopAllCoroutines();
    }

    #region Update
    private void Update()
    {
        // Only portals with isExitFromBoard false poll; the others act purely as sources.
        if (initiated && !isExitFromBoard)
        {
            CheckAndTryTeleport();
        }
    }

    /// <summary>
    /// When the board is not reshuffling, the started coroutine runs DoTeleport within this frame.
    /// That clears the source cell, so the next frame's CanTeleport fails until another tile
    /// arrives.
    /// </summary>
    private void CheckAndTryTeleport()
    {
        if (CanTeleport())
        {
            TryTeleport();
        }
    }

    /// <summary>
    /// The target below this portal must be free or moving and unreserved, and the cell above the
    /// connected portal must hold an eligible tile.
    /// </summary>
    private bool CanTeleport()
    {
        if (!isExitFromBoard)
        {
            var top = connectedTo.Top;
            var bottom = Bottom;

            return IsValidTeleportTO(bottom) &&
                    IsValidTeleportFROM(top);
        }

        return false;
    }

    public bool IsAllowedToTeleport()
    {
        return CanTeleport();
    }

    private bool IsValidTeleportFROM(AbstractBoardPiece piece)
    {
        return piece != null &&
                IsValidTileToTeleport(piece.Tile);
    }
    /// <summary>
    /// A tile that is still in motion is accepted because it is leaving the target cell.
    /// </summary>
    private bool IsValidTeleportTO(AbstractBoardPiece piece)
    {
        return piece != null &&
                (piece.Tile == null || piece.Tile.gravity.isInMotion) &&
                !(piece as Match3BoardPiece).IsReserved;
    }
    /// <summary>
    /// Tiles flagged cantBeTarget are excluded unless they are a TimeBombTile or DropTile. A tile
    /// without a gravity component is never eligible.
    /// </summary>
    private bool IsValidTileToTeleport(AbstractTile tile)
    {
        return tile != null &&
                !tile.isDestroying &&
                !tile.IsMatched &&
                !tile.isTileSwitching &&
                (!tile.cantBeTarget || tile is TimeBombTile || tile is DropTile) &&
                (tile.gravity != null && tile.gravity.AffectsGravity) &&
                !tile.IsInmune;
    }

    private void TryTeleport()
    {
        StartCoroutine(TeleportFromConnectedPortal());
    }

    private IEnumerator TeleportFromConnectedPortal()
    {
        // Conditions are re-checked each frame, because the tile may change while a reshuffle is
        // running.
        while(Singleton<Match3Manager>.Instance.boardShuffleController.IsBoardReshuffling || !CanTeleport())
        {
            yield return null;
        }
        // The board stays unstable until the landing callback calls TryCheckStableBoard.
        Singleton<Match3Manager>.Instance.logic.IsBoardStable = false;

        DoTeleport(() => 
        {
            Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
        });
    }

    private void DoTeleport(Action OnFinish)
    {
        AbstractTile fromTile = connectedTo.Top.Tile;
        // Travel speed is fallingSpeed if positive, else fallingSpeedBeforeStop, else the
        // configured max. Example: 0 and 8 give 8, and 0 and 0 give tileGravity_maxSpeed.
        float cachedGravitySpeed = fromTile.gravity.fallingSpeed <= 0 ? fromTile.gravity.fallingSpeedBeforeStop : fromTile.gravity.fallingSpeed;
        if(cachedGravitySpeed <= 0)
        {
            cachedGravitySpeed = Singleton<Match3Manager>.Instance.configuration.tileGravity_maxSpeed;
        }
        UnityEngine.Vector3 cachedFromScale = fromTile.transform.localScale;
        bool cachedIsDestructible = fromTile.isDestructible;

        // Clone new tile And Move it from path
        connectedTo.Top.Tile = null;
        // Both events are raised after the source cell has been cleared, one on this portal and
        // one on its partner.
        RaiseOnTeleportFrom(fromTile);
        connectedTo.RaiseOnTeleportTo(fromTile);
        fromTile.isDestructible = false;
        // A copy of the tile model tweens from the source to the connected portal and is destroyed
        // when the tween ends. For example, a distance of 2 at speed 8 gives 0.25 s.
        UnityEngine.GameObject tileCloneModel = UnityEngine.Object.Instantiate(fromTile.tileModelTransform.gameObject);
        tileCloneModel.transform.position = fromTile.transform.position;
        float pathTime = UnityEngine.Vector3.Distance(tileCloneModel.transform.position, connectedTo.transform.position) / cachedGravitySpeed;
        tileCloneModel.transform.DOMove(connectedTo.transform.position, pathTime);
        // Destroy clone
        UnityEngine.Object.Destroy(tileCloneModel, pathTime);

        // Clone tile
        UnityEngine.GameObject tileGo = UnityEngine.Object.Instantiate(fromTile.gameObject, fromTile.gameObject.transform.parent);
        // The real tile is replaced by a clone under the same parent. The clone starts at this
        // portal's position, and its graphic renderer is rebuilt and re-initialised.
        AbstractTile newFromTile = tileGo.GetComponent<AbstractTile>();
        // Destroy old
        UnityEngine.Object.Destroy(fromTile.gameObject);
        newFromTile.transform.localPosition = LocalPosition;
        newFromTile.tileGraphicController.TryDestroyCurrentRenderer(true);
        newFromTile.InitComponent();
        // Reserving Bottom makes IsValidTeleportTO reject it while the clone is travelling.
        Bottom.ReservePiece(this, newFromTile);
        // From portal to bottom connected
        float bottomMoveTime = UnityEngine.Vector3.Distance(transform.position, Bottom.transform.position) / cachedGravitySpeed;
        // On landing, the tile is bound to Bottom and the cell unreserved. The cached
        // destructibility and speed are restored with gravity back on, then OnFinish runs.
        newFromTile.transform.DOMove(Bottom.transform.position, bottomMoveTime).OnComplete(() =>
        {
            Bottom.Tile = newFromTile;
            newFromTile.BoardPiece = Bottom;
            Bottom.UnreservePiece(this);
            newFromTile.isDestructible = cachedIsDestructible;
            newFromTile.gravity.AffectsGravity = true;
            newFromTile.gravity.fallingSpeed = cachedGravitySpeed;
            newFromTile.gravity.FallSpeedCalculator();
            OnFinish?.Invoke();
            
        });
    }

    /// <summary>
    /// Logs only when showDebug is set, defaulting to cyan.
    /// </summary>
    private void Log(string text, UnityEngine.Color? color = null)
    {
        if (showDebug)
        {
            Debug.Log("[PortalBoardPiece] - " + text, color.HasValue ? color.Value : UnityEngine.Color.cyan);
        }
    }

    /// <summary>
    /// Passes this portal as the source and connectedTo as the destination.
    /// </summary>
    public void RaiseOnTeleportFrom(AbstractTile tile)
    {
        if (OnTeleportFrom != null)
        {
            OnTeleportFrom(tile, this, this.connectedTo);
        }
    }

    public void RaiseOnTeleportTo(AbstractTile tile)
    {
        if (OnTeleportTo != null)
        {
            OnTeleportTo(tile, this, connectedTo);
        }
    }

    #endregion
}
