using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Base of every board tile: its type and colour, the board piece holding it, the state flags the
/// board logic and the effects read (moving, matched, switching, targeted, destroying) and the
/// destroy flow. Destroy() hits the tile: PrepareDestroy() lets layered tiles lose a layer, then
/// TileDestroy() carries the destruction out (spawns the destroy renderer, announces the tile with
/// Match3TurnDirector.RaiseTileDestroyed, frees the board piece and removes the object). Subclasses override TileDestroy to delay or
/// replace it (triggers launch their effect first).
/// </summary>
[RequireComponent(typeof(TileGravityController))]
public abstract class AbstractTile : MonoBehaviour
{
    #region Static events

    /// <summary>
    /// Raised whenever a tile starts or stops moving.
    /// </summary>
    public static event Action<AbstractTile> OnTileMovingChanged;

    /// <summary>
    /// Raised when a tile's object is destroyed, by its destroy flow or any other way.
    /// </summary>
    public static event Action<AbstractTile> OnAnyTileGameObjDestroyed;

    #endregion

    #region Public properties

    [Header("Tile Settings")]
    [TileType]
    public int tileType;
    [Colors]
    public int tileColor;
    public bool canHaveColor = true;
    public int numPoints = 20;
    public bool isDestructible = true;
    public bool canBeShuffled = true;
    /// <summary>
    /// False when the tile's own destroy effect must not be launched (a combination launches one).
    /// </summary>
    public bool useDestroyEffect = true;
    public string destroyAudioEvent = string.Empty;

    [Header("References")]
    public Transform tileModelTransform;
    public TileGraphicController tileGraphicController;

    [SerializeField]
    private bool isUserMoveable = true;
    [SerializeField]
    private bool canBeMatched = true;
    [SerializeField]
    private int tileValue = 1;

    [NonSerialized]
    public List<AbstractTile> matchedWithTiles = new List<AbstractTile>();
    [NonSerialized]
    public AbstractTile theOtherTileSwitched;

    [HideInInspector]
    public bool cantBeTarget;
    [HideInInspector]
    public bool isDestroying;
    [HideInInspector]
    public bool isBroken;
    [HideInInspector]
    public string destroyedBy = string.Empty;
    [HideInInspector]
    public bool wasTappedFirst;
    [HideInInspector]
    public bool isTileSwitching;
    [HideInInspector]
    public bool outOfCamera;
    [HideInInspector]
    public bool isCreatedByPlayer;

    #endregion

    #region Private properties

    private AbstractBoardPiece boardPiece;
    private TileGravityController gravityController;
    private bool isMoving;
    private bool isMatched;
    private bool isInitialized;
    private bool hasPendingAction;
    private bool isRemoved;

    private static int lastBulkSoundFrame = -1;
    private static string lastBulkSoundEvent;

    #endregion

    #region Properties

    public AbstractBoardPiece BoardPiece
    {
        get { return boardPiece; }
        set { boardPiece = value; }
    }

    /// <summary>
    /// The board data holding the tile's piece; null while the tile is on no piece.
    /// </summary>
    public BoardData board
    {
        get { return boardPiece != null && boardPiece.Board != null ? boardPiece.Board.boardData : null; }
    }

    public TileGravityController gravity
    {
        get
        {
            // Kept once found, as a serialized reference is: a tile destroyed meanwhile still has it.
            if (ReferenceEquals(gravityController, null))
            {
                gravityController = GetComponent<TileGravityController>();
            }
            return gravityController;
        }
    }

    public bool IsMoving
    {
        get { return isMoving; }
        set
        {
            if (isMoving != value)
            {
                isMoving = value;
                if (OnTileMovingChanged != null)
                {
                    OnTileMovingChanged(this);
                }
            }
        }
    }

    /// <summary>
    /// Set by the match finder while the tile belongs to a found match (matchedWithTiles holds it).
    /// </summary>
    public bool IsMatched
    {
        get { return isMatched; }
        set { isMatched = value; }
    }

    public bool IsUserMoveable
    {
        get { return isUserMoveable; }
        set { isUserMoveable = value; }
    }

    public bool CanBeMatched
    {
        get { return canBeMatched; }
        set { canBeMatched = value; }
    }

