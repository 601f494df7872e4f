using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    /// <summary>
    /// A load that AssetBundleDownloadManager advances once a frame through Update (true while more
    /// Update calls are needed). As an IEnumerator it can be yielded from a coroutine: it runs until
    /// IsDone. A load whose bundle fails ends at once with Error set.
    /// </summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public string Error { get; protected set; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }

        public bool hasError()
        {
            return !string.IsNullOrEmpty(Error);
        }

        public abstract bool Update();

        public abstract bool IsDone();

        /// <summary>
        /// The Update of a load that waits for its bundle: true while the bundle is loading; once it is loaded, start
        /// makes the load's request (once: started is then true); a bundle that failed sets Error.
        /// </summary>
        protected bool UpdateOnBundle(string bundleName, bool started, Action<AssetBundle> start)
        {
            if (started || hasError())
            {
                return false;
            }
            string error;
            AssetBundle bundle = AssetBundleDownloadManager.GetLoadedAssetBundle(bundleName, out error);
            if (bundle != null)
            {
                start(bundle);
                return false;
            }
            if (error != null)
            {
                Error = error;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Done when the request is, or, before there is one, when the bundle failed.
        /// </summary>
        protected bool IsDoneWith(AsyncOperation request)
        {
            return request == null ? hasError() : request.isDone;
        }
    }

    /// <summary>
    /// Loads one asset of a bundle once the bundle is loaded. GetAsset is null until done, and
    /// null for good when the bundle or the asset is missing.
    /// </summary>
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected Type m_Type;
        protected AssetBundleRequest m_Request = null;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        public override T GetAsset<T>()
        {
            if (m_Request != null && m_Request.isDone)
            {
                return m_Request.asset as T;
            }
            return null;
        }

        public override bool Update()
        {
            return UpdateOnBundle(m_AssetBundleName, m_Request != null, bundle => m_Request = bundle.LoadAssetAsync(m_AssetName, m_Type));
        }

        public override bool IsDone()
        {
            return IsDoneWith(m_Request);
        }
    }

    /// <summary>
    /// Loads a scene once its bundle is loaded.
    /// </summary>
    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        protected string m_AssetBundleName;
        protected string m_LevelName;
        protected bool m_IsAdditive;
        protected AsyncOperation m_Request;

        public AssetBundleLoadLevelOperation(string assetbundleName, string levelName, bool isAdditive)
        {
            m_AssetBundleName = assetbundleName;
            m_LevelName = levelName;
            m_IsAdditive = isAdditive;
        }

        public override bool Update()
        {
            return UpdateOnBundle(m_AssetBundleName, m_Request != null, bundle => m_Request = SceneManager.LoadSceneAsync(m_LevelName, m_IsAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single));
        }

        public override bool IsDone()
        {
            return IsDoneWith(m_Request);
        }
    }
}
