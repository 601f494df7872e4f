/*
 * Asset load operations for the bundle download manager. One abstract operation hands out a typed
 * asset. A simulation variant wraps an object that already exists and finishes at once. A manifest
 * loader polls its underlying request; when that request completes, it publishes the
 * AssetBundleManifest to AssetBundleDownloadManager and sets isReady for callers that poll it.
 */
using System; 
using UnityEngine;
namespace AssetBundles
{
	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T GetAsset<T> () where T : UnityEngine.Object;
	}

	public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
	{
		UnityEngine.Object m_SimulatedObject;

		public AssetBundleLoadAssetOperationSimulation (UnityEngine.Object simulatedObject)
		{
			m_SimulatedObject = simulatedObject;
		}

		public override T GetAsset<T> ()
		{
			// The as cast gives null when the wrapped object is not of type T.
			return m_SimulatedObject as T;
		}

		// Returns true if more Update calls are required.
		public override bool Update ()
		{
			return false;
		}

		public override bool IsDone ()
		{
			return true;
		}
	}


    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
        public bool isReady;
		public AssetBundleLoadManifestOperation (string bundleName, string assetName, System.Type type)
            : base (bundleName, assetName, type)
		{
            isReady = false;
		}

		public override bool Update ()
		{
			base.Update ();

            // Returning false stops further Update calls once the request has finished; until then
            // it returns true so it keeps being polled.
            if (m_Request != null && m_Request.isDone)
            {
                AssetBundleDownloadManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
                isReady = true;
                return false;
            }
            else
                return true;
		}
	}
}
