/*
 * Singleton front end over AssetBundleDownloadManager: it sets the bundle source, loads the
 * manifest, loads bundles, scenes and assets, and keeps a cache of loaded assets. The downloading
 * flag and assetBundleToDownload record the load in progress, so the sequential bundle chain in
 * OnDownloadDone does not unload a bundle still in use. Pause, Resume and Stop act on that chain's
 * list and index. LoadAssetAsync stores a placeholder while a load is running so that concurrent
 * requests for the same asset wait instead of loading it again. The cache is emptied on every
 * scene load.
 */
using AssetBundles;
using ElmeNex.Core.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

public class GalsaTec : Singleton<GalsaTec>
{
    public static bool SimulateAssetBundleInEditor
    {
        get { return AssetBundleDownloadManager.SimulateAssetBundleInEditor; }
    }

    /// <summary>
    /// A value of -1 means no chain is running; otherwise it indexes assetBundlesToDownload.
    /// </summary>
    private int assetBundleDownloadingIndex = -1;

    /// <summary>
    /// The key is the bundle name followed by the asset name; a value equal to emptyObject marks a
    /// load in progress.
    /// </summary>
    private Dictionary<string, UnityEngine.Object> dictionaryOfLoadedAssets = new Dictionary<string, UnityEngine.Object>();

    public bool Downloading
    {
        get { return downloading; }
    }

    private bool downloading = false;

    /// <summary>
    /// Bundle used by the level or asset load in progress; OnDownloadDone does not unload a
    /// finished bundle with this name.
    /// </summary>
    private string assetBundleToDownload;

    private string[] assetBundlesToDownload;

    private System.Action callbackDownloadAssetBundles;

    public IEnumerator Initialize(string BundleURL, bool isInternal = false, System.Action<bool> callback = null)
    {
        float timer = 0f;
        if(isInternal)
        {
            AssetBundleDownloadManager.SetSourceAssetBundleDirectory(BundleURL);
        }
        else
        {
            AssetBundleDownloadManager.SetSourceAssetBundleURL(BundleURL);
        }

        // Without a network connection the manager is set up offline and the callback gets false.
        bool hasInternet = Application.internetReachability != NetworkReachability.NotReachable;

        if (hasInternet)
        {
            // A manifest loaded locally is discarded first so the downloaded one replaces it.
            if (AssetBundleDownloadManager.isLocalManifest)
                AssetBundleDownloadManager.UnloadManifest(Utility.GetPlatformName());

            // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
            var request = AssetBundleDownloadManager.Initialize();
            if (request != null)
            {
                StartCoroutine(request);

                // Polls for up to 8 seconds of frame time. The callback gets true only if the
                // request finished without error before the timeout, e.g. ready after 2.5 s gives
                // true, but still not ready at 8 s gives false. When Initialize returns null, the
                // callback is not called.
                while (!request.isReady && timer < 8f)
                {
                    timer += Time.deltaTime;
                    yield return null;
                }

                if (callback != null)
                    callback(request.hasError() == true ? false : timer >= 8f ? false : true);
            }
        }
        else
        {
            AssetBundleDownloadManager.OffLineInitialization();
            if (callback != null)
                callback(false);
        }
    }

    public bool ManifestDownloaded
    {
        get { return AssetBundleDownloadManager.AssetBundleManifestObject != null; }
    }

    public IEnumerator LoadAssetBundlesIfNeeded(string[] assetBundles, System.Action<string> callback = null, System.Action<string,float> progressCallback = null)
    {
        // This local flag shadows the field, so these loads leave the Downloading property
        // unchanged. It makes the loop wait for each bundle's completion callback before starting
        // the next, so bundles load one at a time.
        bool downloading = false;
        foreach (string assetbundle in assetBundles)
        {
            downloading = true;
            AssetBundleDownloadManager.LoadAssetBundle(assetbundle, false, (assetbundleDone) =>
            {
                // Each bundle is unloaded as soon as it completes, before the caller's callback
                // runs.
                AssetBundleDownloadManager.UnloadAssetBundle(assetbundleDone);
                if (callback != null)
                    callback(assetbundleDone);
                downloading = false; 
            },
            progressCallback);

            while (downloading)
            {
                yield return null;
            }
        }
    }

