/*
 * Keeps three static tables keyed by bundle name: loaded bundles, the last error of each bundle,
 * and loads still in flight. LoadAssetBundle either answers at once from the loaded table, joins a
 * load already in flight, fails at once for a missing local file, or starts a file or web request.
 * The per-frame Update turns each finished request into a stored bundle or a recorded error
 * through Complete. Asset, level and manifest operations get one update when added and are then
 * polled every frame, after that frame's finished downloads have been stored. The synchronous
 * paths (LoadAsset, OffLineInitialization) go through LoadFromDisk and reach only local files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace AssetBundles
{
    /// <summary>
    /// Loads asset bundles by name from BaseDownloadingURL: a local folder (a plain path or a file://
    /// URL) is read from disk, anything else is downloaded. Loaded bundles are kept by name until
    /// unloaded; a bundle that can not be had (not on this machine, no network) records an error,
    /// which ends the loads waiting for it, and its done callback still fires so that callers move
    /// on. A hidden object of this class advances the downloads and load operations every frame.
    /// </summary>
    public class AssetBundleDownloadManager : MonoBehaviour
    {
        /// <summary>
        /// State of one bundle load in flight: exactly one of fileRequest or webRequest is set,
        /// chosen by LoadAssetBundle from whether the bundle's URL is local.
        /// </summary>
        private class Download
        {
            public AssetBundleCreateRequest fileRequest;
            public UnityWebRequest webRequest;
            public UnityWebRequestAsyncOperation webOperation;
            /// <summary>
            /// Multicast: a second LoadAssetBundle for the same name while this load runs adds its
            /// callbacks here, so every caller is told once when the load ends, whether it worked
            /// or failed.
            /// </summary>
            public Action<string> onDone;
            public Action<string, float> onProgress;
        }

        /// <summary>
        /// Asset name under which the manifest is stored inside the platform's manifest bundle,
        /// used by Initialize and OffLineInitialization.
        /// </summary>
        public const string MANIFEST_ASSET_NAME = "AssetBundleManifest";

        public static event Action<string, string> OnLaunchError;
        public static event Action<string> OnLaunchView;

        /// <summary>
        /// Turned on only by OffLineInitialization when the manifest asset was found in a local
        /// manifest bundle, and turned off by UnloadManifest.
        /// </summary>
        public static bool isLocalManifest = false;

        private static string baseDownloadingURL = string.Empty;
        private static AssetBundleManifest assetBundleManifest = null;
        /// <summary>
        /// Filled by Complete and LoadFromDisk; an entry stays until UnloadAssetBundle removes it.
        /// </summary>
        private static readonly Dictionary<string, AssetBundle> loadedAssetBundles = new Dictionary<string, AssetBundle>();
        /// <summary>
        /// The last failure of a bundle; it hides that bundle from GetLoadedAssetBundle and is
        /// cleared only when LoadAssetBundle starts a new load under the same name.
        /// </summary>
        private static readonly Dictionary<string, string> downloadingErrors = new Dictionary<string, string>();
        /// <summary>
        /// Update removes an entry before calling Complete, and StopDownloads empties the table.
        /// </summary>
        private static readonly Dictionary<string, Download> downloads = new Dictionary<string, Download>();
        /// <summary>
        /// Operations still waiting after their first update; Update polls them every frame.
        /// </summary>
        private static readonly List<AssetBundleLoadOperation> inProgressOperations = new List<AssetBundleLoadOperation>();
        private static AssetBundleDownloadManager runner;

        #region Properties
        public static string BaseDownloadingURL
        {
            get { return baseDownloadingURL; }
            // A null value becomes empty, so UrlOf and LocalPathOf never get null.
            set { baseDownloadingURL = value ?? string.Empty; }
        }

        /// <summary>
        /// Editor-only mode that reads assets straight from the project; never on in a player.
        /// </summary>
        public static bool SimulateAssetBundleInEditor
        {
            get { return false; }
        }

        public static AssetBundleManifest AssetBundleManifestObject
        {
            get { return assetBundleManifest; }
            set { assetBundleManifest = value; }
        }

        private static string ManifestBundleName
        {
            // A null platform name falls back to "Standalone", so the manifest bundle is always
            // looked up under some name.
            get { return Utility.GetPlatformName() ?? "Standalone"; }
        }
        #endregion

        #region Source
        public static void SetSourceAssetBundleDirectory(string relativePath)
        {
            BaseDownloadingURL = Utility.GetStreamingAssetsPath(relativePath);
        }

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            BaseDownloadingURL = absolutePath;
        }

        private static string UrlOf(string assetBundleName)
        {
            string baseUrl = BaseDownloadingURL;
            if (baseUrl.Length > 0 && !baseUrl.EndsWith("/"))
            {
                baseUrl += "/";
            }
            return baseUrl + assetBundleName;
        }

        /// <summary>
        /// The file behind a local URL, or null for a remote one.
        /// </summary>
        private static string LocalPathOf(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return url.Substring("file://".Length);
            }
            // Any other scheme, such as https, counts as remote; a string with no scheme is
            // already a path.
            return url.Contains("://") ? null : url;
        }
        #endregion

        #region Manifest
        /// <summary>
        /// Starts loading the platform's manifest bundle; the operation stores the manifest in
        /// AssetBundleManifestObject when it is done.
        /// </summary>
        public static AssetBundleLoadManifestOperation Initialize()
        {
            string manifestName = ManifestBundleName;
            // The bundle load starts before the operation is added, so a bundle already loaded, or
            // a local file that is missing, is settled by the time AddOperation gives the
            // operation its first update.
            LoadAssetBundle(manifestName, true);
            AssetBundleLoadManifestOperation operation = new AssetBundleLoadManifestOperation(manifestName, MANIFEST_ASSET_NAME, typeof(AssetBundleManifest));
            AddOperation(operation);
            return operation;
        }

        /// <summary>
        /// Without network, the manifest is read from the local copy when there is one.
        /// </summary>
        public static void OffLineInitialization()
        {
            string manifestName = ManifestBundleName;
            // Synchronous and local only: with a remote base URL this finds only a manifest bundle
            // that is already loaded.
            AssetBundle bundle = LoadFromDisk(manifestName);
            if (bundle == null)
            {
                UnityEngine.Debug.LogWarning("[AssetBundles] No local manifest: bundles are not available offline.");
                return;
            }
            assetBundleManifest = bundle.LoadAsset<AssetBundleManifest>(MANIFEST_ASSET_NAME);
            // A bundle that loads but lacks the manifest asset leaves the manifest null and this
            // flag off.
            isLocalManifest = assetBundleManifest != null;
        }

        public static void UnloadManifest(string manifestName)
        {
            if (!string.IsNullOrEmpty(manifestName))
            {
                UnloadAssetBundle(manifestName);
            }
            // The manifest and the flag are cleared even when no name is given and no bundle is
            // unloaded.
            assetBundleManifest = null;
            isLocalManifest = false;
        }
        #endregion

        #region Bundles
        public static AssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            AssetBundle bundle;
            // The error is checked first, so a recorded failure wins over a bundle stored under
            // the same name.
            if (assetBundleName != null && downloadingErrors.TryGetValue(assetBundleName, out error))
            {
                return null;
            }
            error = null;
            if (assetBundleName != null && loadedAssetBundles.TryGetValue(assetBundleName, out bundle) && bundle != null)
            {
                return bundle;
            }
            // Null with a null error means the bundle is not loaded yet, which includes one still
            // in flight.
            return null;
        }

        public static void LoadAssetBundle(string assetBundleName, bool isLoadingAssetBundleManifest, Action<string> onDone = null, Action<string, float> onProgress = null)
        {
            if (string.IsNullOrEmpty(assetBundleName))
            {
                UnityEngine.Debug.LogError("[AssetBundles] An asset bundle without a name can not be loaded.");
                // Returns without calling either callback.
                return;
            }
            string error;
            // A bundle with a recorded error gets null here and falls through to a fresh load, so
            // a failed bundle is tried again on the next request.
            if (GetLoadedAssetBundle(assetBundleName, out error) != null)
            {
                // Already loaded: both callbacks fire before this method returns.
                if (onProgress != null) onProgress(assetBundleName, 1f);
                if (onDone != null) onDone(assetBundleName);
                return;
            }
            Download download;
            if (downloads.TryGetValue(assetBundleName, out download))
            {
                // Joins the running load instead of starting a second request for the same bundle.
                download.onDone += onDone;
                download.onProgress += onProgress;
                return;
            }

            // Clears the old failure so GetLoadedAssetBundle does not report it while the new load
            // runs.
            downloadingErrors.Remove(assetBundleName);
            download = new Download { onDone = onDone, onProgress = onProgress };
            string url = UrlOf(assetBundleName);
            string localPath = LocalPathOf(url);
            if (localPath != null)
            {
                // A missing local file fails at once: the error is recorded, both callbacks fire
                // before returning, and nothing is added to downloads.
                if (!File.Exists(localPath))
                {
                    Fail(assetBundleName, download, string.Format("There is no asset bundle {0} on this machine ({1}).", assetBundleName, localPath));
                    return;
                }
                download.fileRequest = AssetBundle.LoadFromFileAsync(localPath);
            }
            else
            {
                download.webRequest = UnityWebRequest.Get(url);
                download.webOperation = download.webRequest.SendWebRequest();
            }
            // Added only once a request was started; EnsureRunner makes sure an Update exists to
            // poll it.
            downloads.Add(assetBundleName, download);
            EnsureRunner();
        }

        /// <summary>
        /// Same as LoadAssetBundle; kept apart for the first download of a bundle.
        /// </summary>
        public static void LoadAssetBundleFirstTime(string assetBundleName, bool isLoadingAssetBundleManifest, Action<string> onDone = null, Action<string, float> onProgress = null)
        {
            LoadAssetBundle(assetBundleName, isLoadingAssetBundleManifest, onDone, onProgress);
        }

        public static void UnloadAssetBundle(string assetBundleName)
        {
            AssetBundle bundle;
            if (assetBundleName != null && loadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                if (bundle != null)
                {
                    // Unload(false) frees the bundle but leaves assets already loaded from it
                    // alive.
                    bundle.Unload(false);
                }
                // Loads in flight and recorded errors under this name are left as they are.
                loadedAssetBundles.Remove(assetBundleName);
            }
        }

        public static void UnloadAssetBundleFirstTime(string assetBundleName)
        {
            UnloadAssetBundle(assetBundleName);
        }

        /// <summary>
        /// Drops every download in flight; their callbacks are not called.
        /// </summary>
        public static void StopDownloads()
        {
            foreach (Download download in downloads.Values)
            {
                if (download.webRequest != null)
                {
                    // Only web requests are aborted; a file load keeps running, but its entry is
                    // dropped below, so its result is never stored.
                    download.webRequest.Abort();
                    download.webRequest.Dispose();
                }
            }
            // Operations already in inProgressOperations stay and keep being polled.
            downloads.Clear();
        }

        private static AssetBundle LoadFromDisk(string assetBundleName)
        {
            string error;
            AssetBundle bundle = GetLoadedAssetBundle(assetBundleName, out error);
            if (bundle != null)
            {
                return bundle;
            }
            string localPath = LocalPathOf(UrlOf(assetBundleName));
            // Remote URLs and missing files give null without recording an error.
            if (localPath == null || !File.Exists(localPath))
            {
                return null;
            }
            bundle = AssetBundle.LoadFromFile(localPath);
            if (bundle != null)
            {
                // Stored so later LoadAssetBundle calls answer at once from the loaded table.
                loadedAssetBundles[assetBundleName] = bundle;
            }
            return bundle;
        }

        private static void Fail(string assetBundleName, Download download, string error)
        {
            downloadingErrors[assetBundleName] = error;
            UnityEngine.Debug.LogWarning("[AssetBundles] " + error);
            Finish(assetBundleName, download);
        }

        private static void Finish(string assetBundleName, Download download)
        {
            // Progress is reported as 1 before onDone, on success and failure alike.
            if (download.onProgress != null) download.onProgress(assetBundleName, 1f);
            if (download.onDone != null) download.onDone(assetBundleName);
        }
        #endregion

        #region Assets and levels
        /// <summary>
        /// Synchronous load from a bundle that is loaded or on this machine; null otherwise.
        /// </summary>
        public static UnityEngine.Object LoadAsset(string assetBundleName, string assetName, Type type, Action<string, float> onProgress = null)
        {
            AssetBundle bundle = LoadFromDisk(assetBundleName);
            // Progress is reported as 1 even when the bundle turns out to be unavailable.
            if (onProgress != null) onProgress(assetBundleName, 1f);
            if (bundle == null)
            {
                UnityEngine.Debug.LogWarning(string.Format("[AssetBundles] {0} can not be loaded: the bundle {1} is not available.", assetName, assetBundleName));
                return null;
            }
            return bundle.LoadAsset(assetName, type);
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type, Action<string, float> onProgress = null)
        {
            // No onDone is passed; the operation's end is found through its own updates in
            // AddOperation and Update.
            LoadAssetBundle(assetBundleName, false, null, onProgress);
            AssetBundleLoadAssetOperation operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);
            AddOperation(operation);
            return operation;
        }

        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive, Action<string, float> onProgress = null)
        {
            LoadAssetBundle(assetBundleName, false, null, onProgress);
            AssetBundleLoadOperation operation = new AssetBundleLoadLevelOperation(assetBundleName, levelName, isAdditive);
            AddOperation(operation);
            return operation;
        }

        private static void AddOperation(AssetBundleLoadOperation operation)
        {
            EnsureRunner();
            // A bundle already at hand (or already failed) lets the operation start in this frame.
            if (!HasEnded(operation))
            {
                inProgressOperations.Add(operation);
            }
        }

        /// <summary>
        /// One update of the operation; true when it needs no more.
        /// </summary>
        private static bool HasEnded(AssetBundleLoadOperation operation)
        {
            // True from Update asks for more frames; false ends the operation only when IsDone is
            // also true, so one that is neither keeps being polled, while an error ends it at
            // once.
            bool more = operation.Update();
            return (!more && operation.IsDone()) || operation.hasError();
        }
        #endregion

        #region Messages for the game
        public static void LaunchError(string errorType, string message)
        {
            UnityEngine.Debug.LogWarning(string.Format("[AssetBundles] {0}: {1}", errorType, message));
            // Raised after logging; with no subscriber only the warning remains.
            if (OnLaunchError != null) OnLaunchError(errorType, message);
        }

        /// <summary>
        /// Asks the game to show the download view for a bundle it needs.
        /// </summary>
        public static void LaunchView(string assetBundleName)
        {
            if (OnLaunchView != null) OnLaunchView(assetBundleName);
        }
        #endregion

        #region Frames
        private static void EnsureRunner()
        {
            // Unity's null check is also true after the holder was destroyed, so a new runner is
            // made then.
            if (runner == null)
            {
                GameObject holder = new GameObject("AssetBundleDownloadManager");
                // Kept across scene loads, so downloads and level loads keep being polled while
                // scenes change.
                DontDestroyOnLoad(holder);
                runner = holder.AddComponent<AssetBundleDownloadManager>();
            }
        }

        private void Update()
        {
            // Finished names are gathered first and handled after the loop, since removing from
            // downloads, or callbacks starting new loads, while enumerating it would throw.
            List<string> finished = null;
            foreach (KeyValuePair<string, Download> pair in downloads)
            {
                Download download = pair.Value;
                AsyncOperation request = download.fileRequest != null ? (AsyncOperation)download.fileRequest : download.webOperation;
                // Progress is reported every frame, including the frame in which the request ends.
                if (download.onProgress != null) download.onProgress(pair.Key, request.progress);
                if (request.isDone)
                {
                    if (finished == null) finished = new List<string>();
                    finished.Add(pair.Key);
                }
            }
            if (finished != null)
            {
                foreach (string assetBundleName in finished)
                {
                    Download download = downloads[assetBundleName];
                    // Removed before Complete, so a callback asking for the same bundle finds it
                    // loaded, or failed and retried, rather than still in flight.
                    downloads.Remove(assetBundleName);
                    Complete(assetBundleName, download);
                }
            }

            // Polled after this frame's downloads were stored, and backwards so RemoveAt does not
            // skip the next entry.
            for (int i = inProgressOperations.Count - 1; i >= 0; i--)
            {
                if (HasEnded(inProgressOperations[i]))
                {
                    inProgressOperations.RemoveAt(i);
                }
            }
        }

        private static void Complete(string assetBundleName, Download download)
        {
            AssetBundle bundle = null;
            string error = null;
            if (download.fileRequest != null)
            {
                bundle = download.fileRequest.assetBundle;
                // The file load yields a null bundle when the file can not be read as a bundle.
                if (bundle == null) error = "The asset bundle " + assetBundleName + " could not be read.";
            }
            else
            {
                if (!string.IsNullOrEmpty(download.webRequest.error))
                {
                    error = string.Format("Failed downloading bundle {0} from {1}: {2}", assetBundleName, download.webRequest.url, download.webRequest.error);
                }
                else
                {
                    // The whole response is held in memory and turned into a bundle here.
                    bundle = AssetBundle.LoadFromMemory(download.webRequest.downloadHandler.data);
                    if (bundle == null) error = "The asset bundle " + assetBundleName + " downloaded is not valid.";
                }
                // Disposed on both paths, after its data and error were read.
                download.webRequest.Dispose();
            }
            if (error != null)
            {
                Fail(assetBundleName, download, error);
                return;
            }
            // Stored before Finish, so onDone callbacks can already get the bundle through
            // GetLoadedAssetBundle.
            loadedAssetBundles[assetBundleName] = bundle;
            Finish(assetBundleName, download);
        }
        #endregion
    }
}
