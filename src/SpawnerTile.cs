/*
 * Turns a board tile into a spawner: hits from neighbouring matches use up its layers and lives,
 * and each hit converts random valid board tiles into a configured tile type. Once the tile is
 * attached to the board, a coroutine waits for neighbours and then subscribes to near-match
 * notifications. Each qualifying notification runs TileDestroy, then DiscountAndSpawn, then
 * SpawnTilesAsync, then SpawnTile per target. While spawning, the board's UnstableLock is held so
 * the board is not treated as stable. The win and lose handlers release that lock if a spawn is
 * still in flight.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;

public class SpawnerTile : SpecialTile
{
    [Header("Spawner Properties:")]
    [Space(5)]
    public int layers = 1;
    /// <summary>
    /// A starting value of zero or less disables the countdown entirely, so the spawner is never
    /// removed and spawns on every hit.
    /// </summary>
    public int lives = 1;
    /// <summary>
    /// Maximum tiles converted per hit; fewer are converted when there are not enough valid
    /// candidates.
    /// </summary>
    public int numSpawn = 1;
    /// <summary>
    /// A neighbouring tile whose destroyedBy value is in this list triggers a hit even without a
    /// three-tile match.
    /// </summary>
    public List<string> nearTilevalidDestroyedTypes = new List<string>() { "ColorBomb" };
    public AbstractAction.AbstractActionData.TileSpawnData spawnData;
    /// <summary>
    /// Each entry is a separate board query, and the results are combined into one candidate pool.
    /// </summary>
    public List<AbstractAction.AbstractActionData.TileSpawnData> targetData;

    [Header("Spawner Animation Properties:")]
    public GameObject spawnEffect;
    public float duration = 1f;
    protected NearListenerHelper nearMatch;
    private int initialLayers;
    private bool hasLives;
    /// <summary>
    /// Guards against overlapping spawn runs; a hit that arrives while a run is active still
    /// consumes a layer but spawns nothing.
    /// </summary>
    private bool isSpawning;

    public System.Action<AbstractTile> OnBeforeSpawn;
    public System.Action<AbstractTile> OnAfterSpawn;

    private void Start()
    {
        // Cached before any hit changes the values, so a lost life can refill the layers and the
        // lives check can use the original lives setting.
        initialLayers = layers;
        hasLives = lives > 0;
    }


    public override void InitAfterAttachedToBoard()
    {
        base.InitAfterAttachedToBoard();
        // Near-match listening cannot be set up until the board piece has at least one non-null
        // neighbour.
        StartCoroutine(WaitForNeighbours());
        Match3Logic.OnWinGameInmediate += WinLose;
        Match3Logic.OnLoseGameInmediate += WinLose;
    }

    void OnDestroy()
    {
        Match3Logic.OnWinGameInmediate -= WinLose;
        Match3Logic.OnLoseGameInmediate -= WinLose;
        StopAllCoroutines();
    }

    /// <summary>
    /// A spawn run that is still waiting for callbacks when the game ends would otherwise never
    /// decrement the lock it took.
    /// </summary>
    private void WinLose()
    {
        if (isSpawning)
        {
            Singleton<Match3Manager>.Instance.logic.UnstableLock--;
            Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
        }
    }

    IEnumerator WaitForNeighbours()
    {
        bool ready = false;

        while (!ready)
        {
            Match3BoardPiece piece = BoardPiece as Match3BoardPiece;
            // Checked once per frame, so setup finishes on the first frame where any neighbour
            // slot is filled.
            if (piece.neighbors != null && piece.neighbors.Length > 0)
            {
                for (int i = 0, length = piece.neighbors.Length; i < length; i++)
                {
                    if (piece.neighbors[i] != null)
                    {
                        ready = true;
                        break;
                    }
                }
            }

            yield return null;
        }

        nearMatch = CreateNearListener();
        if (nearMatch != null)
        {
            nearMatch.OnNearMatchReceived += HandleOnNearMatchReceived;
        }
    }

    protected virtual NearListenerHelper CreateNearListener()
    {
        return new NearListenerHelper(this, layers, false);
    }

    void HandleOnNearMatchReceived(AbstractTile tile)
    {
        if (tile != null)
        {
            if (tile.matchedWithTiles != null && tile.matchedWithTiles.Count >= 3)
            {
                // Any match of three or more tiles next to the spawner counts as a hit, whatever
                // destroyed those tiles.
                TileDestroy(true, true, true, true);
            }
            else if ((!string.IsNullOrEmpty(tile.destroyedBy) && nearTilevalidDestroyedTypes == null) ||
                    (nearTilevalidDestroyedTypes.Count > 0 && nearTilevalidDestroyedTypes.Contains(tile.destroyedBy)))
                TileDestroy(true, true, true, true);
        }
        else
        {
            // A null notification is treated as an unconditional hit.
            TileDestroy(true, true, true, true);
        }
    }

    protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
    {
        if (Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.logic.isMatch3EngineGameStarted)
        {
            DiscountAndSpawn();
            // With layers = 2 and lives = 1, the first hit leaves 1 layer. The second hit drops
            // layers to 0, so lives becomes 0, layers resets to 2, and the base destroy runs. Both
            // hits spawn.
            if (hasLives && lives <= 0)
            {
                base.TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);
            }
            else
            {
                // The spawner survives the hit and becomes targetable again.
                cantBeTarget = false;
            }
        }
    }

    protected void DiscountAndSpawn()
    {
        // A covered spawner ignores the hit completely, so it neither loses a layer nor spawns.
        if (!IsCovered)
        {
            if (hasLives)
            {
                layers--;
                if (layers <= 0)
                {
                    lives--;
                    layers = initialLayers;
                }
            }

            StartCoroutine(SpawnTilesAsync());
        }
    }

    protected virtual IEnumerator SpawnTilesAsync()
    {
        if (spawnData != null && !isSpawning)
        {
            isSpawning = true;
            List<AbstractTile> targetCandidates = GetTargetCandidates();
            if (targetCandidates != null && targetCandidates.Count > 0)
            {
                Singleton<Match3Manager>.Instance.logic.UnstableLock++;
                // Counts down once per SpawnTile callback and once per iteration that finds no
                // candidates left. For example, with numSpawn = 3 and 2 candidates, the third
                // iteration decrements at once, and the loop below waits for the two animation
                // callbacks.
                int pendingSpawned = numSpawn;
                for (int i = 0; i < numSpawn; i++)
                {
                    if (targetCandidates != null && targetCandidates.Count > 0)
                    {
                        bool found = false;
                        while (!found)
                        {
                            AbstractTile target = targetCandidates[Random.Range(0, targetCandidates.Count)];
                            if (target != null)
                            {
                                found = true;
                                SpawnTile(target, () =>
                                {
                                    pendingSpawned--;
                                });
                                // Removing the chosen tile keeps later iterations of the same run
                                // from picking it again.
                                targetCandidates.Remove(target);
                            }

                            if (targetCandidates.Count == 0)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        pendingSpawned--;
                    }
                }

                while (pendingSpawned > 0)
                {
                    yield return null;
                }

                isSpawning = false;
                // The short delay before releasing the lock gives the freshly spawned tiles time
                // to settle before the board's stability is rechecked.
                yield return new WaitForSeconds(0.2f);
                Singleton<Match3Manager>.Instance.logic.UnstableLock--;
                Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
            }
            else
            {
                // No targets were found, so the lock was never taken and only the guard is
                // cleared.
                isSpawning = false;
            }
        }
    }

    protected virtual void SpawnTile(AbstractTile tileToReplace, System.Action OnFinish)
    {
        if (tileToReplace != null && tileToReplace.BoardPiece != null)
        {
            Match3BoardPiece BoardPiece = tileToReplace.BoardPiece as Match3BoardPiece;
            if (BoardPiece != null)
            {
                bool cachedAllowTileFalling = BoardPiece.AllowTileFalling;
                // Falling is disabled so the target stays in its cell during the animation; the
                // original setting is restored before the replacement appears.
                BoardPiece.AllowTileFalling = false;

                // Marking the target excludes it from IsValid, so concurrent spawners cannot pick
                // a tile that is already being replaced.
                tileToReplace.cantBeTarget = true;
                BoardPiece.ReservePiece(this, this);
                RaiseOnBeforeSpawn(tileToReplace);

                StartCoroutine(DoSpawnAnimation(tileToReplace, () =>
                {
                    BoardPiece.AllowTileFalling = cachedAllowTileFalling;
                    Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this, false);

                    // The new tile is created at the target's cell before the old object is
                    // destroyed and the piece is unreserved.
                    AbstractTile newTile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(tileToReplace.BoardPiece.BoardPosition, spawnData.toSpawnType, spawnData.toSpawnColor, false);
                    tileToReplace.DestroyGameObject();
                    BoardPiece.UnreservePiece(this);
                    // Listeners receive the replaced tile, not the newly spawned one.
                    RaiseOnAfterSpawn(tileToReplace);
                    if (OnFinish != null)
                    {
                        OnFinish();
                    }
                }));
            }
        }
    }

    protected virtual IEnumerator DoSpawnAnimation(AbstractTile tileTarget, System.Action onFinish)
    {
        if (spawnEffect != null)
        {
            GameObject effect = GameObject.Instantiate(spawnEffect);
            effect.transform.position = transform.position;
            effect.gameObject.SetLayerRecursively(gameObject.layer);
            var effectRederer = effect.GetComponent<SpriteRenderer>();
            // A temporary tile of the spawn type is created only to copy its sprite and scale onto
            // the effect, and is destroyed right after.
            var newTile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTile(spawnData.toSpawnType, spawnData.toSpawnColor, true);
            var tileRenderer = newTile.tileGraphicController.GetRendererComponent();
            effectRederer.sprite = tileRenderer.spriteRenderer.sprite;
            effect.transform.localScale = tileRenderer.transform.localScale;
            Destroy(newTile.gameObject);
            yield return StartCoroutine(MoveScaleAndDestroy(effect.transform, tileTarget.transform, duration));
        }

        // Without an effect prefab, the replacement happens in the same frame with no animation.
        if (onFinish != null)
        {
            onFinish();
        }
    }

    protected IEnumerator MoveScaleAndDestroy(Transform trail, Transform destination, float duration)
    {
        float t = 0f;
        // The progress increment per second; with duration = 0.5 and a 0.02 s frame, t advances by
        // 0.04 per frame, about 25 frames in total.
        float durationOffset = 1f / duration;
        Vector3 startPos = trail.position;
        Vector3 lastDestinationPos = Vector3.zero;
        Vector3 scale = trail.transform.localScale;
        // The trail starts at 30% size and grows back to its original scale over the same duration
        // as the flight.
        trail.transform.localScale = Vector3.one * 0.3f;
        trail.transform.DOScale(scale, duration).SetEase(Ease.InCubic);

        while (true)
        {
            if (destination != null)
            {
                // The destination is followed each frame. If it disappears, the trail finishes at
                // the last known position, which is the origin if it was gone from the start.
                lastDestinationPos = destination.position;
            }

            trail.position = Vector3.Lerp(startPos, lastDestinationPos, t);
            // The break is checked after the position is set, so the final frame places the trail
            // exactly on the destination.
            if (t >= 1f)
            {
                break;
            }
            t = Mathf.Clamp01(t + Time.deltaTime * durationOffset);
            yield return null;
        }

        Destroy(trail.gameObject);
    }

    protected virtual List<AbstractTile> GetTargetCandidates()
    {
        List<AbstractTile> tilesCandidates = new List<AbstractTile>();
        for (int i = 0; i < targetData.Count; i++)
        {
            var tilesResult = Singleton<StarWarsUtils>.Instance.GetTilesOnBoard(new AbstractAction.AbstractActionData.TileSpawnInfo(targetData[i], false), null);
            if (tilesResult != null && tilesResult.Count > 0)
            {
                for (int j = 0; j < tilesResult.Count; j++)
                {
                    // A tile returned by two entries is added twice.
                    if (IsValid(tilesResult[j]))
                        tilesCandidates.Add(tilesResult[j]);
                }
            }
        }

        return tilesCandidates;
    }

    protected virtual bool IsValid(AbstractTile tile)
    {
        // Excludes tiles that are busy (being changed, destroyed, matched or moving), immune, or
        // already reserved as a spawn target.
        return tile != null && !tile.IsBeingModificated && !tile.isDestroying && !tile.IsInmune &&
             !tile.IsMatched && !tile.IsMoving && !tile.cantBeTarget;
    }

    protected virtual void RaiseOnBeforeSpawn(AbstractTile spawnedTile)
    {
        if (OnBeforeSpawn != null)
        {
            OnBeforeSpawn(spawnedTile);
        }
    }

    protected virtual void RaiseOnAfterSpawn(AbstractTile spawnedTile)
    {
        if (OnAfterSpawn != null)
        {
            OnAfterSpawn(spawnedTile);
        }
    }
}