    /// <summary>
    /// How much the tile counts toward destroy goals.
    /// </summary>
    public int TileValue
    {
        get { return tileValue; }
        set { tileValue = value; }
    }

    public virtual bool isTrigger
    {
        get { return false; }
    }

    public virtual bool IsBlocker
    {
        get { return false; }
    }

    /// <summary>
    /// True while the tile's piece is covered (cage panel and similar), which shields the tile.
    /// </summary>
    public bool IsCovered
    {
        get { return boardPiece != null && boardPiece.IsCovered; }
    }

    public bool IsInmune { get; set; }

    public bool IsBeingModificated { get; set; }

    /// <summary>
    /// Whether the destruction being carried out scores the tile's points.
    /// </summary>
    public bool DestroyGivesPoints { get; private set; }

    #endregion

    #region MonoBehaviour calls

    protected virtual void Awake()
    {
        if (tileGraphicController == null)
        {
            tileGraphicController = GetComponent<TileGraphicController>();
        }

        if (tileModelTransform == null)
        {
            Transform model = transform.Find("Model");
            if (model == null)
            {
                model = new GameObject("Model").transform;
                model.SetParent(transform, false);
            }
            tileModelTransform = model;
        }

        if (matchedWithTiles == null)
        {
            matchedWithTiles = new List<AbstractTile>();
        }
    }

    protected virtual void Start()
    {
        // Tiles placed by a level prefab are initialised here when the board did not do it.
        if (!isInitialized)
        {
            InitComponent();
        }
    }

    protected virtual void OnDestroy()
    {
        if (hasPendingAction)
        {
            SetPendingAction(false);
        }

        if (boardPiece != null && boardPiece.Tile == this)
        {
            boardPiece.Tile = null;
        }

        if (OnAnyTileGameObjDestroyed != null)
        {
            OnAnyTileGameObjDestroyed(this);
        }
    }

    #endregion

    #region Initialization

    /// <summary>
    /// Builds the tile's graphics for its colour. Called by the board when the tile is spawned or
    /// loaded, and again after the tile was cloned.
    /// </summary>
    public virtual void InitComponent()
    {
        isInitialized = true;

        if (tileGraphicController == null)
        {
            tileGraphicController = GetComponent<TileGraphicController>();
        }

        if (tileGraphicController != null)
        {
            tileGraphicController.UpdateGraphics(tileColor);
        }
    }

    /// <summary>
    /// Called by the board once the tile sits on its piece and the pieces are linked.
    /// </summary>
    public virtual void InitAfterAttachedToBoard()
    {
    }

    /// <summary>
    /// For a helper tile that stands on its cell for something else (a panel, a character): it does not match, move,
    /// shuffle, take a colour or fall.
    /// </summary>
    protected void SetAsHelperTile()
    {
        CanBeMatched = false;
        IsUserMoveable = false;
        canBeShuffled = false;
        canHaveColor = false;
        if (gravity != null)
        {
            gravity.AffectsGravity = false;
        }
    }

    #endregion

    #region Tile info

    public virtual int GetTileType()
    {
        return tileType;
    }

    /// <summary>
    /// Type the tile counts as for precalculation; tiles that turn into another one return that.
    /// </summary>
    public virtual int GetFinalTileType()
    {
        return GetTileType();
    }

    /// <summary>
    /// True when the tile is already on its way out (matched, broken or destroying).
    /// </summary>
    public bool WillBeDestroyed()
    {
        return isDestroying || isBroken || isMatched;
    }

    /// <summary>
    /// True when the tile blocks whatever tries to move through its piece in its own way.
    /// </summary>
    public virtual bool CheckCustomBlock()
    {
        return false;
    }

    #endregion

    #region Board helpers

    /// <summary>
    /// Re-enables the tile's colliders, off while it was spawning above the board.
    /// </summary>
    public void ActivateCollider()
    {
        SetCollidersEnabled(true);
    }

    public void DeactivateCollider()
    {
        SetCollidersEnabled(false);
    }

