/*
 * Moves a tile down the board one piece at a time. PassiveGravityStartMoving decides whether a
 * resting tile may fall and reserves a target piece below or diagonally. ActiveGravityInit then
 * starts motion, and ActiveGravityMove, ActiveGravityBoardPieceUpdater and ActiveGravityCheckStop
 * advance the position, hand the tile to the piece it reached, and either reserve the next step or
 * stop the tile. Board piece reservations are the shared state: most fall checks skip pieces
 * another tile has reserved, and a tile releases its own on arrival, stop or destruction. Static
 * events report leaving a piece, landing on the first piece and finishing a fall.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ElmeNex.Core.Utils;
using UnityEngine;

#endregion

public class TileGravityController : MonoBehaviour
{
    #region Gravity Initialize

    /// <summary>
    /// Combined with _affectsGravity in AffectsGravity; Reset copies the serialized value into it.
    /// </summary>
    [HideInInspector] public bool hasGravity = true;

    public float fallingSpeedBeforeStop { get; set; }

    public float fallingSpeed { get; set; }

    [Header("Gravity Settings")] [Space(5)] [SerializeField]
    private bool _affectsGravity = true;

    /// <summary>
    /// True only when both the serialized flag and hasGravity are set. Assigning goes through
    /// SetGravity, so it can start or stop gravity, not just store a value.
    /// </summary>
    public bool AffectsGravity
    {
        get => _affectsGravity && hasGravity;
        set => SetGravity(value);
    }

    public bool stopAtNextBoardPiece { get; set; }

    public bool justSpawned { get; set; }

    public Match3BoardPiece toSpawnToPiece { get; set; }


    /// <summary>
    /// Set by PassiveGravityStartMoving once a fall target exists; ActiveGravityMove does nothing
    /// while it is false.
    /// </summary>
    public bool hasActiveGravity { get; set; }

    public bool isFirstTrip { get; set; }

    /// <summary>
    /// Set by StopGravity. A tile already travelling keeps moving to its destination, and
    /// BoardPieceUpdater stops it there.
    /// </summary>
    public bool isForceStop { get; set; }

    public bool isInMotion { get; set; }

    #endregion

    [Header("References")] public AbstractTile abstractTile;
    public TileBounceEffect tileBounceEffect;

    #region Delegates

    /// <summary>
    /// Every live controller: added in Awake and removed in CancelAllLogic, which OnDestroy calls.
    /// </summary>
    public static List<TileGravityController> allTileGravityControllers = new List<TileGravityController>();
    public delegate void TileFinishedActiveGravity();

    public static event TileFinishedActiveGravity OnCompletedFall;

    public delegate void TileStartedLeavingBoardPiece(AbstractBoardPiece piece, AbstractTile tile);

    public static event TileStartedLeavingBoardPiece OnTileStartedLeavingBoardPiece;

    public delegate void TileLandedOnFirstPiece(AbstractBoardPiece piece, AbstractTile tile);

    public static event TileLandedOnFirstPiece OnTileLandedOnFirstPiece;

    #endregion

    #region Variables

    /// <summary>
    /// Piece the tile last arrived at or started from; the fall checks measure from it.
    /// </summary>
    private Match3BoardPiece curPiece;

    /// <summary>
    /// Piece currently being travelled to, reserved by this tile. It is null between steps, and
    /// that is what lets ActiveGravityCheckStop choose the next step.
    /// </summary>
    private Match3BoardPiece destinationPiece;

    /// <summary>
    /// Most recent piece reserved by any fall check; StartGravity releases it if this tile still
    /// holds it.
    /// </summary>
    private Match3BoardPiece lastReservedPiece;

    /// <summary>
    /// Next target staged by the keep-falling checks while the tile is between pieces;
    /// ActiveGravityCheckStop promotes it to destinationPiece.
    /// </summary>
    private Match3BoardPiece nextDestinationPiece;

    private Vector3 moveDirection = Vector3.zero;

    private Color movingGizmoColor;
    private Color stoppedGizmoColor;
    private Color graphicsColor;
    private bool gizmoInitialized;
    private string gizmoId;
    private GUIStyle textGizmoStyle;

    #endregion

    #region Fall Controller

    /// <summary>
    /// Fills missing references, adding a TileBounceEffect when the object has none, and clears
    /// motion state so the tile starts at rest.
    /// </summary>
    public void Reset()
    {
        if (abstractTile == null)
        {
            abstractTile = GetComponent<AbstractTile>();
        }

        if (tileBounceEffect == null)
        {
            tileBounceEffect = GetComponent<TileBounceEffect>();
            if (tileBounceEffect == null)
            {
                tileBounceEffect = gameObject.AddComponent<TileBounceEffect>();
            }
        }

        fallingSpeed = 0;
        fallingSpeedBeforeStop = 0;
        stopAtNextBoardPiece = false;
        hasActiveGravity = false;
        isForceStop = false;
        isInMotion = false;
        toSpawnToPiece = null;

        hasGravity = _affectsGravity;
    }

    /// <summary>
    /// Registers in the static list only after the state has been reset.
    /// </summary>
    private void Awake()
    {
        Reset();

        allTileGravityControllers.Add(this);
    }

    private void OnDestroy()
    {
        CancelAllLogic();
    }

    /// <summary>
    /// Assigning AffectsGravity false runs SetGravity, which marks a force stop if gravity was on.
    /// Only a destination reserved by this very tile is released, so a piece another tile has since
    /// reserved stays reserved.
    /// </summary>
    private void CancelAllLogic()
    {
        AffectsGravity = false;

        allTileGravityControllers.Remove(this);

        //Si estoy reservando una destination piece (es decir, estoy en medio de un camino) la desreservo
        if (destinationPiece != null && destinationPiece.IsReserved && destinationPiece.ReservedByTile == abstractTile)
        {
            destinationPiece.UnreservePiece(this);
        }

        this.StopAllCoroutines();
    }

    private void OnDrawGizmos()
    {
        if (!gizmoInitialized)
        {
            InitializeGizmo();
            gizmoInitialized = true;
        }
        DrawGravityDestinationPiezeGizmo(destinationPiece);
        if (!hasActiveGravity)
        {
            DrawGravityStoppedGizmo();
        }
    }

    /// <summary>
    /// Picks a random gizmo colour and a two-character id from the end of the hash code string; the
    /// stopped colour is a translucent grey.
    /// </summary>
    private void InitializeGizmo()
    {
        var colors = new[]
        {
            Color.blue,
            Color.cyan,
            Color.green,
            Color.magenta,
            Color.red,
            Color.yellow,
            new Color(1.0f, 0.647f, 0.0f),
            new Color(1.0f, 0.75f,	0.796f),
            new Color(0.502f, 0, 0.502f)
        };
        var idx = UnityEngine.Random.Range(0, colors.Length - 1);
        movingGizmoColor = colors[idx];

        graphicsColor = movingGizmoColor;
        graphicsColor.a = 0.7f;
        stoppedGizmoColor = Color.gray;
        stoppedGizmoColor.a = 0.7f;

        var str = this.GetHashCode().ToString();
        gizmoId = str.Substring(str.Length - 2, 2);

        textGizmoStyle = new GUIStyle();
        textGizmoStyle.fontStyle = FontStyle.Bold;
        textGizmoStyle.fontSize = 30;
        textGizmoStyle.normal.textColor = movingGizmoColor;
    }

    private void DrawGravityDestinationPiezeGizmo(Match3BoardPiece destPieze)
    {
    }

    private void DrawGravityStoppedGizmo()
    {
    }

    /// <summary>
    /// The fall-finished event fires only for a tile that still sits on a board piece.
    /// </summary>
    private void RaiseEventTileFinishedActiveGravity()
    {
        if (abstractTile.BoardPiece != null)
        {
            if (OnCompletedFall != null)
            {
                OnCompletedFall();
            }
        }
    }

    /// <summary>
    /// Compares the old raw flag with the new effective value. With hasGravity true, setting true
    /// after false gives true != false and calls StartGravity; setting false after true calls
    /// StopGravity; setting the same value again returns early.
    /// </summary>
    private void SetGravity(bool value)
    {
        var previousValue = _affectsGravity;
        _affectsGravity = value;

        if (previousValue == AffectsGravity)
            return;

        if (AffectsGravity && hasGravity) StartGravity();
        else StopGravity();
    }

    /// <summary>
    /// Releases the last reservation if this tile still holds it and clears any pending force stop,
    /// so the next passive check can choose a fresh target.
    /// </summary>
    private void StartGravity()
    {
        if (lastReservedPiece != null && lastReservedPiece.IsReserved && lastReservedPiece.ReservedByTile == abstractTile)
        {
            lastReservedPiece.UnreservePiece(this);
        }

        if (isForceStop)
        {
            isForceStop = false;
        }
    }

    private void StopGravity()
    {
        isForceStop = true;
    }

    /// <summary>
    /// Returns without effect while gravity is off, the tile has neither a board piece nor a spawn
    /// target, the game has not started, or the tile is switching. The checks stop at the first
    /// that succeeds, and each success reserves its target, so a call reserves at most one piece. A
    /// just-spawned tile skips them all, because its target comes from toSpawnToPiece.
    /// </summary>
    public void PassiveGravityStartMoving()
    {
        if (!AffectsGravity || ((abstractTile.BoardPiece == null && toSpawnToPiece == null) ||
                !Match3Manager.Instance.logic.isMatch3EngineGameStarted ||
                abstractTile.isTileSwitching))
        {
            return;
        }

        curPiece = abstractTile.BoardPiece as Match3BoardPiece;
        //si es la primera vez que aparece la pieza, la mando para abajo aunque le quede una sola más
        if (justSpawned || CanTileFallBottom(curPiece) || CanTileFallDiagonally(curPiece.BottomLeftLink) || CanTileFallDiagonally(curPiece.BottomRightLink))
        {
            hasActiveGravity = true;
        }
    }

    /// <summary>
    /// Called once when motion begins: it prepares the spawn target or raises the leaving event,
    /// then marks the tile as in motion.
    /// </summary>
    public void ActiveGravityInit()
    {
        SetUpStartMoving();
        isInMotion = true;
    }

    /// <summary>
    /// Runs while gravity is on or a force stop is pending, so a stopped tile still finishes its
    /// current step. Direction and speed are updated before the position moves.
    /// </summary>
    public void ActiveGravityMove()
    {
        if (AffectsGravity || isForceStop)
        {
            if (!hasActiveGravity)
            {
                return;
            }

            DirectionCalculator();
            FallSpeedCalculator();
            PositionUpdater();
        }
    }

    /// <summary>
    /// Hands the tile to its destination once it arrives; gated the same way as ActiveGravityMove.
    /// </summary>
    public void ActiveGravityBoardPieceUpdater()
    {
        if (AffectsGravity || isForceStop)
        {
            BoardPieceUpdater();
        }
    }

    /// <summary>
    /// Acts only after BoardPieceUpdater has cleared destinationPiece on arrival. CheckMovementStop
    /// both tests and reserves the next step in nextDestinationPiece, which the else branch
    /// promotes. When nothing is reachable, the tile is snapped to its piece and all motion flags
    /// are cleared.
    /// </summary>
    public void ActiveGravityCheckStop()
    {
        if (destinationPiece == null)
        {
            if (CheckMovementStop())
            {
                StopMovement();
                hasActiveGravity = false;
                isInMotion = false;
            }
            else
            {
                if (OnTileStartedLeavingBoardPiece != null) OnTileStartedLeavingBoardPiece(curPiece, abstractTile);
                destinationPiece = nextDestinationPiece;
                nextDestinationPiece = null;
            }
        }
    }

    /// <summary>
    /// A spawned tile's first target is toSpawnToPiece, reserved here, and the coroutine reveals
    /// the tile once it leaves the spawn mask. Other tiles already reserved their target in
    /// PassiveGravityStartMoving and only announce leaving curPiece.
    /// </summary>
    private void SetUpStartMoving()
    {
        abstractTile.IsMoving = true;

        if (justSpawned)
        {
            StartCoroutine(UnmaskSpawnedTile());
            destinationPiece = toSpawnToPiece;

            destinationPiece.ReservePiece(this, abstractTile);
        }

        if (!justSpawned && OnTileStartedLeavingBoardPiece != null && hasActiveGravity)
            OnTileStartedLeavingBoardPiece(curPiece, abstractTile);
    }

    /// <summary>
    /// Spawned tiles aim using the x and y offset only; other tiles aim at the destination's full
    /// world position. With no destination, the previous direction is kept.
    /// </summary>
    private void DirectionCalculator()
    {
        if (justSpawned)
        {
            var nPiece = new Vector2();
            var nDest = new Vector2();
            var vecNorm = new Vector2();

            nPiece = new Vector2(abstractTile.transform.position.x, abstractTile.transform.position.y);
            nDest = new Vector2(destinationPiece.transform.position.x, destinationPiece.transform.position.y);

            vecNorm = nDest - nPiece;

            moveDirection = new Vector3(vecNorm.x, vecNorm.y, destinationPiece.transform.position.z);

            moveDirection.Normalize();
        }
        else
        {
            if (destinationPiece != null)
            {
                moveDirection = (destinationPiece.transform.position) - transform.position;
                moveDirection.Normalize();
            }
        }
    }

    /// <summary>
    /// Matches the speed of a moving tile that occupies the destination, so the two stay spaced.
    /// Otherwise it starts at the configured initial speed and then accelerates up to the maximum:
    /// with acceleration 20 and a 0.02 s smoothed frame, speed grows by 0.4 per frame until capped.
    /// </summary>
    public void FallSpeedCalculator()
    {
        if (destinationPiece == null) return;

        if (destinationPiece.Tile != null && destinationPiece.Tile.IsMoving)
        {
            fallingSpeed = destinationPiece.Tile.gravity.fallingSpeed;
        }
        else if (fallingSpeed == 0)
        {
            fallingSpeed = Match3Manager.Instance.configuration.tileGravity_initialSpeed;
        }
        else
        {
            fallingSpeed = Mathf.Min(fallingSpeed + Match3Manager.Instance.configuration.tileGravity_acceleration * Time.smoothDeltaTime, Match3Manager.Instance.configuration.tileGravity_maxSpeed);
        }
    }

    /// <summary>
    /// After moving, keeps at least one vertical tile distance from another tile still at the
    /// destination by pushing back along the direction. With vertTileDistance 1 and a gap of 0.7,
    /// the tile moves back 0.3. Spawned tiles skip this spacing.
    /// </summary>
    private void PositionUpdater()
    {
        transform.localPosition += moveDirection * fallingSpeed * Time.deltaTime;
        if (destinationPiece != null && destinationPiece.Tile != null && destinationPiece.Tile != abstractTile && !justSpawned)
        {
            if (!destinationPiece.Tile.IsMoving && !(destinationPiece.Tile is MSEDroidTile))
            {
                Debug.LogError(abstractTile.transform.GetInstanceID() + " || ----- BUG de gravedad chungo ----- ;( || " + abstractTile);
            }

            float dis = Vector3.Distance(transform.localPosition, destinationPiece.Tile.transform.localPosition);
            if (dis < Match3BoardRenderer.vertTileDistance)
            {
                transform.localPosition = transform.localPosition + (-1 * moveDirection * (Match3BoardRenderer.vertTileDistance - dis));
            }
        }
    }

    /// <summary>
    /// On arrival, the tile clears the old piece only if it still owns it, so a tile that has since
    /// moved in is not removed. A blocked destination destroys the tile instead of placing it.
    /// </summary>
    private void BoardPieceUpdater()
    {
        if (HasTileReachedFallDestination())
        {
            if (curPiece != null && curPiece.Tile == abstractTile)
            {
                curPiece.Tile = null;
            }

            if (destinationPiece.IsBlocked)
            {
                abstractTile.Destroy(true, true, true, true);
                return;
            }

            destinationPiece.Tile = abstractTile;
            curPiece = destinationPiece;

            // Tile was just set to this tile, so this releases the reservation only when this tile
            // made it.
            if (destinationPiece.Tile == destinationPiece.ReservedByTile)
            {
                destinationPiece.UnreservePiece(this);
            }

            if (isFirstTrip)
            {
                if (OnTileLandedOnFirstPiece != null) OnTileLandedOnFirstPiece(curPiece, abstractTile);
                isFirstTrip = false;
            }

            // A null destination is the signal for ActiveGravityCheckStop to choose the next step.
            destinationPiece = null;
            moveDirection = Vector3.zero;

            if (justSpawned)
            {
                abstractTile.ActivateCollider();
                justSpawned = false;
            }

            // A pending force stop takes effect here, at a piece boundary, rather than mid-travel.
            if (isForceStop)
            {
                StopMovement();
                isForceStop = false;
                Debug.Log("------hasActiveGravity false");
                hasActiveGravity = false;
                isInMotion = false;
            }

        }
    }

    /// <summary>
    /// Short-circuits: the bottom is tried first and the diagonals only if it fails, and whichever
    /// succeeds reserves its piece as nextDestinationPiece. Returns true only when all three fail.
    /// </summary>
    private bool CheckMovementStop()
    {
        if (!CanTileKeepFallingBottom(curPiece)
            && !CanTileKeepFallingDiagonally(curPiece.BottomLeftLink)
            && !CanTileKeepFallingDiagonally(curPiece.BottomRightLink))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Snaps the tile onto its piece, falling back to the tile's own board piece when curPiece was
    /// never set, and releases any outstanding destination reservation. The bounce and the
    /// fall-finished event fire only for an active tile.
    /// </summary>
    private void StopMovement()
    {
        if (curPiece == null) curPiece = abstractTile.BoardPiece as Match3BoardPiece;
        curPiece.ResetTilePosition();

        if (destinationPiece != null) destinationPiece.UnreservePiece(this);
        destinationPiece = null;
        abstractTile.IsMoving = false;

        fallingSpeedBeforeStop = fallingSpeed; // Se inicia para luego ser usado en ecualizar velocidades en caida
        fallingSpeed = 0;

        if (abstractTile.isActiveAndEnabled)
        {
            tileBounceEffect.CallBounceEffect(abstractTile);
            RaiseEventTileFinishedActiveGravity();
        }
    }

    /// <summary>
    /// Each frame measures the x/y distance from the point one tile above the spawn target. With a
    /// configured 0.5 and vertTileDistance 1, the tile is put ahead of the mask once it is 0.5
    /// units from that point. toSpawnToPiece is cleared only after the loop, since every iteration
    /// reads it.
    /// </summary>
    private IEnumerator UnmaskSpawnedTile()
    {
        float distanceSinceSpawned = 0f;
        bool isAheadOfMask = false;

        while (!isAheadOfMask)
        {
            distanceSinceSpawned = Vector3.Distance(new Vector3(transform.position.x, transform.position.y, 0),
                        new Vector3(toSpawnToPiece.transform.position.x, toSpawnToPiece.transform.position.y + Match3BoardRenderer.vertTileDistance, 0));

            if (distanceSinceSpawned >= Match3Manager.Instance.configuration.tileGravity_distanceUntilOutOfMask * Match3BoardRenderer.vertTileDistance)
            {
                abstractTile.PutAheadOfMask();
                isAheadOfMask = true;
            }

            yield return null;
        }
        toSpawnToPiece = null;
    }

    public Match3BoardPiece GetDestinationPiece()
    {
        return destinationPiece;
    }

    #endregion

    #region AUXILIARY METHODS

    /// <summary>
    /// The parameter shadows the curPiece field. Three ways down are tried in order: a bottom
    /// portal allowed to teleport, to its linked piece with no reservation check; an empty, open,
    /// unreserved bottom piece; or an unreserved bottom piece whose tile is itself falling.
    /// isQuestion only tests without reserving, and isCanKeepFalling stores the target in
    /// nextDestinationPiece instead of destinationPiece.
    /// </summary>
    private bool CanTileFallBottom(Match3BoardPiece curPiece, bool isQuestion = false, bool isCanKeepFalling = false)
    {
        if (curPiece == null)
        {
            return false;
        }

        if (curPiece.Bottom is PortalBoardPiece && (curPiece.Bottom as PortalBoardPiece).IsAllowedToTeleport())
        {
            if (!isQuestion)
            {
                curPiece.BottomLink.ReservePiece(this, abstractTile);
                lastReservedPiece = curPiece.BottomLink;
                if (!isCanKeepFalling)
                {
                    destinationPiece = curPiece.BottomLink;
                }
                else
                {
                    nextDestinationPiece = curPiece.BottomLink;
                }
            }
            return true;
        }

        if (IsBottomEmptyAndTransitable(curPiece) && !curPiece.BottomLink.IsReserved)
        {
            if (!isQuestion)
            {
                curPiece.BottomLink.ReservePiece(this, abstractTile);
                lastReservedPiece = curPiece.BottomLink;
                if (!isCanKeepFalling)
                {
                    destinationPiece = curPiece.BottomLink;
                }
                else
                {
                    nextDestinationPiece = curPiece.BottomLink;
                }
            }
            return true;
        }

        // In keep-falling mode, a moving tile below is followed only if it is already bound for a
        // different piece, that is, leaving it. Outside that mode, && binds before ||, so any
        // moving tile that is not switching qualifies.
        if (curPiece.BottomLink != null && curPiece.BottomLink.Tile != null &&
            curPiece.BottomLink.Tile.IsMoving && !curPiece.BottomLink.Tile.isTileSwitching &&
            !curPiece.BottomLink.IsReserved && curPiece.BottomLink.AllowTileFalling &&
            (isCanKeepFalling && curPiece.BottomLink.Tile.gravity.destinationPiece != null && curPiece.BottomLink.Tile.gravity.destinationPiece != curPiece.BottomLink || !isCanKeepFalling))
        {
            if (!isQuestion)
            {
                curPiece.BottomLink.ReservePiece(this, abstractTile);
                lastReservedPiece = curPiece.BottomLink;
                if (!isCanKeepFalling)
                {
                    destinationPiece = curPiece.BottomLink;
                }
                else
                {
                    nextDestinationPiece = curPiece.BottomLink;
                }
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Both rules need a valid, unreserved target that will not be refilled from a spawner above,
    /// with nothing above it ready to fall, and a current column that is not about to fall straight
    /// down. The first rule also needs the fall blocked above the target, or blocked above the
    /// current piece with no tile above the target. The second needs an empty target whose upper
    /// piece and the current piece's upper piece both exist and are unreserved and empty.
    /// </summary>
    private bool CanTileFallDiagonally(Match3BoardPiece diagonalPiece)
    {
        if (curPiece == null || diagonalPiece == null || diagonalPiece.ignoredByDiagonalFall) return false;

        if (IsValidPieceToMoveTileTo(diagonalPiece) && !BoardPieceWillBeFilledVertically(diagonalPiece) &&
            !TileWillFallVertically(curPiece) && !diagonalPiece.IsReserved && !HasTilesReadyToFallVertically(diagonalPiece) &&
            (IsPieceBlockingFall(diagonalPiece.TopLink) || (IsPieceBlockingFall(curPiece.TopLink) && diagonalPiece.TopLink != null && diagonalPiece.TopLink.Tile == null)))
        {
            
            // The target must be empty or hold a tile that is itself falling and not switching.
            if (diagonalPiece.Tile == null)
            {
                diagonalPiece.ReservePiece(this, abstractTile);
                lastReservedPiece = diagonalPiece;
                destinationPiece = diagonalPiece;
                return true;
            }
            else if (diagonalPiece.Tile != null && diagonalPiece.Tile.IsMoving && !diagonalPiece.Tile.isTileSwitching)
            {
                diagonalPiece.ReservePiece(this, abstractTile);
                lastReservedPiece = diagonalPiece;
                destinationPiece = diagonalPiece;
                return true;
            }
        }

        if (IsValidPieceToMoveTileTo(diagonalPiece) && !BoardPieceWillBeFilledVertically(diagonalPiece) &&
                    !TileWillFallVertically(curPiece) && !diagonalPiece.IsReserved && diagonalPiece.Tile == null &&
                    !BoardPieceWillBeFilledVertically(curPiece) && !HasTilesReadyToFallVertically(diagonalPiece) &&
                    diagonalPiece.TopLink != null && !diagonalPiece.TopLink.IsReserved && diagonalPiece.TopLink.Tile == null && curPiece.TopLink != null &&
                    !curPiece.TopLink.IsReserved && curPiece.TopLink.Tile == null)
        {
            diagonalPiece.ReservePiece(this, abstractTile);
            lastReservedPiece = diagonalPiece;
            destinationPiece = diagonalPiece;
            return true;
        }

        return false;
    }

    private bool CanTileKeepFallingBottom(Match3BoardPiece curPiece)
    {
        return CanTileFallBottom(curPiece, false, true);
    }

    /// <summary>
    /// Variant used between steps: a diagonal is tried only when no straight fall is possible,
    /// tested without reserving. A moving occupant is followed only if it is bound for another
    /// piece, and the choice goes to nextDestinationPiece.
    /// </summary>
    private bool CanTileKeepFallingDiagonally(Match3BoardPiece diagonalPiece)
    {
        if (curPiece == null || diagonalPiece == null || diagonalPiece.ignoredByDiagonalFall) return false;

        if (IsValidPieceToMoveTileTo(diagonalPiece) && !CanTileFallBottom(curPiece, true) &&
            !BoardPieceWillBeFilledVertically(diagonalPiece) && !HasTilesReadyToFallVertically(diagonalPiece) && !diagonalPiece.IsReserved)
        {
            if (diagonalPiece.Tile == null)
            {
                diagonalPiece.ReservePiece(this, abstractTile);
                lastReservedPiece = diagonalPiece;
                nextDestinationPiece = diagonalPiece;
                return true;
            }
            else if (diagonalPiece.Tile != null && diagonalPiece.Tile.IsMoving && !diagonalPiece.Tile.isTileSwitching &&
                (diagonalPiece.Tile.gravity.destinationPiece != null && diagonalPiece.Tile.gravity.destinationPiece != diagonalPiece))
            {
                diagonalPiece.ReservePiece(this, abstractTile);
                lastReservedPiece = diagonalPiece;
                nextDestinationPiece = diagonalPiece;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The tile counts as arrived when it is on or past the destination, that is, when the dot
    /// product of the remaining x/y offset and the move direction is zero or negative. For
    /// direction (0,-1), destination y 2 and tile y 1.9, the offset (0,0.1) gives -0.1, so the tile
    /// has arrived. A null destination logs and returns false.
    /// </summary>
    private bool HasTileReachedFallDestination()
    {
        if (destinationPiece == null)
        {
            UnityEngine.Debug.LogError(gameObject.GetInstanceID() + "|| destination piece null, tile: " + abstractTile + ", pos: " + abstractTile.transform.localPosition + "curPiece: " + curPiece + ", boardID: " + abstractTile.BoardPiece.Board.GetInstanceID());
            return false;
        }
        var result = destinationPiece.transform.localPosition - transform.localPosition;
        var dir = moveDirection;

        result.z = 0;
        dir.z = 0;
        return (transform.localPosition == destinationPiece.transform.localPosition) || Vector3.Dot(result, dir) <= 0;
    }

    /// <summary>
    /// curPiece must not be null; it is dereferenced without a check.
    /// </summary>
    public static bool IsBottomEmptyAndTransitable(Match3BoardPiece curPiece)
    {
        return (curPiece.BottomLink != null && curPiece.BottomLink.IsBlocked == false &&
                curPiece.BottomLink.AllowTileFalling == true && curPiece.BottomLink.Tile == null);
    }

    public static bool IsValidPieceToMoveTileTo(Match3BoardPiece piece)
    {
        // IsEmpty is tested apart from Tile == null, so a valid target may still hold a tile;
        // spawners never qualify.
        if ((piece != null && !piece.IsBlocked && !piece.IsTileSpawner && piece.AllowTileFalling && !piece.IsEmpty))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A missing piece, such as one above the top row, counts as blocking.
    /// </summary>
    public static bool IsPieceBlockingFall(Match3BoardPiece piece)
    {
        if (piece == null || piece.IsEmpty || piece.IsBlocked)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Walks upward from the piece itself. Returns true when a spawner is reached before any empty
    /// or blocked non-tunnel piece; finding such a gap first, or running off the top, returns
    /// false. The spawner check comes before the gap check, so a spawner that is itself a gap
    /// yields false. Open piece, open piece, spawner gives true.
    /// </summary>
    public static bool BoardPieceWillBeFilledVertically(Match3BoardPiece boardPiece)
    {
        Match3BoardPiece curBoardPiece = boardPiece;
        bool result = false;
        bool detectedNecesaryGapToFill = false;
        bool detectedTileSpawner = false;

        if (curBoardPiece != null)
        {
            while (curBoardPiece != null)
            {
                if (curBoardPiece.IsTileSpawner)
                {
                    detectedTileSpawner = true;
                }

                if ((curBoardPiece.IsEmpty || curBoardPiece.IsBlocked) && !curBoardPiece.isTunnelPiece)
                {
                    detectedNecesaryGapToFill = true;
                    break;
                }

                curBoardPiece = curBoardPiece.TopLink;
                if (detectedTileSpawner) break;
            }

            if (!detectedNecesaryGapToFill && detectedTileSpawner)
            {
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Starts at the piece above, not the piece itself, and walks upward until a gap. Returns true
    /// at the first unblocked piece holding a gravity-affected tile. piece must not be null.
    /// </summary>
    public static bool HasTilesReadyToFallVertically(Match3BoardPiece piece)
    {
        Match3BoardPiece curPiece = piece.TopLink;
        bool result = false;

        if (curPiece != null)
        {
            while (curPiece != null)
            {
                if (curPiece.Tile != null && curPiece.Tile.gravity != null && curPiece.Tile.gravity.AffectsGravity && !curPiece.IsBlocked)
                {
                    result = true;
                    break;
                }

                if ((curPiece.IsEmpty || curPiece.IsBlocked) && !curPiece.isTunnelPiece)
                {
                    break;
                }

                curPiece = curPiece.TopLink;
            }
        }

        return result;
    }

    /// <summary>
    /// Walks down from the piece. Returns false at the first piece whose tile is a blocker or
    /// auxiliar tile, or whose piece is blocked or allows falling. Returns true at an open empty
    /// piece that allows falling, or at a tile still moving. Running off the bottom returns false.
    /// </summary>
    public static bool TileWillFallVertically(Match3BoardPiece boardPiece)
    {
        Match3BoardPiece curPiece = boardPiece;
        if (curPiece == null)
        {
            return false;
        }
        while (curPiece != null)
        {
            if (curPiece.Tile != null && (curPiece.Tile is BlockerTile ||
                curPiece.Tile is AuxiliarTile || curPiece.IsBlocked || curPiece.AllowTileFalling))
            {
                return false;
            }
            else if (curPiece.Tile == null && !curPiece.IsEmpty && curPiece.AllowTileFalling && !curPiece.IsBlocked)
            {
                return true;
            }
            else if (curPiece.Tile != null && curPiece.Tile.IsMoving)
            {
                return true;
            }
            curPiece = curPiece.BottomLink;
        }
        return false;
    }

    /// <summary>
    /// Null is ignored, and the piece is not reserved here, unlike the targets chosen by the fall
    /// checks.
    /// </summary>
    public void ForceSetDestinationPiece(Match3BoardPiece piece)
    {
        if (piece != null)
        {
            destinationPiece = piece;
        }
    }
    #endregion
}
