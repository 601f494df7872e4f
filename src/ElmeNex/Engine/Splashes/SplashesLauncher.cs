using System;
using System.Collections;
using AssetBundles;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ElmeNex.Engine.Splashes
{
    /// <summary>
    /// Start of the splash scene: shows the splashes for splashesDuration seconds, then loads the
    /// next level. A level that ships in a bundle (bundleName) is loaded from it; when that bundle
    /// can not be loaded, alternativeScene (a scene of the build) is loaded instead. The static
    /// events mark the start and the end of the splashes. The splashes start once the game has
    /// booted: the start's analytics step and the logos loaded at the end of the boot need it.
    /// </summary>
    public class SplashesLauncher : MonoBehaviour
    {
        public static event Action OnStartSplashes;
        public static event Action OnFinishSplashes;

        public float splashesDuration = 3f;
        public string nextLevelName;
        public string bundleName;
        public string alternativeScene;

        private IEnumerator Start()
        {
            yield return new WaitUntil(() => DordaTo.isReady);
            if (OnStartSplashes != null) OnStartSplashes();

            yield return new WaitForSeconds(splashesDuration);

            if (OnFinishSplashes != null) OnFinishSplashes();

            if (!string.IsNullOrEmpty(bundleName))
            {
                AssetBundleLoadOperation request = AssetBundleDownloadManager.LoadLevelAsync(bundleName, nextLevelName, false);
                yield return request;
                if (!request.hasError())
                {
                    yield break;
                }
                UnityEngine.Debug.LogWarning(string.Format("[SplashesLauncher] {0} is not available from {1}; loading {2}.", nextLevelName, bundleName, alternativeScene));
            }

            string scene = string.IsNullOrEmpty(bundleName) || string.IsNullOrEmpty(alternativeScene) ? nextLevelName : alternativeScene;
            SceneManager.LoadSceneAsync(scene);
        }
    }
}
