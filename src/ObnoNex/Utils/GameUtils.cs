using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using UnityEngine;

namespace ObnoNex.Utils
{
    /// <summary>
    /// Helpers shared by StarWarsUtils and RenneZoUtils: typed JSON reads, assets from bundles,
    /// delayed calls, layer cameras, input and time locks. Delayed calls run as coroutines of this
    /// object; the ones tied to an owner are dropped when the owner is destroyed.
    /// </summary>
    public abstract class GameUtils<T> : Singleton<T> where T : MonoBehaviour
    {
        private readonly Dictionary<int, Camera> layerCameras = new Dictionary<int, Camera>();
        private readonly Dictionary<KeyValuePair<MonoBehaviour, Action>, Coroutine> invokes = new Dictionary<KeyValuePair<MonoBehaviour, Action>, Coroutine>();
        private int timeStops = 0;
        private float savedTimeScale = 1f;

        #region Json
        public static TValue TryGetValue<TValue>(IDictionary<string, object> dictionary, string key, TValue defaultValue = default(TValue))
        {
            return dictionary.TryGetValue<TValue>(key, defaultValue);
        }
        #endregion

        #region Bundles
        /// <summary>
        /// Coroutine that loads the asset from its bundle and hands it to the callback (null when the
        /// bundle or the asset is not available).
        /// </summary>
        public IEnumerator WaitGetAssetFromBundleAsync<TAsset>(string bundle, string assetName, Action<TAsset> callback) where TAsset : UnityEngine.Object
        {
            return Singleton<GalsaTec>.Instance.LoadAssetAsync<TAsset>(bundle, assetName, callback);
        }

        public void GetAssetFromBundleAsync<TAsset>(string bundle, string assetName, Action<TAsset> callback) where TAsset : UnityEngine.Object
        {
            StartCoroutine(WaitGetAssetFromBundleAsync<TAsset>(bundle, assetName, callback));
        }

        public TAsset GetAssetFromBundleSync<TAsset>(string bundle, string assetName) where TAsset : UnityEngine.Object
        {
            return Singleton<GalsaTec>.Instance.LoadAsset<TAsset>(bundle, assetName);
        }
        #endregion

        #region Delayed calls
        public Coroutine DoAfterSeconds(float seconds, Action action)
        {
            return StartCoroutine(AfterSeconds(null, seconds, false, action));
        }

        /// <summary>
        /// As DoAfterSeconds, but nothing happens if the owner has been destroyed meanwhile.
        /// </summary>
        public Coroutine SafeDoAfterSeconds(MonoBehaviour owner, float seconds, Action action)
        {
            return StartCoroutine(AfterSeconds(owner, seconds, false, action));
        }

        public Coroutine DoAfterFrames(int frames, Action action)
        {
            return StartCoroutine(AfterFrames(frames, action));
        }

        /// <summary>
        /// Calls the owner's action once after time seconds (real time when ignoreTimeScale); a
        /// pending call of the same action for the same owner is replaced.
        /// </summary>
        public void Invoke(MonoBehaviour owner, Action action, float time, bool ignoreTimeScale)
        {
            CancelInvoke(owner, action);
            KeyValuePair<MonoBehaviour, Action> key = new KeyValuePair<MonoBehaviour, Action>(owner, action);
            invokes[key] = StartCoroutine(InvokeRoutine(key, time, -1f, ignoreTimeScale));
        }

        public void InvokeRepeating(MonoBehaviour owner, Action action, float time, float repeatRate)
        {
            CancelInvoke(owner, action);
            KeyValuePair<MonoBehaviour, Action> key = new KeyValuePair<MonoBehaviour, Action>(owner, action);
            invokes[key] = StartCoroutine(InvokeRoutine(key, time, repeatRate, false));
        }

        public void CancelInvoke(MonoBehaviour owner, Action action)
        {
            KeyValuePair<MonoBehaviour, Action> key = new KeyValuePair<MonoBehaviour, Action>(owner, action);
            Coroutine routine;
            if (invokes.TryGetValue(key, out routine))
            {
                invokes.Remove(key);
                if (routine != null)
                {
                    StopCoroutine(routine);
                }
            }
        }

        private IEnumerator AfterSeconds(MonoBehaviour owner, float seconds, bool ignoreTimeScale, Action action)
        {
            bool owned = owner != null;
            yield return Wait(seconds, ignoreTimeScale);
            if (owned && owner == null)
            {
                yield break;
            }
            if (action != null)
            {
                action();
            }
        }

        private IEnumerator AfterFrames(int frames, Action action)
        {
            for (int i = 0; i < frames; i++)
            {
                yield return null;
            }
            if (action != null)
            {
                action();
            }
        }

        private IEnumerator InvokeRoutine(KeyValuePair<MonoBehaviour, Action> key, float time, float repeatRate, bool ignoreTimeScale)
        {
            yield return Wait(time, ignoreTimeScale);
            while (key.Key != null)
            {
                key.Value();
                if (repeatRate < 0f)
                {
                    break;
                }
                yield return Wait(repeatRate, ignoreTimeScale);
            }
            invokes.Remove(key);
        }

        private static object Wait(float seconds, bool ignoreTimeScale)
        {
            return ignoreTimeScale ? (object)new WaitForSecondsRealtime(seconds) : new WaitForSeconds(seconds);
        }
        #endregion

