using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;

/** 
 * Pretty simple effect, it destroys all the tiles of a color, spawning a directional tile on the affected tile
 */
public class SWDestroyEffect_ColorBombDirectional : AbstractSWDestroyEffect_ColorBomb
{
    // Time in seconds that will take the tile to become a bomb after being affected
    public float detonationDelay = 0.4f;
    // Time in seconds that an affected tile will wait before starting the detonation delay
    // This is an extra delay that adds to the base detonationDyaly, its used to simulate a stepped destruction
    public float steppedDestructionDelay = 0.15f;

    /// <summary>
    /// Counts conversions still pending; the finish wait polls it until it reaches zero.
    /// </summary>
    private int tilesToDestroyCount = 0;

    protected override void OnTileEnteredColorBombTrigger(AbstractTile tile)
    {
        // The owner is made destructible again when the spreading trigger reaches it.
        if (tile == ownerTile)
        {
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
            // Each new target waits one more step; with 0.15 s the fourth tile waits 0.60 s longer
            // than the base delay.
            StartCoroutine(DelayedTileConversionAndDetonation(tile, steppedDestructionDelay * tilesToDestroyCount));
        }
    }

    // We have to cancel the effects reset we use in the parent class
    protected override void OnColorBombDestroyEffectFinished(DestroyEffect sender)
    {
        base.OnColorBombDestroyEffectFinished(sender);

        // Trigger tiles on both sides of the swap are finished once every converted line clearer
        // has gone off.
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
        // cantBeTarget is checked so a tile already claimed by this or another effect is never
        // counted twice.
        return (tile != null &&
                tile.isDestructible &&
                tile.tileColor == destroyColor &&
                !tile.isDestroying &&
                !tile.isBroken &&
                !tile.cantBeTarget);
    }

    protected override void LaunchWaitForEffectFinish()
    {
        StartCoroutine(WaitForAllTilesDestroyedToDestroyEffect());
    }

    // This will delay the tile conversion and the final destrucion to offer some feedback to the player
    private IEnumerator DelayedTileConversionAndDetonation(AbstractTile tile, float destructionDelay)
    {
        AbstractTile newTile = null;

        yield return new WaitForSeconds(effectOnTileDelay);

        // In the meantime another effect could destroy the tile, so a null check is necessary
        if (tile != null && tile.BoardPiece != null)
        {
            // The direction is chosen randomly for every converted tile
            int directionalTileType;
            // Random.Range with int arguments leaves out the upper bound, so this is 0 or 1 with
            // even odds.
            int rnd = Random.Range(0, 2);
            if (rnd == 0)
            {
                directionalTileType = (int) TileType.DashedVertical;
            }
            else
            {
                directionalTileType = (int) TileType.DashedHorizontal;
            }

            // Unlike the bomb and crystal variants, this spawn does not check the manager or board
            // first, so both must still exist when the delay ends.
            newTile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(
                tile.BoardPiece.BoardPosition, directionalTileType,
                destroyColor, false); // We use an inmobilizing bomb, we don't want it to move
            // The new line clearer cannot be destroyed early by other blasts, so its own blast
            // happens at the set time.
            newTile.isDestructible = false; // For the time being it can't be destroyed (it will loose targets status!)
            newTile.gravity.AffectsGravity = false; // Its position is fixed

            RaiseOnTriggerCreatedByDestroyEffect(newTile as TriggerTile);
            // Only the old game object is removed, with no destroy handling, since the line
            // clearer now holds the board position.
            tile.DestroyGameObject();
            if (alreadyHitByEffectTile.Contains(tile))
            {
                alreadyHitByEffectTile.Remove(tile);

            }
        }

        yield return new WaitForSeconds(detonationDelay + destructionDelay); // Time for the destroy effect to activate!

        if (newTile != null)
        {
            newTile.isDestructible = true;
            newTile.destroyedBy = destroyEffectType;
            newTile.Destroy();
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
