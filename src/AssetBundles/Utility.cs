/*
 * Builds the platform-specific location of asset bundles under StreamingAssets and maps the
 * running platform to the folder name used for bundle builds. It also holds fixed paths for the
 * JSON and localization resources.
 */
using UnityEngine;
using System.IO;

namespace AssetBundles
{
	public class Utility
	{
		public const string AssetBundlesOutputPath = "../Builds/AssetBundles";

        public static string GetStreamingAssetsPath(string relativePath)
		{
			if (Application.isEditor)
                return "file://" + Application.streamingAssetsPath + relativePath + GetPlatformName();
			else if (Application.isWebPlayer)
                return System.IO.Path.GetDirectoryName(Application.absoluteURL).Replace("\\", "/") + "/StreamingAssets";
			else if (Application.isMobilePlatform || Application.isConsolePlatform)
            {
                return System.IO.Path.Combine(Application.streamingAssetsPath, GetPlatformName());
            }
            else // For standalone player.
				return "file://" + Application.streamingAssetsPath;
		}

        public static string GetPlatformName()
		{
			return GetPlatformForAssetBundles(Application.platform);
		}

		private static string GetPlatformForAssetBundles(RuntimePlatform platform)
		{
			switch (platform)
			{
				case RuntimePlatform.Android:
					return "Android";
				case RuntimePlatform.IPhonePlayer:
					return "iOS";
				case RuntimePlatform.WebGLPlayer:
					return "WebGL";
				case RuntimePlatform.WindowsPlayer:
					return "Windows";
				case RuntimePlatform.OSXPlayer:
					return "OSX";
				// Any platform not listed, including the editor's own runtime platforms, yields
				// null; concatenating null adds nothing to a string.
				default:
					return null;
			}
		}

		/// <summary>
		/// Both paths are built from Application.dataPath when the class is first used, so in the
		/// editor they point under the project's Assets folder.
		/// </summary>
		public static string JSonFilesPath = Application.dataPath + "/Resources/Json/";
		public static string LocalizationFilesPath = Application.dataPath + "/Resources/Localization/";
	}
}