        #region Layers and cameras
        /// <summary>
        /// The camera that renders a layer: the camera object placed on that layer (the deepest one
        /// when there are several). When there is none and create is set, a camera is added for it,
        /// drawn over the others.
        /// </summary>
        public Camera GetCameraLayer(int layer, bool create = true)
        {
            Camera camera;
            if (layerCameras.TryGetValue(layer, out camera) && camera != null)
            {
                return camera;
            }
            camera = null;
            float topDepth = float.MinValue;
            foreach (Camera candidate in FindObjectsOfType<Camera>())
            {
                topDepth = Mathf.Max(topDepth, candidate.depth);
                if (candidate.gameObject.layer == layer && (camera == null || candidate.depth > camera.depth))
                {
                    camera = candidate;
                }
            }
            if (camera == null && create)
            {
                GameObject holder = new GameObject("Camera " + LayerMask.LayerToName(layer));
                holder.layer = layer;
                camera = holder.AddComponent<Camera>();
                camera.depth = topDepth == float.MinValue ? 0f : topDepth + 1f;
            }
            if (camera != null)
            {
                layerCameras[layer] = camera;
            }
            return camera;
        }

        public void ChangeLayerToChildren(Transform root, int layer)
        {
            if (root != null)
            {
                root.gameObject.SetLayerRecursively(layer);
            }
        }

        /// <summary>
        /// Moves the object to another layer so that it keeps its place on screen: its viewport
        /// position through the old layer's camera becomes the same viewport position, at the same
        /// distance, through the new layer's camera.
        /// </summary>
        public void ChangeLayerInSameViewportPosition(GameObject target, int layer)
        {
            Camera from = GetCameraLayer(target.layer, false);
            Camera to = GetCameraLayer(layer, false);
            if (from != null && to != null && from != to)
            {
                Vector3 viewport = from.WorldToViewportPoint(target.transform.position);
                target.transform.position = to.ViewportToWorldPoint(viewport);
            }
            target.SetLayerRecursively(layer);
        }

        public GameObject InstantiateAndSetAsChild(GameObject prefab, Transform parent, string name = null, bool resetTransform = false)
        {
            GameObject instance = Instantiate(prefab);
            instance.transform.SetParent(parent, false);
            if (resetTransform)
            {
                instance.transform.localPosition = Vector3.zero;
                instance.transform.localRotation = Quaternion.identity;
                instance.transform.localScale = Vector3.one;
            }
            if (name != null)
            {
                instance.name = name;
            }
            return instance;
        }
        #endregion

        #region Input and time
        /// <summary>
        /// Stops the board taking moves; with lockEventSystem the UI stops taking touches as well.
        /// </summary>
        public void LockInput(bool lockEventSystem = true)
        {
            if (Singleton<Match3Manager>.IsInstanceValid)
            {
                Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);
            }
            if (lockEventSystem && Singleton<BlackBoard>.IsInstanceValid)
            {
                Singleton<BlackBoard>.Instance.LockEventSystem();
            }
        }

        public void UnlockInput(bool unlockEventSystem = true)
        {
            if (Singleton<Match3Manager>.IsInstanceValid)
            {
                Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);
            }
            if (unlockEventSystem && Singleton<BlackBoard>.IsInstanceValid)
            {
                Singleton<BlackBoard>.Instance.UnlockEventSystem();
            }
        }

        /// <summary>
        /// Pauses game time; calls nest, and the first one keeps the time scale that the matching
        /// last ResumeTime puts back.
        /// </summary>
        public void SaveAndStopTime()
        {
            if (timeStops == 0)
            {
                savedTimeScale = Time.timeScale;
            }
            timeStops++;
            Time.timeScale = 0f;
        }

        public void ResumeTime()
        {
            if (timeStops == 0)
            {
                return;
            }
            timeStops--;
            if (timeStops == 0)
            {
                Time.timeScale = savedTimeScale;
            }
        }

        /// <summary>
        /// Runs the action when the player has a life to play (or unlimited lives); otherwise
        /// opens the store for more lives and the action is not run.
        /// </summary>
        public void ExecuteIfHasLives(Action action)
        {
            DordaTo dordaTo = Singleton<DordaTo>.Instance;
            if (dordaTo.healthController.IsInfiniteLivesActive || dordaTo.healthController.GetLivesLeft() > 0)
            {
                action();
            }
            else
            {
                dordaTo.paymentsManager.ShowVirtualStore("MoreLives");
            }
        }
        #endregion

        #region Text
        /// <summary>
        /// "hh:mm:ss", with the days in front ("2d 03:04:05") from one day up. Negative is zero.
        /// </summary>
        public string GetPromotionStringFromSeconds(int seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(Mathf.Max(0, seconds));
            string clock = string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
            return time.Days > 0 ? string.Format("{0}d {1}", time.Days, clock) : clock;
        }

        /// <summary>
        /// The time left until the given moment (by the game's unbiased clock), as
        /// GetPromotionStringFromSeconds writes it.
        /// </summary>
        public string GetStringFromTime(DateTime endTime)
        {
            return GetPromotionStringFromSeconds((int)(endTime - UnbiasedTime.Instance.Now()).TotalSeconds);
        }

        /// <summary>
        /// A period in its largest whole units: 90 gives "1h 30m", 1440 gives "1d", 45 gives "45m".
        /// </summary>
        public string GetPeriodStringFromMinutes(int minutes)
        {
            TimeSpan period = TimeSpan.FromMinutes(Mathf.Max(0, minutes));
            List<string> parts = new List<string>();
            if (period.Days > 0) parts.Add(period.Days + "d");
            if (period.Hours > 0) parts.Add(period.Hours + "h");
            if (period.Minutes > 0 || parts.Count == 0) parts.Add(period.Minutes + "m");
            return string.Join(" ", parts.ToArray());
        }
        #endregion

        #region Lists
        /// <summary>
        /// Shuffles the list in place (with the engine's random numbers) and returns it.
        /// </summary>
        public List<TItem> ShuffleList<TItem>(List<TItem> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                TItem swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
            return list;
        }
        #endregion
    }
}
