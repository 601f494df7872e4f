using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Builds and holds the graphics of a tile: the renderer object (a copy of the prefab for the
/// tile's colour, or of tileRendererPrefab) under the tile's model transform, and the destroy
/// renderer spawned where the tile was when it is destroyed. A renderer already placed under the
/// tile is used when there is no prefab to build from.
/// </summary>
public class TileGraphicController : MonoBehaviour
{
    [Header("Renderer")]
    public GameObject tileRendererPrefab;
    /// <summary>
    /// Optional renderer prefab per colour index; an empty slot falls back to tileRendererPrefab.
    /// </summary>
    public GameObject[] colorRendererPrefabs = new GameObject[0];

    [Header("Destroy")]
    public GameObject tileDestroyRendererPrefab;
    public float destroyRendererLifeTime = 2f;

    protected AbstractTile tile;
    protected TileSpriteRenderer tileRenderer;

    private GameObject rendererObject;

    public bool AreGraphicsLoaded { get; protected set; }

    protected virtual void Awake()
    {
        tile = GetComponent<AbstractTile>();
        FindPlacedRenderer();
    }

    public virtual void Start()
    {
    }

    private void FindPlacedRenderer()
    {
        if (tileRenderer == null)
        {
            tileRenderer = GetComponentInChildren<TileSpriteRenderer>(true);
            if (tileRenderer != null)
            {
                rendererObject = tileRenderer.gameObject;
                AreGraphicsLoaded = true;
            }
        }
    }

    /// <summary>
    /// Rebuilds the renderer for that colour. Without a prefab the renderer in place is kept.
    /// </summary>
    public virtual void UpdateGraphics(int tileColorType)
    {
        if (tile == null)
        {
            tile = GetComponent<AbstractTile>();
        }

        GameObject prefab = GetRendererPrefab(tileColorType);
        if (prefab == null)
        {
            FindPlacedRenderer();
            AreGraphicsLoaded = true;
            return;
        }

        TryDestroyCurrentRenderer(true);

        Transform parent = tile != null && tile.tileModelTransform != null ? tile.tileModelTransform : transform;
        rendererObject = Instantiate(prefab);
        rendererObject.name = prefab.name;
        rendererObject.transform.SetParent(parent, false);
        rendererObject.transform.localPosition = Vector3.zero;
        tileRenderer = rendererObject.GetComponent<TileSpriteRenderer>();
        if (tileRenderer == null)
        {
            tileRenderer = rendererObject.GetComponentInChildren<TileSpriteRenderer>(true);
        }
        if (tileRenderer != null)
        {
            tileRenderer.ownerTile = tile;
        }

        AreGraphicsLoaded = true;
    }

    protected GameObject GetRendererPrefab(int tileColorType)
    {
        if (colorRendererPrefabs != null && tileColorType >= 0 && tileColorType < colorRendererPrefabs.Length &&
            colorRendererPrefabs[tileColorType] != null)
        {
            return colorRendererPrefabs[tileColorType];
        }

        return tileRendererPrefab;
    }

    public TileSpriteRenderer GetRendererComponent()
    {
        return tileRenderer;
    }

    /// <summary>
    /// The tile will go without its destroy renderer.
    /// </summary>
    public void NullifyDestroyRendererPrefab()
    {
        tileDestroyRendererPrefab = null;
    }

    /// <summary>
    /// Removes the renderer object (a copied tile keeps its original's until rebuilt).
    /// </summary>
    public void TryDestroyCurrentRenderer(bool immediate)
    {
        GameObject current = rendererObject;
        if (current == null && tileRenderer != null)
        {
            current = tileRenderer.gameObject;
        }

        if (current != null)
        {
            if (immediate)
            {
                DestroyImmediate(current);
            }
            else
            {
                Destroy(current);
            }
        }

        rendererObject = null;
        tileRenderer = null;
        AreGraphicsLoaded = false;
    }

    /// <summary>
    /// Spawns the destroy renderer where the tile is, in the effects pool; it removes itself after
    /// destroyRendererLifeTime seconds.
    /// </summary>
    public GameObject SpawnDestroyRenderer()
    {
        if (tileDestroyRendererPrefab == null)
        {
            return null;
        }

        Vector3 position = tile != null ? tile.transform.position : transform.position;
        GameObject destroyRenderer = Instantiate(tileDestroyRendererPrefab, position, Quaternion.identity);
        if (Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.fxPool != null)
        {
            destroyRenderer.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool, true);
        }

        TileDestroyEffect destroyEffect = destroyRenderer.GetComponent<TileDestroyEffect>();
        if (destroyEffect != null)
        {
            destroyEffect.ownerTile = tile;
        }

        Destroy(destroyRenderer, destroyRendererLifeTime);
        return destroyRenderer;
    }
}
