/*
 * A droid blocker tile that, when a qualifying neighbouring match, a forced neighbour event, its
 * own destroy request or another droid hits it, runs up to movement cells across the board,
 * clearing tiles in the cells it enters. ReactToMatch, ReactToTileDestroy and ReceiveHitFrom pick
 * a direction and call MoveToDir. MoveToDir uses CanMove/GetInteraction to choose the next cell
 * and runs the MoveAndDestroy coroutine, whose callback calls MoveToDir again until the step count
 * runs out. Stop ends every run. isMovingDroid blocks new reactions while a run is under way, and
 * tryAgain allows one turn-around per run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ElmeNex.Core.Utils;

public class MSEDroidTile : BlockerTile
{
    public enum NextPieceState
    {
        NotSet = 0,
        IsMSEDroid = 10,
        IsCovered = 20,
        IsDestructible = 30,
        Other = 40
    }

    /// <summary>
    /// Set while a single step's coroutine is running, so a MoveToDir call made meanwhile starts no
    /// second step.
    /// </summary>
    bool isMovingToPiece = false;
    /// <summary>
    /// True from when a step's move actually begins until Stop; while it is set, Update stops
    /// snapping the renderer and new hits are ignored.
    /// </summary>
    bool isMovingDroid = false;

    Vector2 currentDir;
    /// <summary>
    /// Direction of the previous completed step, used as the start angle of the next rotation;
    /// starts as up.
    /// </summary>
    Vector2 lastDir;

    Vector3 startPosition;
    /// <summary>
    /// Position the next step starts from when keepVelocity is set, computed at the end of the
    /// previous step's tween.
    /// </summary>
    Vector3 intendedPosition;

    SWMSEDroidRenderer droidRenderer;

    private NearListenerHelper nearMatch;

    public int numMatches = 1;

    public int movement = 5;
    public float velocity = 6f;
    [Range(0.0f, 1.0f)]
    public float normalizedMoveFinish = 0.5f;

    /// <summary>
    /// Allows one reversal per run; each reaction sets it back to true.
    /// </summary>
    bool tryAgain = true;
    #region Properties

    /// <summary>
    /// Fetched lazily from the graphic controller and cached, so it stays null until a renderer of
    /// this type exists.
    /// </summary>
    public SWMSEDroidRenderer DroidRenderer
    {
        get {
            if (droidRenderer == null) {
                droidRenderer = tileGraphicController.GetRendererComponent() as SWMSEDroidRenderer;
            }
            return droidRenderer;
        }
    }

    #endregion Properties

    #region MBehaviour

    protected override void Start()
    {
        nearMatch = new NearListenerHelper(this, numMatches, false);
        nearMatch.OnNearMatchReceived += HandleOnNearMatchReceived;
    }

    /// <summary>
    /// While idle, the renderer is placed on the tile every frame; during a run DoMove drives it
    /// instead.
    /// </summary>
    private void Update()
    {
        if (!isMovingDroid)
        {
            if (DroidRenderer != null)
            {
                DroidRenderer.SetPosition(transform.position);
            }
        }
    }

    #endregion MBehaviour

    #region InitializationFunctions

    public override void InitComponent()
    {
        base.InitComponent();

        lastDir = Vector2.up;
        currentDir = Vector2.up;
        // The renderer can only be initialised after graphics have loaded, so this waits in a
        // coroutine.
        StartCoroutine(GetRenderer());
    }

    private IEnumerator GetRenderer()
    {
        while (!tileGraphicController.AreGraphicsLoaded)
        {
            yield return null;
        }

        tileGraphicController.GetRendererComponent().Init(new object[]
        {
            this
        });
    }

    #endregion InitializationFunctions

    #region Destruction

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (nearMatch != null)
        {
            nearMatch.OnNearMatchReceived -= HandleOnNearMatchReceived;
        }
    }

    /// <summary>
    /// base.TileDestroy is not called, so a destroy request makes the droid run in a random
    /// direction instead of removing it.
    /// </summary>
    protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
    {
        int randomAxis = Random.Range(0, 2);
        int randomSense = Random.Range(0, 2);
        // Two coin flips give one of four directions; for example axis 0 and sense 1 give (-1,0).
        int sense = randomSense > 0 ? -1 : 1;

        Vector2 randomDirection = (randomAxis == 0) ? new Vector2(sense, 0) : new Vector2(0, sense);
        // ReactToTileDestroy negates this, so (-1,0) becomes a run towards (1,0).
        ReactToTileDestroy(randomDirection);

    }

    #endregion Destruction

    #region Events

    private void HandleOnNearMatchReceived(AbstractTile tile)
    {
        if (tile != null)
        {
            // Only a match of three or more non-Blocker-family tiles counts, with collateral hits
            // enabled and the droid's own cell uncovered.
            if (tile.IsMatched && 
                hasColateralHits &&
                tile.matchedWithTiles.Count >= 3 &&
                Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileFamily(tile.tileType) != "Blocker" 
                && !BoardPiece.IsCovered)
            {
                ReactToMatch(tile);

            }
        }
    }

    protected override void HandleOnNeighborTileMatched(NeighbourMatchesListener arg1, Match3BoardPiece arg2, AbstractTile arg3)
    {
        if (arg3 != null)
        {
            if (arg3.IsMatched &&
                hasColateralHits &&
                arg3.matchedWithTiles.Count >= 3 &&
                Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileFamily(arg3.tileType) != "Blocker"
                && !BoardPiece.IsCovered
                )
            {
                ReactToMatch(arg3);

            }
        }
    }

    protected override void HandleOnNeighborTileForcesEventLaunch(NeighbourMatchesListener arg1, Match3BoardPiece arg2, AbstractTile arg3)
    {
        if (arg3 != null)
        {
            // Unlike a neighbour match, a forced event skips the match and family checks.
            if (
                hasColateralHits
                && !BoardPiece.IsCovered)
            {
                ReactToMatch(arg3);

            }
        }
    }



    void ReactToTileDestroy(Vector2 direction)
    {
        if (!isMovingDroid)
        {
            tryAgain = true;
            // The board is marked unstable before moving, and Stop later asks it to check
            // stability again.
            Singleton<Match3Manager>.Instance.logic.IsBoardStable = false;
            Vector2 inputDir = -direction;
            MoveToDir(inputDir, movement);
            DroidRenderer.ShowHitEffect();

            AudioEventsBroadcaster.SendAudioEvent("MSEDroid", MasterSoundManager.EventOption.PLAY);
        }
    }


    private void ReactToMatch(AbstractTile tile)
    {
        if (!isMovingDroid)
        {
            tryAgain = true;
            Singleton<Match3Manager>.Instance.logic.IsBoardStable = false;
            // The droid runs away from the matched tile: droid at (3,4) and match at (2,4) give
            // (1,0).
            Vector2 runDirection = BoardPiece.BoardPosition.ToVector2() - tile.BoardPiece.BoardPosition.ToVector2();
            MoveToDir(runDirection, movement);
            DroidRenderer.ShowHitEffect();
            AudioEventsBroadcaster.SendAudioEvent("MSEDroid", MasterSoundManager.EventOption.PLAY);
        }
    }


    #endregion //Events

    #region Movement

    /// <summary>
    /// pending is the number of steps still allowed. Each finished step lowers it in the callback,
    /// so with movement 5 the droid stops after five steps.
    /// </summary>
    void MoveToDir(Vector2 dir, int pending, bool opposite = false, bool keepVelocity = false)
    {
        if (!isMovingToPiece)
        {
            SetPendingAction(true);

            Vector2 nextPos;
            currentDir = dir;
            nextPos = BoardPiece.BoardPosition.ToVector2() + dir;
            BoardData board = Singleton<Match3Manager>.Instance.boardData;
            bool isFront = board.IsValidPos(nextPos.x, nextPos.y);
            AbstractBoardPiece nextPiece = null;
            // The droid steps forward only when the front cell is on the board and GetInteraction
            // reports it as destructible.
            if (isFront && CanMove(board[(int)nextPos.x, (int)nextPos.y]))
            {
                nextPiece = board[(int)nextPos.x, (int)nextPos.y];
            }
            else
            {
                // When the droid cannot go forward, it checks the cell behind it. If that cell is
                // also blocked, it stops; otherwise it hits the front piece (another droid or a
                // cover) before turning.
                Vector2 backPos = BoardPiece.BoardPosition.ToVector2() - dir;
                bool isBack = board.IsValidPos(backPos.x, backPos.y);
                if (isBack)
                {
                    if (!isBack || !CanMove(board[(int)backPos.x, (int)backPos.y]))
                    {
                        Stop();
                    }
                    else if (isFront)
                    {
                        CustomInteractionWithPiece(board[(int)nextPos.x, (int)nextPos.y]);
                    }
                }
                else
                {
                    Stop();
                }
            }

            if (nextPiece != null)
            {
                isMovingToPiece = true;
                DroidRenderer.Animate(dir);
                // The callback gets false when the step only shook, and the droid then reverses;
                // after a real move it continues in the same direction with keepVelocity, so there
                // is no pause between cells.
                StartCoroutine(MoveAndDestroy(nextPiece, pending, keepVelocity, (moved) =>
                {
                    pending--;
                    isMovingToPiece = false;
                    if (pending > 0)
                    {
                        if (moved)
                        {
                            MoveToDir(dir, pending, false, true);
                        }
                        else
                        {
                            MoveToOppositeDir(dir, pending,  true);
                        }
                    }
                    else
                    {
                        Stop();
                    }
                }));
            }
            else if(!opposite && tryAgain)
            {
                tryAgain = false;
                MoveToOppositeDir(dir, pending, keepVelocity);
            }
            else
            {
                pending = 0;
                Stop();
            }
        }
        else
        {
            pending--;
        }
    }
    
    /// <summary>
    /// Clears the movement flags and makes sure the droid's current cell points at the droid,
    /// destroying any other tile found there. The pending action is cleared before the stability
    /// check so that the check does not wait on this droid.
    /// </summary>
    void Stop()
    {
        isMovingDroid = false;
        cantBeTarget = false;
        IsUserMoveable = true;
        DroidRenderer.Animate(Vector2.zero);

        if (BoardPiece.Tile == null)
        {
            ((Match3BoardPiece)BoardPiece).Tile = this;
        }
        else if (BoardPiece.Tile != this)
        {
            BoardPiece.Tile.Destroy(true, true, true, true);
            ((Match3BoardPiece)BoardPiece).Tile = this;
        }
        SetPendingAction(false);
        Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
    }


    void MoveToOppositeDir(Vector2 dir, int pending, bool keepVelocity)
    {
        Vector2 oppositeDir = dir * -1;
        MoveToDir(oppositeDir, pending, keepVelocity);
    }

    /// <summary>
    /// A move happens when the target cell is empty, or when its tile (or, with no tile, its
    /// reserving tile) reports WillBeDestroyed and is not a BlockerTile. Otherwise the droid shakes
    /// in place.
    /// </summary>
    IEnumerator MoveAndDestroy(AbstractBoardPiece nextPiece, int pending, bool keepVelocity, System.Action<bool> OnFinish)
    {
        bool moveArrive = false;
        bool isBlockerTile = nextPiece.Tile is BlockerTile;
        bool isReservedBlockerTile = ((Match3BoardPiece)nextPiece).ReservedByTile is BlockerTile;
        bool willBeDestroyedAndCanMove =
            nextPiece.Tile != null ? (nextPiece.Tile.WillBeDestroyed() && !isBlockerTile)
            : (((Match3BoardPiece)nextPiece).ReservedByTile != null ? ((Match3BoardPiece)nextPiece).ReservedByTile.WillBeDestroyed() && !isReservedBlockerTile
            : true);


        if (willBeDestroyedAndCanMove)
        {
            isMovingDroid = true;
            // Resumes from the point extrapolated at the end of the last step, so chained steps
            // keep their motion.
            if (keepVelocity)
            {
                transform.position = intendedPosition;
            }
            if (((Match3BoardPiece)nextPiece).ReservedByTile != null && !((Match3BoardPiece)nextPiece).ReservedByTile.IsBlocker)
            {
                ((Match3BoardPiece)nextPiece).ReservedByTile.Destroy(true, true, true, true);
            }
            if (((Match3BoardPiece)nextPiece).Tile != null && !((Match3BoardPiece)nextPiece).Tile.IsBlocker)
            {
                ((Match3BoardPiece)nextPiece).Tile.Destroy(true, true, true, true);
            }

            ((Match3BoardPiece)nextPiece).ReservePiece(this, this);

            // The old cell gives up the droid only once the rotation ends. The tween is speed
            // based, so velocity is in units per second, not a duration.
            DroidRenderer.DoRotate(lastDir, currentDir, () =>
            {
                ((Match3BoardPiece)BoardPiece).Tile = null;
                if (transform != null)
                {
                    Ease usedEase = Ease.Linear;
                    transform.DOMove(nextPiece.transform.position, velocity).SetSpeedBased().SetEase(usedEase).OnComplete(() =>
                    {
                        moveArrive = true;
                        intendedPosition = transform.position + velocity * (transform.position - startPosition).normalized * Time.deltaTime;
                    });
                    if (DroidRenderer != null)
                    {
                        DroidRenderer.DoMove(nextPiece.transform.position, velocity, usedEase, keepVelocity);
                    }


                }
            });

            // Waits frame by frame until the tween's OnComplete sets moveArrive.
            while (!moveArrive)
            {
                yield return null;
            }


            lastDir = currentDir;

            // A tile may have fallen or spawned into the cell during travel, so it is cleared
            // again on arrival before the droid takes the cell.
            if (nextPiece.Tile != null)
            {
                nextPiece.Tile.Destroy(true, true, true, true);
            }
            if (((Match3BoardPiece)nextPiece).ReservedByTile != null && ((Match3BoardPiece)nextPiece).ReservedByTile != this && !((Match3BoardPiece)nextPiece).ReservedByTile.IsBlocker)
            {
                ((Match3BoardPiece)nextPiece).ReservedByTile.Destroy(true, true, true, true);
            }

            ((Match3BoardPiece)nextPiece).Tile = this;
            // After this, BoardPosition refers to the new cell, so the next MoveToDir measures
            // from here.
            BoardPiece = nextPiece;

            ((Match3BoardPiece)nextPiece).UnreservePiece(this);
        }
        else
        {
            bool shakeFininshed = false;
            // The shake points from the target back towards the droid.
            Vector2 sense = BoardPiece.BoardPosition.ToVector2() - nextPiece.BoardPosition.ToVector2();
            droidRenderer.DoShakeEffect(sense, () => {shakeFininshed = true; }, 0.1f, 0.1f);
            if (nextPiece.Tile != null)
            {
                nextPiece.Tile.Destroy(true, true, true, true);
            }
            while (!shakeFininshed)
            {
                yield return null;
            }

        }

        if(OnFinish != null)
        {
            OnFinish(willBeDestroyedAndCanMove);
        }
    }

    /// <summary>
    /// Called by a droid that runs into this one; this droid runs away from the hitter. Board
    /// stability and the sound are not touched here.
    /// </summary>
    public void ReceiveHitFrom(AbstractBoardPiece piece)
    {
        if (!isMovingDroid)
        {
            tryAgain = true;
            Vector2 runDirection = BoardPiece.BoardPosition.ToVector2() - piece.BoardPosition.ToVector2();
            MoveToDir(runDirection, movement);
            DroidRenderer.ShowHitEffect();
        }
    }

    NextPieceState GetInteraction(AbstractBoardPiece nextPiece)
    {
        NextPieceState state = NextPieceState.NotSet;

        Vector2 nextPiecePosition = nextPiece.BoardPosition.ToVector2();
        if (!board.IsValidPos(nextPiecePosition.x, nextPiecePosition.y))
        {
            return state;
        }

        if (nextPiece != null)
        {
            // Checks run in order: covered, then another droid, then destructible. A non-empty
            // piece whose tile is null or destructible counts as destructible, and anything else
            // becomes Other.
            if (nextPiece.Tile == null || (nextPiece.Tile != null && nextPiece.Tile != this))
            {
                if (nextPiece.IsCovered)
                {
                    state = NextPieceState.IsCovered;
                }
                else if (nextPiece.Tile != null && nextPiece.Tile is MSEDroidTile)
                {
                    state = NextPieceState.IsMSEDroid;
                }
                else
                {
                    bool IsTilestNull = (nextPiece.Tile == null || nextPiece.Tile.isDestructible);

                    if (!nextPiece.IsEmpty && IsTilestNull)
                    {
                        state = NextPieceState.IsDestructible;
                    }
                }
            }
        }

        if (state == NextPieceState.NotSet)
        {
            state = NextPieceState.Other;
        }

        return state;

    }

    /// <summary>
    /// Only IsDestructible allows a move; droids, covers and Other block the path.
    /// </summary>
    bool CanMove(AbstractBoardPiece nextPiece)
    {
        bool canMove = false;
        Vector2 nextPiecePosition = nextPiece.BoardPosition.ToVector2();
        if (!board.IsValidPos(nextPiecePosition.x, nextPiecePosition.y))
        {
            return canMove;
        }

        NextPieceState npState = GetInteraction(nextPiece);
        switch (npState)
        {
            case NextPieceState.IsMSEDroid:
                break;

            case NextPieceState.IsCovered:
                break;

            case NextPieceState.IsDestructible:
                canMove = true;
                break;

            default:
                break;
        }

        return canMove;
    }

    /// <summary>
    /// Runs when the droid is blocked in front. Another droid is pushed into its own run, and a
    /// cover takes one HitCover(false).
    /// </summary>
    void CustomInteractionWithPiece(AbstractBoardPiece nextPiece)
    {
        Vector2 nextPiecePosition = nextPiece.BoardPosition.ToVector2();
        if (!board.IsValidPos(nextPiecePosition.x, nextPiecePosition.y))
        {
            return;
        }

        NextPieceState npState = GetInteraction(nextPiece);

        switch (npState)
        {

            case NextPieceState.IsMSEDroid:
                MSEDroidTile drill = nextPiece.Tile as MSEDroidTile;
                drill.ReceiveHitFrom(BoardPiece);
                break;

            case NextPieceState.IsCovered:
                nextPiece.coveredBy.HitCover(false);
                break;

            case NextPieceState.IsDestructible:

                break;

            default:
                break;
        }
    }




    /// <summary>
    /// Always reports a custom block.
    /// </summary>
    public override bool CheckCustomBlock()
    {
        return true;
    }



    #endregion Movement
}
