/*
 * Tile graphics controller that can swap its renderer and destroy-effect prefabs for versions tied
 * to the current map. When either option is on, Awake builds the prefab names, adding a special
 * tile's variant when haveVariant is set, and UpdatePrefab loads them from Resources or from an
 * asset bundle. Two flags record when each prefab is ready, and UpdateGraphics defers the base
 * update in a coroutine until both are set. Glow calls are forwarded to an SWGlowEffectsController
 * on the renderer when allowGlow is on.
 */
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Utils;
using UnityEngine;

public class SWTileGraphicController : TileGraphicController
{
    [Header("SW Settings")]
    public bool allowGlow = false;
    
    [Header("SW Multi Chapter Settings")] 
    public bool haveVariant;
    public bool allowChapterRenderer;
    public string rendererName;
    public string namePrefab;

    [Space(5)] 
    public bool allowChapterDestroyEffect;
    public string destroyPrefab;
        
    /// <summary>
    /// Fetched in Start only when allowGlow is set and a renderer exists; glow calls do nothing
    /// while it is null.
    /// </summary>
    private SWGlowEffectsController _glowEffectsController;
    
    /// <summary>
    /// Both flags must be true before WaitForUpdateGraphics lets the base update run.
    /// </summary>
    private bool isRendererConfigured = false;
    private bool isDestroyConfigured = false;

    private string completeNamePrefab, completeDestroyPrefab;

    /// <summary>
    /// Filled with the lowercased current map and rendererName: map "Forest" with rendererName
    /// "Box" gives "tiles/forest/box".
    /// </summary>
    private const string BUNDLE_PREFIX = "tiles/{0}/{1}"; 
    
    protected override void Awake()
    {
        base.Awake();

        if (allowChapterRenderer || allowChapterDestroyEffect)
        {
            completeNamePrefab = namePrefab;
            completeDestroyPrefab = destroyPrefab;

            // The variant is appended as text to both prefab names, so each variant loads its own
            // assets; it is registered with SWGame only when sceneManager reports the game loaded.
            if (haveVariant && tile is SpecialTile)
            {
                if (Singleton<DordaTo>.Instance.sceneManager.IsGameLoaded)
                {
                    Singleton<SWGame>.Instance.AddVariant(tile.tileType, (tile as SpecialTile).variant);
                }

                completeNamePrefab += (tile as SpecialTile).variant;
                completeDestroyPrefab += (tile as SpecialTile).variant;
            }
            
            UpdatePrefab();
        }
    }

    public override void Start()
    {
        base.Start();
        if ((tileRenderer != null) && allowGlow)
        {
            this._glowEffectsController = tileRenderer.GetComponent<SWGlowEffectsController>();
        }
    }

    /// <summary>
    /// Does nothing until Start has found a glow controller; direction defaults to RIGHT.
    /// </summary>
    public void ActivateGlow(SWGlowEffectType type, SWGlowEffectDirection direction = SWGlowEffectDirection.RIGHT)
    {
        if ((this._glowEffectsController != null) && allowGlow)
        {
            this._glowEffectsController.ActivateGlow(type, direction);
        }
    }

    public void DeactivateGlow()
    {
        if ((this._glowEffectsController != null) && allowGlow)
        {
            this._glowEffectsController.DeactivateGlow();
        }
    }

    private void UpdatePrefab()
    {      
        string bundle = string.Format(BUNDLE_PREFIX, Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap().ToLower(), rendererName.ToLower());     
        // Excluded bundles are loaded synchronously from Resources; others go through the
        // asynchronous bundle loader.
        bool isExcluded = Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(bundle);
                        
        if (allowChapterRenderer)
        {
            LoadRenderer(bundle, isExcluded);
        }
        else
        {
            // A disabled option counts as configured at once, so the wait depends only on the
            // enabled prefabs.
            isRendererConfigured = true;
        }
        
        if (allowChapterDestroyEffect)
        {
            LoadDestroy(bundle, isExcluded);
        }
        else
        {
            isDestroyConfigured = true;
        }
    }

    private void LoadRenderer(string bundle, bool isExcluded)
    {
        if (isExcluded)
        {
            tileRendererPrefab = Resources.Load<GameObject>(completeNamePrefab);
            isRendererConfigured = true;
        }
        else
        {
            Singleton<RenneZoUtils>.Instance.GetAssetFromBundleAsync<GameObject>(bundle, completeNamePrefab, (go) =>
            {          
                // The flag is set only when an object arrives; with null it stays false and
                // WaitForUpdateGraphics keeps yielding.
                if (go != null)
                {
                    tileRendererPrefab = go;
                    isRendererConfigured = true;
                }
            });
        }
    }

    private void LoadDestroy(string bundle, bool isExcluded)
    {
        if (isExcluded)
        {
            tileDestroyRendererPrefab = Resources.Load<GameObject>(completeDestroyPrefab);
            isDestroyConfigured = true;
        }
        else
        {
            Singleton<RenneZoUtils>.Instance.GetAssetFromBundleAsync<GameObject>(bundle, completeDestroyPrefab, (go) =>
            {          
                // As in LoadRenderer, a null result leaves isDestroyConfigured false.
                if (go != null)
                {
                    tileDestroyRendererPrefab = go;
                    isDestroyConfigured = true;
                }
            });
        }
    }

    public override void UpdateGraphics(int tileColorType)
    {
        // With neither option on, Awake skips UpdatePrefab and the flags stay false, so this path
        // must bypass the wait.
        if (!allowChapterRenderer && !allowChapterDestroyEffect)
        {
            base.UpdateGraphics(tileColorType);
        }
        else
        {
            StartCoroutine(WaitForUpdateGraphics(tileColorType));
        }
    }
    
    IEnumerator WaitForUpdateGraphics(int tileColorType)
    {
        // Polls once per frame, since the bundle callbacks may arrive in any later frame.
        while (!isRendererConfigured || !isDestroyConfigured)
        {
            yield return null;
        }

        base.UpdateGraphics(tileColorType);
    }    
}
