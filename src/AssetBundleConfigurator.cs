/*
 * Exposes one AssetsBundleJson value as a public configurator field.
 */
using UnityEngine;
using Core.Json;

public class AssetBundleConfigurator : AbstractConfigurator
{
    /// <summary>
    /// Unity draws 5 pixels of Inspector space above this field.
    /// </summary>
    [Space(5)]
    public AssetsBundleJson assetsBundles;
}
