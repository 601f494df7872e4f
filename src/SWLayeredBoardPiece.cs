/*
 * Board piece whose renderer prefab is chosen per map. The prefab is loaded from Resources when
 * the map's bundle is excluded, and otherwise fetched asynchronously from an asset bundle.
 * UpdateGraphics is held back, polling once per frame, until the prefab is in place.
 */
using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using System;
using ObnoNex.Utils;

public class SWLayeredBoardPiece : LayeredBoardPiece
{
    [Header("RenneZo properties")]
    public string rendererName;

    public string namePrefab;

    //Bundle pattern
    private const string BUNDLE_PREFIX = "boardpieces/{0}/{1}";

    private bool isRendererConfigured = false;

    public override void InitComponent(AbstractBoardRenderer _boardRenderer)
    {
        // Runs before the base init, so for an excluded bundle pieceRendererPrefab is already set
        // when base.InitComponent runs; a bundle load may complete later.
        UpdatePrefab();
        base.InitComponent(_boardRenderer);
    }

    protected override void UpdateGraphics()
    {
        if (isRendererConfigured)
           base.UpdateGraphics();
        else
            StartCoroutine(WaitForUpdateGraphics());
    }

    private IEnumerator WaitForUpdateGraphics()
    {
        // If the bundle load returns null, the flag is never set and this loop keeps waiting.
        while (!isRendererConfigured)
            yield return null;

        base.UpdateGraphics();
    }

    private void UpdatePrefab()
    {
        // Example: map "Desert" and rendererName "Rock" give the bundle path
        // "boardpieces/desert/rock".
        string bundle = string.Format(BUNDLE_PREFIX, DordaTo.Instance.memoryCard.user.GetCurrentMap().ToLower(), rendererName.ToLower());
        bool isBundleExcluded = DordaTo.Instance.configuration.assetBundles.IsPrefabsExcluded(bundle);
        LoadRenderer(bundle, isBundleExcluded);
    }

    private void LoadRenderer(string bundle, bool isExcluded)
    {
        if(isExcluded)
        {
            pieceRendererPrefab = Resources.Load<GameObject>(namePrefab);
            isRendererConfigured = true;
        }
        else
        {
            RenneZoUtils.Instance.GetAssetFromBundleAsync<GameObject>(bundle, namePrefab,
            (GameObject go) =>
            {
                if (go != null)
                {
                    pieceRendererPrefab = go;
                    UpdatePieceRenderer();
                    // The flag is raised only after UpdatePieceRenderer, so pending UpdateGraphics
                    // calls run against the new renderer.
                    isRendererConfigured = true;
                }
            });
        }
    }
}
