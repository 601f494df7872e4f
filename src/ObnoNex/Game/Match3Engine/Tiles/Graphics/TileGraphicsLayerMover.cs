using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves every object of a tile to another layer (a tutorial highlights some tiles) and puts each
/// one back on its own layer afterwards.
/// </summary>
public class TileGraphicsLayerMover
{
    public AbstractTile tile;

    private readonly Dictionary<GameObject, int> originalLayers = new Dictionary<GameObject, int>();

    public TileGraphicsLayerMover(AbstractTile _tile)
    {
        tile = _tile;
    }

    public void ChangeLayers(string layerName)
    {
        int layer = LayerMask.NameToLayer(layerName);
        if (tile == null || layer < 0)
        {
            return;
        }

        foreach (Transform child in tile.GetComponentsInChildren<Transform>(true))
        {
            if (!originalLayers.ContainsKey(child.gameObject))
            {
                originalLayers.Add(child.gameObject, child.gameObject.layer);
            }
            child.gameObject.layer = layer;
        }
    }

    public void ResetLayers()
    {
        foreach (KeyValuePair<GameObject, int> entry in originalLayers)
        {
            if (entry.Key != null)
            {
                entry.Key.layer = entry.Value;
            }
        }
        originalLayers.Clear();
    }
}
