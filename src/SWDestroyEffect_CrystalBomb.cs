/*
 * Moves each crystal bomb trail from the bomb to its target, then hits that target.
 * MoveTrailAndDoLogic serves tiles and MoveTrailAndDoLogicForLayeredPiece serves layered board
 * pieces; both wait on MoveTrail, apply the hit and end in CleanUp, which removes the target lock
 * and destroys the trail after timeToDestroyAfterHit. MoveTrail either hands the flight to the
 * trail's AbstractTrail mover along an arc or steps the trail toward the target frame by frame.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The crystal bomb's trails: each one travels from the bomb to its target (with the trail's own
/// AbstractTrail mover when it has one), then the target is hit, with the blockers next to it.
/// </summary>
public class SWDestroyEffect_CrystalBomb : AbstractSWDestroyEffect_CrystalBomb
{
    /// <summary>
    /// Height of the trail's arc over the straight line, in world units.
    /// </summary>
    public float trailArcHeight = 1f;

    protected override IEnumerator MoveTrailAndDoLogic(AbstractTile oneOfTheTargets, GameObject oneOfThetargetLocks, GameObject trail)
    {
        // The piece is read before the flight, so that if the tile is gone on arrival its piece
        // can still take the hit.
        AbstractBoardPiece targetPiece = oneOfTheTargets != null ? oneOfTheTargets.BoardPiece : null;
        yield return StartCoroutine(MoveTrail(trail, oneOfTheTargets != null ? oneOfTheTargets.transform : null));

        if (oneOfTheTargets == null && targetPiece != null)
        {
            // The target went meanwhile (a cascade took it): its piece takes the hit.
            if (trail != null)
            {
                trail.transform.position = targetPiece.transform.position;
            }
            yield return StartCoroutine(DestroyLogicForLayeredPiece(targetPiece));
        }
        else if (oneOfTheTargets != null)
        {
            if (impactParticlesPrefab != null)
            {
                SpawnAndLaunchImpactEffect(oneOfTheTargets.transform.position);
            }
            TryToColateralHitBlockers(oneOfTheTargets.BoardPiece as Match3BoardPiece, oneOfTheTargets);
            oneOfTheTargets.IsUserMoveable = true;
            yield return StartCoroutine(DestroyLogic(oneOfTheTargets));
        }

        CleanUp(oneOfThetargetLocks, trail);
    }

    protected override IEnumerator MoveTrailAndDoLogicForLayeredPiece(AbstractBoardPiece oneOfTheTargets, GameObject oneOfThetargetLocks, GameObject trail)
    {
        yield return StartCoroutine(MoveTrail(trail, oneOfTheTargets != null ? oneOfTheTargets.transform : null));

        if (oneOfTheTargets != null)
        {
            if (impactParticlesPrefab != null)
            {
                SpawnAndLaunchImpactEffect(oneOfTheTargets.transform.position);
            }
            yield return StartCoroutine(DestroyLogicForLayeredPiece(oneOfTheTargets));
        }

        CleanUp(oneOfThetargetLocks, trail);
    }

    private IEnumerator MoveTrail(GameObject trail, Transform destination)
    {
        if (delayBeforeTravel > 0f)
        {
            yield return new WaitForSeconds(delayBeforeTravel);
        }

        // A missing trail or destination skips the flight, but the caller still runs its hit
        // checks and CleanUp.
        if (trail == null || destination == null)
        {
            yield break;
        }

        Vector3 start = trail.transform.position;
        // The 0.01 floor keeps the division below from dividing by zero when the trail already
        // sits on its target.
        float distance = Mathf.Max(Vector3.Distance(start, destination.position), 0.01f);
        AbstractTrail mover = trail.GetComponent<AbstractTrail>();
        if (mover != null)
        {
            Vector3 middle = (start + destination.position) * 0.5f + Vector3.up * trailArcHeight;
            // Speed becomes a rate over the whole path: speed 10 over 5 units passes 2, over 10
            // units passes 1.
            yield return StartCoroutine(mover.MoveTrail(trail.transform, destination, effectTravelSpeed / distance, middle, Camera.main, Camera.main));
        }
        else
        {
            // The trail moves in a straight line at effectTravelSpeed units per second until it is
            // within 0.01 units, and stops early if either object is destroyed.
            while (trail != null && destination != null && (trail.transform.position - destination.position).sqrMagnitude > 0.0001f)
            {
                trail.transform.position = Vector3.MoveTowards(trail.transform.position, destination.position, effectTravelSpeed * Time.deltaTime);
                yield return null;
            }
        }

        // A multiplier of 0 or less leaves the scale unchanged.
        if (trail != null && travelScaleMultiplier > 0f)
        {
            trail.transform.localScale *= travelScaleMultiplier;
        }
    }

    private void CleanUp(GameObject targetLock, GameObject trail)
    {
        if (targetLock != null)
        {
            Destroy(targetLock);
        }
        if (trail != null)
        {
            Destroy(trail, timeToDestroyAfterHit);
        }
    }
}
