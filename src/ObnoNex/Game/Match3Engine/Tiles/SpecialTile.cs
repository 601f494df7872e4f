using UnityEngine;

/// <summary>
/// Base of the tiles with a behaviour of their own (triggers, spawners, enemies, pipes...).
/// variant picks the graphic variant of the tile for the current chapter.
/// </summary>
public class SpecialTile : AbstractTile
{
    [Header("Special Tile")]
    public int variant;
}
