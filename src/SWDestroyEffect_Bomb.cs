/*
 * Builds a bomb blast that grows a trigger area around its owner tile, marks each tile that enters
 * it, and destroys the marked tiles once the spread ends. InitAndLaunchEffect places the effect on
 * the owner's board piece and calls Launch, which freezes gravity on still neighbors, breaks the
 * owner gem and starts ScaleCollider. Entering tiles are collected in tilesToDestroy, start
 * vibrating and lose gravity, and tiles that leave get gravity back. When ScaleCollider ends it
 * calls OnEffectFinished, bound in Awake to OnBombDestroyEffectFinished, which destroys owner and
 * targets, restores gravity, stops vibrations and removes this object.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElmeNex.Core.Utils;
using UnityEngine;

public class SWDestroyEffect_Bomb : SWDestroyEffect
{
    public float explosionSpreadTime = 0.2f;
    public float delayAfterExplosionSpread = 0.2f;
    public TilesTriggerListener triggerListener;
    public GameObject graphicEffectPrefab;
    public GameObject affectedTileEffectPrefab;
    public int numNeighborLayersToExplode = 1;
    /// <summary>
    /// Targets gathered between trigger entry and the finish callback; emptied by
    /// DestroyAffectedTiles.
    /// </summary>
    private List<AbstractTile> tilesToDestroy;
    public float vibrateIterationDuration = 0.02f;
    public float vibrateIterationOffset = 0.05f;
    public float shakeAmount = 0.05f;
    private List<Sequence> vibrationSequences;
    /// <summary>
    /// Tiles whose gravity this effect turned off; each is switched back on exit or at the finish,
    /// so a tile left here would stay frozen.
    /// </summary>
    private List<AbstractTile> toResetGravityTiles;

    protected override void Awake()
    {
        base.Awake();

        destroyEffectType = "Bomb";

        tilesToDestroy = new List<AbstractTile>();
        vibrationSequences = new List<Sequence>();
        toResetGravityTiles = new List<AbstractTile>();

        // The handlers rely on the lists created above, so they are bound only after those lists
        // exist.
        triggerListener.OnTileEntered = OnTileEnteredBombTrigger;
        triggerListener.OnTileExit = OnTileExitBombTrigger;
        triggerListener.OnDetectorEnter += delegate(DestroyEffectDetector obj)
        {
            obj.RaiseDestroyEffectEnter(this);
        };
        triggerListener.OnDetectorStay += delegate(DestroyEffectDetector obj)
        {
            obj.RaiseDestroyEffectStay(this);
        };
        triggerListener.OnDetectorExit += delegate(DestroyEffectDetector obj)
        {
            obj.RaiseDestroyEffectExit(this);
        };

        OnEffectFinished = OnBombDestroyEffectFinished;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        triggerListener.OnTileEntered = null;
        triggerListener.OnTileExit = null;
        OnEffectFinished = null;

        // Stops a pending ScaleCollider or VibrateDelayer so neither runs on a destroyed effect.
        StopAllCoroutines();
    }

    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        ownerTile = owner;
        destroyColor = ownerTile.tileColor;
        transform.position = ownerTile.BoardPiece.transform.position;
        // The effect is reparented only when the manager and its fx pool exist; otherwise it keeps
        // its current parent.
        if (Singleton<Match3Manager>.IsInstanceValid &&
            Singleton<Match3Manager>.Instance.fxPool != null)
        {
            transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
        }

        Launch();
    }

    private void OnTileEnteredBombTrigger(AbstractTile tile)
    {
        // A tile qualifies only if it can be destroyed, is not already dying, is not a time bomb,
        // is visible, belongs to the manager's board data, is not the owner, and was not already
        // hit.
        if (tile.isDestructible && !tile.isDestroying && !(tile is TimeBombTile) && !tilesToDestroy.Contains(tile) &&
            !tile.outOfCamera && tile.board == Singleton<Match3Manager>.Instance.boardData && ownerTile != tile &&
            !alreadyHitByEffectTile.Contains(tile))
        {
            bool isOwnerTriggerCombined = ownerTile is TriggerTile && (ownerTile as TriggerTile).isTriggerCombined;
            bool isSameTileAsOwnerOtherSwitched = ownerTile.theOtherTileSwitched == tile;

            bool isTileADropper = Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileFamily(tile.tileType) ==
                                  "Dropper";

            // The swapped partner of a combined trigger owner and any tile of the Dropper family
            // are ignored.
            if (( isOwnerTriggerCombined && isSameTileAsOwnerOtherSwitched)
                || ( isTileADropper)
                )
            {
                return;
            }

            // Recording the hit first makes a second entry of the same tile fail the check above,
            // so it is queued and vibrated once.
            alreadyHitByEffectTile.Add(tile);
            tilesToDestroy.Add(tile);

            SpawnAffectedTileGraphicEffect(tile);
            StartCoroutine(VibrateDelayer(tile));

            if (tile.isTrigger)
            {
                (tile as TriggerTile).destroyColor = destroyColor;
            }

            // Freezing gravity and blocking targeting keep the marked tile in place, untouched by
            // other effects, until the blast resolves.
            if (tile != null && tile.gravity.AffectsGravity)
            {
                tile.cantBeTarget = true;
                tile.gravity.AffectsGravity = false;
                if (!toResetGravityTiles.Contains(tile))
                {
                    toResetGravityTiles.Add(tile);
                }
            }
        }
    }

    private void OnTileExitBombTrigger(AbstractTile tile)
    {
        // Only tiles this effect froze get gravity back, so tiles frozen by something else are
        // left alone.
        if (toResetGravityTiles.Contains(tile))
        {
            if (tile != null && tile.gravity != null)
            {
                tile.gravity.AffectsGravity = true;
            }

            toResetGravityTiles.Remove(tile);
        }
    }

    private void OnBombDestroyEffectFinished(DestroyEffect sender)
    {
        // An uncombined trigger owner finishes its own destruction; a combined trigger or any
        // other tile is destroyed directly.
        if (ownerTile is TriggerTile && !(ownerTile as TriggerTile).isTriggerCombined)
        {
            (ownerTile as TriggerTile).FinishDestruction();
        }
        else
        {
            ownerTile.Destroy();
        }

        // Gravity is restored before the targets are destroyed.
        ResetGravityToAllStoppedTiles();

        RequestSFX(1);

        DestroyAffectedTiles();
        StopAllVibration();

        Destroy(gameObject);
    }

    private void Launch()
    {
        LoadPreAffectedTiles();
        SpawnGraphicEffect();

        ownerTile.BreakGem();

        RequestSFX(0);

        StartCoroutine(ScaleCollider());
    }

    private IEnumerator ScaleCollider()
    {
        float horizTileSize = Match3BoardRenderer.horizTileDistance;
        float vertTileSize = Match3BoardRenderer.vertTileDistance;
        // The listener scale is tile spacing times twice the layer count, so one layer gives 2 × 2
        // tiles and two layers (as set by the bomb-bomb effect) give 4 × 4.
        Vector3 finalScaleSize = new Vector3(horizTileSize * numNeighborLayersToExplode * 2f,
            vertTileSize * numNeighborLayersToExplode * 2f, 1f);

        triggerListener.transform.DOScale(finalScaleSize, explosionSpreadTime);

        // With defaults the tween runs 0.2 s and tiles can still enter during the 0.2 s pause
        // after it, 0.4 s in total before the collider is disabled.
        yield return new WaitForSeconds(explosionSpreadTime + delayAfterExplosionSpread);

        triggerListener.DisableCollider();
        if (OnEffectFinished != null)
        {
            OnEffectFinished(this);
        }
    }

    private void LoadPreAffectedTiles()
    {
        Match3BoardPiece ownerBoardPiece = ownerTile.BoardPiece as Match3BoardPiece;
        // Checks all eight surrounding board pieces, skipping empty ones, tiles in motion and
        // tiles that already ignore gravity.
        for (int i = 0; i < 8; i++)
        {
            if (ownerBoardPiece.neighbors[i] != null && ownerBoardPiece.neighbors[i].Tile != null &&
                !ownerBoardPiece.neighbors[i].Tile.IsMoving && ownerBoardPiece.neighbors[i].Tile.gravity.AffectsGravity)
            {
                ownerBoardPiece.neighbors[i].Tile.gravity.AffectsGravity = false;
                toResetGravityTiles.Add(ownerBoardPiece.neighbors[i].Tile);
            }
        }
    }

    private void ResetGravityToAllStoppedTiles()
    {
        foreach (AbstractTile resetTile in toResetGravityTiles)
        {
            if (resetTile != null && resetTile.gravity != null)
            {
                resetTile.gravity.AffectsGravity = true;
            }
        }

        toResetGravityTiles.Clear();
    }

    private void DestroyAffectedTiles()
    {
        AbstractTile affectedTile;
        for (int i = 0; i < tilesToDestroy.Count; i++)
        {
            affectedTile = tilesToDestroy[i];
            if (affectedTile != null && !affectedTile.isDestroying && affectedTile.isDestructible)
            {
                affectedTile.destroyedBy = destroyEffectType;
                affectedTile.Destroy();
            }

            // The hit mark is cleared whether or not the tile was destroyed here, so later effects
            // can target it again.
            if (alreadyHitByEffectTile.Contains(affectedTile))
            {
                alreadyHitByEffectTile.Remove(affectedTile);
            }
        }

        tilesToDestroy.Clear();
    }

    private void StopAllVibration()
    {
        Sequence vibrationSequence;
        for (int i = 0; i < vibrationSequences.Count; i++)
        {
            vibrationSequence = vibrationSequences[i];
            if (vibrationSequence != null)
            {
                // Rewinding before killing puts each tile model back at the position it had when
                // its shake began.
                vibrationSequence.Rewind();
                vibrationSequence.Kill(false);
            }
        }
    }

    private void SpawnGraphicEffect()
    {
        GameObject go = Instantiate(graphicEffectPrefab) as GameObject;
        go.transform.SetParent(transform);
        go.transform.localPosition = Vector3.zero;
    }

    private void SpawnAffectedTileGraphicEffect(AbstractTile tile)
    {
        GameObject go = Instantiate(affectedTileEffectPrefab) as GameObject;
        go.transform.SetParent(tile.tileModelTransform);
        go.transform.localPosition = Vector3.zero;
    }

    private IEnumerator VibrateDelayer(AbstractTile tile)
    {
        // A random start between 0 and twice the step time (0 to 0.04 s by default) keeps the
        // tiles from shaking in step.
        yield return new WaitForSeconds(Random.Range(0, vibrateIterationDuration * 2));
        vibrationSequences.Add(VibrateTargetTile(tile));
    }

    private Sequence VibrateTargetTile(AbstractTile tile)
    {
        if (tile == null)
        {
            return null;
        }

        // Four random moves of 0.02 s each make a 0.08 s loop that repeats until StopAllVibration
        // kills it.
        float timePerMove = vibrateIterationDuration;
        Vector3 initialPosition = tile.tileModelTransform.localPosition;

        Sequence vibrationSequence = DOTween.Sequence();
        vibrationSequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + Random.insideUnitSphere *
                                                                     shakeAmount, timePerMove));
        vibrationSequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + Random.insideUnitSphere *
                                                                     shakeAmount, timePerMove));
        vibrationSequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + Random.insideUnitSphere *
                                                                     shakeAmount, timePerMove));
        vibrationSequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + Random.insideUnitSphere *
                                                                     shakeAmount, timePerMove));
        vibrationSequence.SetLoops(-1);

        vibrationSequence.Play();

        return vibrationSequence;
    }
}
