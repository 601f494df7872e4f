/*
 * Turns the physics trigger messages of an effect's collider into callbacks: on enter and exit it
 * looks up the touched object's tile and detector and forwards whichever it finds, while stay
 * forwards detectors only. Awake must run before any overlap counts, since it makes the collider a
 * trigger.
 */
using System;
using UnityEngine;

/// <summary>
/// The trigger collider of an effect: reports the tiles and the effect detectors it touches.
/// OnTileEntered / OnTileExit are set by the owning effect; detector events can be added to.
/// A Rigidbody is added when missing, so trigger messages flow.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class TilesTriggerListener : MonoBehaviour
{
    /// <summary>
    /// Plain delegate fields, not events, so assigning one replaces any earlier handler instead of
    /// adding to it.
    /// </summary>
    public Action<AbstractTile> OnTileEntered;
    public Action<AbstractTile> OnTileExit;

    public event Action<DestroyEffectDetector> OnDetectorEnter;
    public event Action<DestroyEffectDetector> OnDetectorStay;
    public event Action<DestroyEffectDetector> OnDetectorExit;

    private Collider ownCollider;

    private void Awake()
    {
        ownCollider = GetComponent<Collider>();
        if (ownCollider != null)
        {
            ownCollider.isTrigger = true;
        }

        // Parents are searched too, so a Rigidbody on the effect's root counts and no second one
        // is added here.
        if (GetComponentInParent<Rigidbody>() == null)
        {
            gameObject.AddComponent<Rigidbody>();
        }
    }

    public void DisableCollider()
    {
        if (ownCollider != null)
        {
            ownCollider.enabled = false;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // The search climbs from the touched collider to its ancestors, so a collider on a tile's
        // child still finds that tile; one object can report both a tile and a detector.
        AbstractTile tile = other.GetComponentInParent<AbstractTile>();
        if (tile != null && OnTileEntered != null)
        {
            OnTileEntered(tile);
        }

        DestroyEffectDetector detector = other.GetComponentInParent<DestroyEffectDetector>();
        if (detector != null && OnDetectorEnter != null)
        {
            OnDetectorEnter(detector);
        }
    }

    /// <summary>
    /// Stay fires on each physics step while the overlap lasts, so detector listeners hear it
    /// repeatedly.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        DestroyEffectDetector detector = other.GetComponentInParent<DestroyEffectDetector>();
        if (detector != null && OnDetectorStay != null)
        {
            OnDetectorStay(detector);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        AbstractTile tile = other.GetComponentInParent<AbstractTile>();
        if (tile != null && OnTileExit != null)
        {
            OnTileExit(tile);
        }

        DestroyEffectDetector detector = other.GetComponentInParent<DestroyEffectDetector>();
        if (detector != null && OnDetectorExit != null)
        {
            OnDetectorExit(detector);
        }
    }
}