    public void LoadAssetBundlesIfNeeded(string assetBundle, System.Action<string> callback = null, System.Action<string,float> progressCallback= null)
    {
        // Returns at once; completion is reported only through the callback, after the bundle has
        // been unloaded.
        AssetBundleDownloadManager.LoadAssetBundleFirstTime(assetBundle, false, (assetbundleDone) =>
        {
            AssetBundleDownloadManager.UnloadAssetBundleFirstTime(assetbundleDone);
            if (callback != null)
                callback(assetbundleDone);
        
        },
            progressCallback);
    }

    private void OnDownloadDone(string assetBundleName)
    {
        // The bundle that just finished is unloaded unless the current level or asset load is
        // using it.
        string previousAssetBundle = assetBundlesToDownload[assetBundleDownloadingIndex];
        if (assetBundleToDownload != previousAssetBundle)
        {
            AssetBundleDownloadManager.UnloadAssetBundle(previousAssetBundle);
        }

        // Starts the next name with this method as its callback. After the last one, the state
        // resets to no chain, and the completion callback fires once and is cleared.
        assetBundleDownloadingIndex++;
        if (assetBundleDownloadingIndex < assetBundlesToDownload.Length)
        {
            AssetBundleDownloadManager.LoadAssetBundle(assetBundlesToDownload[assetBundleDownloadingIndex], false, OnDownloadDone);
        }
        else
        {
            assetBundlesToDownload = null;
            assetBundleDownloadingIndex = -1;
            if (callbackDownloadAssetBundles != null)
            {
                callbackDownloadAssetBundles();
                callbackDownloadAssetBundles = null;
            }
            downloading = false;
        }
    }

    public void StopDownloads()
    {
        AssetBundleDownloadManager.StopDownloads();
        assetBundlesToDownload = null;
        assetBundleDownloadingIndex = -1;
        callbackDownloadAssetBundles = null;
        downloading = false;
    }

    public void PauseDownloads()
    {
        // Unlike StopDownloads, this keeps the list and index so ResumeDownloads can restart the
        // bundle that was interrupted.
        AssetBundleDownloadManager.StopDownloads();
        downloading = false;
    }

    public void ResumeDownloads()
    {
        // Restarts only when nothing is downloading and the index still points inside the list.
        if (!downloading && assetBundlesToDownload != null && assetBundleDownloadingIndex >= 0 && assetBundleDownloadingIndex < assetBundlesToDownload.Length)
        {
            AssetBundleDownloadManager.LoadAssetBundle(assetBundlesToDownload[assetBundleDownloadingIndex], false, OnDownloadDone);
            downloading = true;
        }
    }

