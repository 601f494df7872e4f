/*
 * Layer and order changes both pass each renderer through Remember before touching it, so the
 * dictionary holds each renderer's values from before its first change, and ResetGraphicsSortings
 * restores those values and empties it. Renderers are gathered anew on every call from the tile's
 * children, inactive ones included, so one added later is recorded when it is first changed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Changes the sorting layer and pushes the sorting order of a tile's sprites, meshes and particles
/// (a tutorial brings some tiles to the front), remembering each renderer's own values so
/// ResetGraphicsSortings can put them back.
/// </summary>
public class TileGraphicsSortingMover
{
    /// <summary>
    /// One renderer's sorting layer name and order as they were before any change.
    /// </summary>
    private struct Sorting
    {
        public string layerName;
        public int order;
    }

    public AbstractTile tile;

    /// <summary>
    /// On reset, an entry whose renderer has since been destroyed is skipped.
    /// </summary>
    private readonly Dictionary<Renderer, Sorting> originalSortings = new Dictionary<Renderer, Sorting>();

    public TileGraphicsSortingMover(AbstractTile _tile)
    {
        tile = _tile;
    }

    public void ChangeSortingLayerOnSprites(string sortingLayer)
    {
        ChangeSortingLayer(GetRenderers<SpriteRenderer>(), sortingLayer);
    }

    public void ChangeSortingLayerOnMeshes(string sortingLayer)
    {
        ChangeSortingLayer(GetRenderers<MeshRenderer>(), sortingLayer);
    }

    public void ChangeSortingLayerOnParticles(string sortingLayer)
    {
        ChangeSortingLayer(GetRenderers<ParticleSystemRenderer>(), sortingLayer);
    }

    public void PushSortingOrdersOnSprites(int amount)
    {
        PushSortingOrders(GetRenderers<SpriteRenderer>(), amount);
    }

    public void PushSortingOrdersOnMeshes(int amount)
    {
        PushSortingOrders(GetRenderers<MeshRenderer>(), amount);
    }

    public void PushSortingOrdersOnParticles(int amount)
    {
        PushSortingOrders(GetRenderers<ParticleSystemRenderer>(), amount);
    }

    public void ResetGraphicsSortings()
    {
        foreach (KeyValuePair<Renderer, Sorting> entry in originalSortings)
        {
            if (entry.Key != null)
            {
                entry.Key.sortingLayerName = entry.Value.layerName;
                entry.Key.sortingOrder = entry.Value.order;
            }
        }
        originalSortings.Clear();
    }

    private T[] GetRenderers<T>() where T : Renderer
    {
        // Without a tile this gives an empty array, so every change does nothing.
        return tile != null ? tile.GetComponentsInChildren<T>(true) : new T[0];
    }

    private void Remember(Renderer renderer)
    {
        // Only the first values are kept: order 5 pushed by 10 twice reaches 25, yet the entry
        // still holds 5, so reset gives 5.
        if (!originalSortings.ContainsKey(renderer))
        {
            originalSortings.Add(renderer, new Sorting { layerName = renderer.sortingLayerName, order = renderer.sortingOrder });
        }
    }

    private void ChangeSortingLayer(Renderer[] renderers, string sortingLayer)
    {
        foreach (Renderer renderer in renderers)
        {
            Remember(renderer);
            renderer.sortingLayerName = sortingLayer;
        }
    }

    private void PushSortingOrders(Renderer[] renderers, int amount)
    {
        foreach (Renderer renderer in renderers)
        {
            Remember(renderer);
            // Pushes add to the current order: 3 pushed by 100 becomes 103, and a negative amount
            // lowers it.
            renderer.sortingOrder += amount;
        }
    }
}
