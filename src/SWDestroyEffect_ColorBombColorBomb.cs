using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;

/** 
 * Pretty simple effect, it destroys all the tiles of the board
*/

public class SWDestroyEffect_ColorBombColorBomb : AbstractSWDestroyEffect_ColorBomb 
{
    /// <summary>
    /// Counts tiles whose delayed destruction is still pending; the finish wait polls it until it
    /// reaches zero.
    /// </summary>
    private int tilesToDestroyCount;
    
    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        base.InitAndLaunchEffect(owner, parameters);
        // The colour is cleared after base setup, and IsValidTarget here does not check it, so
        // every colourable tile is a target.
        destroyColor = 0;
    }

    protected override void OnTileEnteredColorBombTrigger(AbstractTile tile)
    {
        if (tile == ownerTile)
        {
            // The owner is made destructible again when the spreading trigger reaches it.
            ownerTile.isDestructible = true;
        }

        if (IsValidTarget(tile, destroyColor))
        {
            // We want to know if the tile is destroyed by the color bomb
            alreadyHitByEffectTile.Add(tile);

            vibrateSequences.Add(VibrateTargetTile(tile));
            SpawnAffectedTileGraphic(tile);            
            tilesToDestroyCount++;

            // We do not want the tile to have other effect than this
            tile.cantBeTarget = true;
            StartCoroutine(DelayedTileDestruction(tile));
        }
    }

    // We have to cancel the effects reset we use in the parent class
    protected override void OnColorBombDestroyEffectFinished(DestroyEffect sender)
    {
        base.OnColorBombDestroyEffectFinished(sender);

        if (ownerTile is TriggerTile)
        {
            ownerTile.isDestructible = true;
            (ownerTile as TriggerTile).FinishDestruction();
        }

        if (ownerTile.theOtherTileSwitched!= null)
            (ownerTile.theOtherTileSwitched as TriggerTile).FinishDestruction();

        // The trigger is switched off so no further tiles can enter after the effect has finished.
        triggerListener.gameObject.SetActive(false);

        RequestSFX(1);
    }

    // Checks if a given tile can be destroyed by the destroy effect
    /*
	 * @param [AbstractTile] tile The tile
	 * @param [int] destroyColor The color to be destroyed
	 */
    protected override bool IsValidTarget(AbstractTile tile, int destroyColor)
    {
        return (tile != null &&
                tile.isDestructible &&
                !tile.isDestroying &&
                tile.canHaveColor && 
                !tile.isBroken &&
                !tile.cantBeTarget);
    }

    protected override void LaunchWaitForEffectFinish()
    {
        StartCoroutine(WaitForAllTilesDestroyedToDestroyEffect());
    }

    private IEnumerator DelayedTileDestruction(AbstractTile tile)
    {
        yield return new WaitForSeconds(effectOnTileDelay);

        // In the meantime another effect could destroy the tile, so a null check is necessary
        if (tile != null)
        {
            if (tile.BoardPiece != null)
            {
                // Nearby blockers are hit before the tile is removed, while its board piece is
                // still known.
                TryToColateralHitBlockers(tile.BoardPiece as Match3BoardPiece);
            }

            tile.destroyedBy = destroyEffectType;
            tile.Destroy();
            if (alreadyHitByEffectTile.Contains(tile))
            {
                alreadyHitByEffectTile.Remove(tile);
            }
        }

        // Decremented even when the tile vanished during the wait, so the finish wait cannot hang.
        tilesToDestroyCount--;
    }

    private IEnumerator WaitForAllTilesDestroyedToDestroyEffect()
    {
        // Counting is only trusted after the trigger has finished growing, since more targets may
        // still enter until then.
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
