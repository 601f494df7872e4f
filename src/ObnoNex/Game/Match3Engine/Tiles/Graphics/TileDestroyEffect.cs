using UnityEngine;

/// <summary>
/// On a tile's destroy renderer: ownerTile is the tile that was destroyed, set before Start.
/// </summary>
public class TileDestroyEffect : MonoBehaviour
{
    [HideInInspector]
    public AbstractTile ownerTile;

    protected virtual void Start()
    {
    }
}
