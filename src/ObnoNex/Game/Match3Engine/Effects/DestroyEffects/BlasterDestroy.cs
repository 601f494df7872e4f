/*
 * Flies a shot at a set speed toward one target and destroys what it finds there.
 * InitAndLaunchEffect resolves the target and starts Shoot. Shoot moves the shot each frame, then
 * plays the hit sound, spawns the impact, destroys the target tile or hits the empty piece,
 * reports OnEffectFinished and removes its own object. Removing the object lets the base class
 * release the board and raise its finished event.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A blaster shot: flies from the owner (or where it was put) to its target, a tile or a board
/// piece passed as the first parameter (else the owner tile itself), and destroys the tile there.
/// </summary>
public class BlasterDestroy : DestroyEffect
{
    public float shotSpeed = 12f;
    public GameObject impactPrefab;

    protected const string DESTROY_EFFECT_TYPE = "Blaster";

    private AbstractTile targetTile;
    private AbstractBoardPiece targetPiece;

    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        // Setting ownerTile with a non-null tile marks the effect launched and holds the board
        // unstable.
        ownerTile = owner;
        destroyColor = owner != null ? owner.tileColor : 0;

        object target = parameters != null && parameters.Length > 0 ? parameters[0] : null;
        targetTile = target as AbstractTile;
        targetPiece = target as AbstractBoardPiece;
        if (targetTile == null && targetPiece == null)
        {
            targetTile = owner;
        }
        if (targetTile != null)
        {
            // Marked so target searches that check cantBeTarget, such as crystal bomb aiming, pass
            // over it while the shot flies.
            targetTile.cantBeTarget = true;
        }

        StartCoroutine(Shoot());
    }

    private IEnumerator Shoot()
    {
        RequestSFX(0);
        Transform destination = targetTile != null ? targetTile.transform : (targetPiece != null ? targetPiece.transform : null);
        // Stops within 0.01 units of the destination; with no destination or a speed of 0 or less
        // the hit happens at once.
        while (destination != null && shotSpeed > 0f && (transform.position - destination.position).sqrMagnitude > 0.0001f)
        {
            transform.position = Vector3.MoveTowards(transform.position, destination.position, shotSpeed * Time.deltaTime);
            yield return null;
        }

        RequestSFX(1);
        if (impactPrefab != null)
        {
            Destroy(Instantiate(impactPrefab, transform.position, Quaternion.identity), 2f);
        }

        // A piece target's tile is read only now, so the tile sitting on it at impact is the one
        // destroyed.
        AbstractTile tile = targetTile != null ? targetTile : (targetPiece != null ? targetPiece.Tile : null);
        if (tile != null && !tile.isDestroying)
        {
            tile.cantBeTarget = false;
            tile.destroyedBy = DESTROY_EFFECT_TYPE;
            tile.Destroy(true, true, true, true);
        }
        else if (targetPiece != null && targetPiece.Tile == null)
        {
            // An empty piece is hit directly instead.
            targetPiece.HitPiece();
        }

        if (OnEffectFinished != null)
        {
            OnEffectFinished(this);
        }
        Destroy(gameObject);
    }
}
