using UnityEngine;

/// <summary>
/// Line clearer: its effect sweeps the row (Horizontal) or the column (Vertical) of its piece.
/// </summary>
public class DirectionalDestroyTile : TriggerTile
{
    [Header("Directional")]
    public Direction direction = Direction.Horizontal;

    /// <summary>
    /// Set when a sweep already covers this tile's line: the tile then goes without any effect.
    /// </summary>
    [HideInInspector]
    public bool dontLaunchEffect;

    protected override bool CanLaunchEffect()
    {
        return !dontLaunchEffect && base.CanLaunchEffect();
    }
}
