/*
 * Loads each entry of actorLoadInfo in list order, one at a time. An entry comes from an asset
 * bundle through RenneZoUtils, or from Resources when the configuration excludes that bundle's
 * character. Each loaded prefab is instantiated at this object's pose, optionally moved under its
 * sceneParent, and announced with its proxy through the static and per-instance actor-loaded
 * events. After every entry has been handled, AllActorsLoaded turns true and OnAllActorsLoaded
 * fires; SceneDirector waits on this before it runs its timeline.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;


/// <summary>
/// Script para cargar bundles de actores durante una la transiciónentre mapas.
/// </summary>
public class CinematicActorsLoader : MonoBehaviour
{
    /// <summary>
    /// Processed in list order; the next entry starts only after the previous entry's callback has
    /// run.
    /// </summary>
    public List<ActorLoadInfo> actorLoadInfo;

    /// <summary>
    /// Becomes true once, after the last entry has been handled; with an empty list it turns true
    /// during Start.
    /// </summary>
    bool allActorsLoaded = false;
    public bool AllActorsLoaded
    {
        get { return allActorsLoaded; }

    }

    /// <summary>
    /// Static, so it hears actors from every loader in the scene; it is raised only when an
    /// instance exists, just before the per-instance event.
    /// </summary>
    public static System.Action<CinematicActorProxy, GameObject> OnActorLoadedStatic = null;
    public System.Action<CinematicActorProxy, GameObject> onActorLoaded = null;
    public System.Action OnAllActorsLoaded = null;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        bool canContinue = true;
        foreach (var loadInfo in actorLoadInfo)
        {
            // Cleared before each load; only the callback handed to LoadBundle sets it back to
            // true.
            canContinue = false;

            yield return StartCoroutine(LoadBundle(loadInfo, () =>
                    {

                        canContinue = true;
                    }));

            // Every load path runs the callback, even when no asset is found, so this loop
            // moves on to the next entry.
            while (!canContinue)
            {
                yield return null;
            }
        }

        allActorsLoaded = true;
        if (OnAllActorsLoaded != null) OnAllActorsLoaded();
    }

    /// <summary>
    /// The bundle name is lowercased for both the exclusion check and the lookup, so a bundle
    /// entered as "Hero_A" is checked and fetched as "hero_a".
    /// </summary>
    IEnumerator LoadBundle(ActorLoadInfo loadInfo, Action callback)
    {
        GameObject instance = null;
        if (loadInfo == null)
        {
            Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum("CinematicActorsLoader : loadInfo is null");
        }
        if (loadInfo.bundle == null)
        {
            Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum("EventLevelButton : loadInfo.bundle is null");
        }
        if (loadInfo.prefabName == null)
        {
            Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum("EventLevelButton : loadInfo.prefabName is null");
        }
        if (!Singleton<DordaTo>.Instance.configuration.assetBundles.IsCharacterExcluded(loadInfo.bundle.ToLower()))
        {
            yield return StartCoroutine(Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync(loadInfo.bundle.ToLower(), loadInfo.prefabName, (GameObject obj) =>
            {

                // Comprobar si ya está cargado
                if (obj != null)
                {
                    // Instanciar objeto
                    instance = Instantiate<GameObject>(obj, transform.position, transform.rotation);
                    CreateInstance(loadInfo, instance, callback);
                }
                else
                {
                    // A missing bundle asset still runs the callback so Start advances to the next
                    // entry; no actor events fire for it.
                    Debug.LogError("Actor " + loadInfo.prefabName + " doesn't loaded from " + loadInfo.bundle);
                    if (callback != null) callback();
                }

            }));
        }
        else
        {
            // A missing Resources prefab gives null; the instance then stays null and
            // CreateInstance still runs the callback.
            GameObject prefab = Resources.Load(loadInfo.prefabName) as GameObject;
            if (prefab != null) instance = Instantiate<GameObject>(prefab, transform.position, transform.rotation);
            CreateInstance(loadInfo, instance, callback);
        }
    }

    /// <summary>
    /// Final step for both load paths; it runs the callback in every branch, and that is what
    /// releases the wait in Start.
    /// </summary>
    void CreateInstance(ActorLoadInfo loadInfo, GameObject instance, Action callback)
    {
        if (instance != null)
        {
            // Unity appends "(Clone)" to instantiated copies, so "Knight(Clone)" becomes "Knight".
            instance.name = instance.name.Replace("(Clone)", string.Empty);

            // SceneParent?
            if (loadInfo.sceneParent != null)
            {
                instance.transform.SetParent(loadInfo.sceneParent);
                Singleton<RenneZoUtils>.Instance.ChangeLayerToChildren(instance.transform, loadInfo.sceneParent.gameObject.layer);
                // After reparenting, the local transform is reset so the actor sits at the
                // parent's origin with unit scale, whatever pose it was spawned with.
                instance.transform.localScale = Vector3.one;
                instance.transform.localPosition = Vector3.zero;
                instance.transform.localRotation = Quaternion.identity;
            }
            else
            {
                // Without a parent the actor keeps the loader's world position and rotation; the
                // events below still fire.
                Debug.LogWarning("[MapActorsLoader " + name + "]: Not defined SceneParent for actor " + loadInfo.prefabName);
            }

            // Lanzar evento
            if (OnActorLoadedStatic != null) OnActorLoadedStatic(loadInfo.proxy, instance);
            if (onActorLoaded != null) onActorLoaded(loadInfo.proxy, instance);

        }
        else
        {
            Debug.LogError("Actor " + loadInfo.prefabName + " doesn't loaded");
        }

        // Callback
        if (callback != null) callback();
    }

    [Serializable]
    public class ActorLoadInfo
    {
        public string bundle;
        /// <summary>
        /// Used as the asset name inside the bundle and as the Resources path when the bundle is
        /// excluded.
        /// </summary>
        public string prefabName;
        public Transform sceneParent;
        public CinematicActorProxy proxy;
    }
}