    public IEnumerator LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive, System.Action<string,float> progressCallback = null, System.Action callback = null)
    {
        assetBundleToDownload = assetBundleName;

        downloading = true;
        AssetBundleLoadOperation request = AssetBundleDownloadManager.LoadLevelAsync(assetBundleName, levelName, isAdditive, progressCallback);
        // A null request ends the coroutine without calling the callback.
        if (request == null)
        {
            assetBundleToDownload = null;
            downloading = false;
            yield break;
        }
        yield return StartCoroutine(request);

        assetBundleToDownload = null;
        downloading = false;

        if (callback != null)
            callback();
    }

    public T LoadAsset<T>(string assetBundleName, string assetName,System.Action<string,float> progressCallback = null) where T : UnityEngine.Object
    {
        assetBundleToDownload = assetBundleName;

        downloading = true;
        // The load is synchronous, so downloading is true only for the duration of this call.
        T asset = AssetBundleDownloadManager.LoadAsset(assetBundleName, assetName, typeof(T), progressCallback) as T;

        assetBundleToDownload = null;
        downloading = false;

        return asset;
    }

    private UnityEngine.Object emptyObject;

    public IEnumerator LoadAssetAsync<T>(string assetBundleName, string assetName,System.Action<T> onDonwloadedCallback,System.Action<string,float> progressCallback = null) where T : UnityEngine.Object
    {
        // One shared placeholder whose instance ID marks cache entries that are still loading.
        if (emptyObject == null)
            emptyObject = new ScriptableObject();

        float timer = 0;
        float timeOut = 3f;

        if (DebugController.IsInstanceValid == true && DebugController.Instance.ShowLogs("Bundles") == true)
            Debug.Log("[Requesting Asset] " + assetName + " from " + assetBundleName + " bundle", Color.white, Debug.Priority.Medium);

        // E.g. bundle "ui" and asset "icon" give the key "uiicon".
        string dictionaryKey = assetBundleName + assetName;

        assetBundleToDownload = assetBundleName;

        UnityEngine.Object asset = null;

        bool isInDictionary = dictionaryOfLoadedAssets.TryGetValue(dictionaryKey, out asset);

        // Unity's null check is also true for destroyed objects, so a cached asset destroyed since
        // it was stored is dropped and loaded again.
        if (isInDictionary && asset == null)
        {
            dictionaryOfLoadedAssets.Remove(dictionaryKey);
            isInDictionary = false;
        }

        // Another call is loading this asset: wait one frame at a time until the placeholder is
        // replaced. After 3 s, or if the entry turns null, the entry is dropped and the asset is
        // loaded here instead.
        while (isInDictionary && asset.GetInstanceID() == emptyObject.GetInstanceID())
        {
            yield return null;

            isInDictionary = dictionaryOfLoadedAssets.TryGetValue(dictionaryKey, out asset);

            timer += Time.deltaTime;

            // Something is wrong the asset is not there
            if (timer > timeOut || (isInDictionary && asset == null))
            {
                dictionaryOfLoadedAssets.Remove(dictionaryKey); // Try again
                isInDictionary = false;
            }

        }

        timer = 0;

        if (isInDictionary)
        {
            if (DebugController.IsInstanceValid == true && DebugController.Instance.ShowLogs("Bundles") == true)
                Debug.Log("[Bundle] Asset " + assetName + " from " + assetBundleName + " is cached" , Color.magenta, Debug.Priority.Low);

            onDonwloadedCallback((T)asset);            
        }
        else
        {           
            // The placeholder reserves the key so later callers wait instead of starting the same
            // load.
            dictionaryOfLoadedAssets.Add(dictionaryKey, emptyObject);

            downloading = true;
            AssetBundleLoadAssetOperation request = AssetBundleDownloadManager.LoadAssetAsync(assetBundleName, assetName, typeof(T), progressCallback);

            // A null request means the asset could not be found, and the callback gets null.
            if (request == null)
            {
                downloading = false;

                Debug.LogError(" Asset " + assetName + " in " + assetBundleName + " doesn't exist");

                if (onDonwloadedCallback != null)
                    onDonwloadedCallback(null);

                yield break;
            }

            yield return StartCoroutine(request);

            assetBundleToDownload = null;
            downloading = false;

            asset = request.GetAsset<T>();

            // The indexer replaces the placeholder, or re-adds the key if a scene load cleared the
            // cache in the meantime, so waiting callers pick up the asset.
            dictionaryOfLoadedAssets[dictionaryKey] = asset;

            onDonwloadedCallback((T)asset);
        }
    }

    #region SceneManagement Methods
    void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    /// <summary>
    /// Every scene load empties the cache, including placeholders of loads still running; those
    /// loads put their asset back when they finish.
    /// </summary>
    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
       
        ClearDictionaryOfLoadedAssets();
    }


    public void ClearDictionaryOfLoadedAssets()
    {
        dictionaryOfLoadedAssets.Clear();
    }

    #endregion
}