    private void SetCollidersEnabled(bool value)
    {
        Collider[] colliders = GetComponentsInChildren<Collider>(true);
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = value;
        }
    }

    /// <summary>
    /// Called when a just spawned tile has left the spawner's mask; nothing of the tile changes then.
    /// </summary>
    public void PutAheadOfMask()
    {
    }

    /// <summary>
    /// Locks the lose check while the tile has work pending. Repeated calls with the same value are
    /// ignored, so lock and unlock stay paired.
    /// </summary>
    protected void SetPendingAction(bool pending)
    {
        if (pending == hasPendingAction || !Singleton<Match3Manager>.IsInstanceValid)
        {
            return;
        }

        hasPendingAction = pending;
        if (Singleton<Match3Manager>.Instance.LoseCondition == null)
        {
            return;
        }

        if (pending)
        {
            Singleton<Match3Manager>.Instance.LoseCondition.Lock(this);
        }
        else
        {
            Singleton<Match3Manager>.Instance.LoseCondition.Unlock(this);
        }
    }

    #endregion

    #region Destroy flow

    /// <summary>
    /// Marks the tile as broken. Returns whether it broke: a tile that only loses a layer, or that
    /// breaks only when forced, returns false.
    /// </summary>
    public virtual bool BreakGem(bool isForceBreak = false)
    {
        isBroken = true;
        return true;
    }

    /// <summary>
    /// Feedback for a hit that leaves the tile on the board.
    /// </summary>
    public virtual void HittingTile()
    {
    }

    /// <summary>
    /// Hits the tile. Indestructible tiles and tiles already being destroyed ignore it.
    /// </summary>
    public void Destroy(bool useEffect = true, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
    {
        if (!isDestructible)
        {
            return;
        }

        if (isDestroying)
        {
            DestroyWhileDestroying();
            return;
        }

        PrepareDestroy();
        TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);
    }

    /// <summary>
    /// Destroys the tile even when it is flagged indestructible.
    /// </summary>
    public void ForceTileDestroy(bool useEffect = true, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
    {
        if (isDestroying)
        {
            return;
        }

        isDestructible = true;
        PrepareDestroy();
        TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);
    }

    /// <summary>
    /// A destroy call reaching a tile already on its way out; ignored by default.
    /// </summary>
    protected virtual void DestroyWhileDestroying()
    {
    }

    /// <summary>
    /// Runs before TileDestroy on every hit; layered tiles lose a layer here.
    /// </summary>
    protected virtual void PrepareDestroy()
    {
    }

    /// <summary>
    /// Carries the destruction out.
    /// </summary>
    protected virtual void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
    {
        if (isRemoved)
        {
            return;
        }

        isDestroying = true;
        isBroken = true;

        if (useSound)
        {
            PlayDestroySound(useBulkFxSound);
        }

        if (useEffect && tileGraphicController != null)
        {
            tileGraphicController.SpawnDestroyRenderer();
        }

        // The turn director frees the piece, hits it and tells every listener (goals, score,
        // panels, neighbours); the tile still knows its piece while they run.
        DestroyGivesPoints = usePoints;
        Match3TurnDirector.RaiseTileDestroyed(this);

        RemoveFromBoard();
    }

    /// <summary>
    /// Removes the tile's object without the destroy handling (no events, no points, no effect).
    /// The piece is freed only while it still holds this tile.
    /// </summary>
    public virtual void DestroyGameObject()
    {
        if (isRemoved)
        {
            return;
        }

        isDestroying = true;
        RemoveFromBoard();
    }

    private void RemoveFromBoard()
    {
        isRemoved = true;

        if (gravity != null)
        {
            gravity.AffectsGravity = false;
        }

        DeactivateCollider();

        if (boardPiece != null && boardPiece.Tile == this)
        {
            boardPiece.Tile = null;
        }

        UnityEngine.Object.Destroy(gameObject);
    }

    private void PlayDestroySound(bool useBulkFxSound)
    {
        if (string.IsNullOrEmpty(destroyAudioEvent))
        {
            return;
        }

        // Bulk sound: many tiles going in the same frame play their event once.
        if (useBulkFxSound && lastBulkSoundFrame == Time.frameCount && lastBulkSoundEvent == destroyAudioEvent)
        {
            return;
        }

        lastBulkSoundFrame = Time.frameCount;
        lastBulkSoundEvent = destroyAudioEvent;
        AudioEventsBroadcaster.SendAudioEvent(destroyAudioEvent);
    }

    #endregion
}
