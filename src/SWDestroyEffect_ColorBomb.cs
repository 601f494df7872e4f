using System.Collections;
using UnityEngine;

/// <summary>
/// The colour bomb on its own: every tile of the destroy colour the spreading trigger reaches is
/// shaken and destroyed, one short step after the other.
/// </summary>
public class SWDestroyEffect_ColorBomb : AbstractSWDestroyEffect_ColorBomb
{
    /// <summary>
    /// Extra wait of each next target, for a wave of destructions.
    /// </summary>
    public float steppedDestructionDelay = 0.05f;

    private int tilesToDestroyCount;
    private int tilesTaken;

    protected override void OnTileEnteredColorBombTrigger(AbstractTile tile)
    {
        if (tile == ownerTile)
        {
            ownerTile.isDestructible = true;
        }

        if (IsValidTarget(tile, destroyColor))
        {
            alreadyHitByEffectTile.Add(tile);
            vibrateSequences.Add(VibrateTargetTile(tile));
            SpawnAffectedTileGraphic(tile);
            tilesToDestroyCount++;
            tilesTaken++;
            tile.cantBeTarget = true;
            StartCoroutine(DelayedTileDestruction(tile, steppedDestructionDelay * tilesTaken));
        }
    }

    protected override void OnColorBombDestroyEffectFinished(DestroyEffect sender)
    {
        base.OnColorBombDestroyEffectFinished(sender);
        triggerListener.gameObject.SetActive(false);
        RequestSFX(1);
    }

    protected override bool IsValidTarget(AbstractTile tile, int destroyColor)
    {
        return tile != null &&
               tile != ownerTile &&
               tile.isDestructible &&
               tile.canHaveColor &&
               tile.tileColor == destroyColor &&
               !tile.isDestroying &&
               !tile.isBroken &&
               !tile.cantBeTarget;
    }

    protected override void LaunchWaitForEffectFinish()
    {
        StartCoroutine(WaitForAllTilesDestroyedToDestroyEffect());
    }

    private IEnumerator DelayedTileDestruction(AbstractTile tile, float extraDelay)
    {
        yield return new WaitForSeconds(effectOnTileDelay + extraDelay);

        // Another effect may have taken the tile meanwhile.
        if (tile != null)
        {
            if (tile.gravity != null)
            {
                tile.gravity.AffectsGravity = true;
            }
            if (tile.BoardPiece != null)
            {
                TryToColateralHitBlockers(tile.BoardPiece as Match3BoardPiece);
            }
            tile.destroyedBy = destroyEffectType;
            tile.Destroy();
            if (alreadyHitByEffectTile.Contains(tile))
            {
                alreadyHitByEffectTile.Remove(tile);
            }
        }

        tilesToDestroyCount--;
    }

    private IEnumerator WaitForAllTilesDestroyedToDestroyEffect()
    {
        // Targets may still enter until the trigger has finished growing.
        yield return new WaitForSeconds(colliderScaleDuration + colliderScaleDelay);

        while (tilesToDestroyCount > 0)
        {
            yield return null;
        }

        if (OnEffectFinished != null)
        {
            OnEffectFinished(this);
        }
    }
}
