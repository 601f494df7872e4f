using UnityEngine;

/// <summary>
/// Extra graphics of a destroy effect (trails, sparks, camera shakes), started by the effect with
/// its owner tile when it launches.
/// </summary>
public abstract class AbstractEffectsController : MonoBehaviour
{
    public abstract void InitComponent(AbstractTile ownerTile, bool isCombined);
}
