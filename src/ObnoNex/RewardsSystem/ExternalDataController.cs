/*
 * Holds the startup download work and the file helpers used by the reward data code. InitComponent
 * builds a base address from the app version and platform, initialises the bundle controller
 * against it, hands the same address to the Swrve resource controller, and then flags the data as
 * ready. DownloadFile fetches a URL and reports the result through a callback. The static Load and
 * Save helpers read and write files in a directory, and can encrypt with the single key that every
 * encrypt and decrypt method here shares.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core.Json.Levels;
using JsonFx.Json;
using ObnoNex.AppManager;

namespace ObnoNex.RewardsSystem
{
	[RequireComponent(typeof(SwrveResourcesController))]
    [RequireComponent(typeof(BundlesController))]
    public class ExternalDataController : MonoBehaviour
    {
        #region References
        [Header("References")] public BundlesController              bundlesController;
        public SwrveResourcesController swrveResourcesController;
        #endregion

        #region Serial Var
        #endregion

        #region Public Vars
        public string url { get; private set; }
        public bool  externalDataReady { get; private set; }
        #endregion

        #region Private Vars
        private const string ENCRYPTER_KEY = "ENCRYPTION_KEY_PLACEHOLDER";
        #endregion

        #region Monobehaviour functions
        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor. It fills empty
        /// references from the same GameObject, where RequireComponent keeps both components
        /// present.
        /// </summary>
        private void Reset()
        {
            if (this.bundlesController == null)
            {
                this.bundlesController = this.GetComponent <BundlesController>();
            }

            if (this.swrveResourcesController == null)
            {
                this.swrveResourcesController = this.GetComponent <SwrveResourcesController>();
            }
        }
        #endregion

        #region Public Functions
        public IEnumerator InitComponent()
        {
            CompleteURL();
            // The bundle controller must finish its own setup before online data loads.
            // LoadOnlineData is then started without waiting for it to finish.
            yield return this.StartCoroutine(this.bundlesController.InitComponent(this.url));
            this.StartCoroutine(this.bundlesController.LoadOnlineData());
            this.swrveResourcesController.InitComponent(this.url);
            // This is set once the Swrve controller has only received the address; its data update
            // has not run yet.
            this.externalDataReady = true;
        }

        public IEnumerator WaitForData()
        {
            float timer = 0f;
            // && binds tighter than ||, so the loop waits while a Swrve download runs, or for up
            // to 2.5 seconds while Swrve has not updated, and it stops at once when there is no
            // network. For example, with no download started and no update, it returns after about
            // 2.5 s. Once isDownloading is true, it waits until that clears, whatever the timer
            // says.
            while ((this.swrveResourcesController.isDownloading || timer < 2.5f && !AreControllersUpdated()) && Application.internetReachability != NetworkReachability.NotReachable)
            {
                timer += Time.deltaTime;
                yield return null;
            }
        }

        private bool AreControllersUpdated()
        {
            return this.swrveResourcesController.wasSwrveUpdated;
        }
        #endregion

        #region Private Functions
        private void CompleteURL()
        {
            // The address is the base followed by app version, platform name and Production/. With
            // version 1.4.0 and platform name P, the tail is 1.4.0/P/Production/, and callers
            // append further folders to it.
            url  = "https://storage.example/content/";
            url += string.Format("{0}/{1}/", Application.version, AssetBundles.Utility.GetPlatformName());
            url += "Production/";
        }

        #region Callbacks
        public void ResourcesLoaded()
        {
            // Runs the Swrve update as a coroutine owned by this component.
            StartCoroutine(this.swrveResourcesController.UpdateSwrveData());
        }
        #endregion

        #region Serialization & Deserialization
        public IEnumerator DownloadFile(string url, bool isLocal, Action <byte[], bool> onDonwloadedCallback)
        {
            // Every path calls onDonwloadedCallback exactly once. It passes (bytes, false) on
            // success, and (null, true) for an empty url, for a non-local file with no network, or
            // for a request error. isLocal only skips the reachability check. The callback runs
            // before the coroutine ends, so a caller that yields on it sees the callback's effects
            // right after the yield.
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("[ExternalDataController] DownloadFile(): this url is null or empty");
                onDonwloadedCallback(null, true);
                yield break;
            }
            else if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable && isLocal == false)
            {
                Debug.Log ("No Internet to download file: " + url, Color.yellow, Debug.Priority.HIGH);
                onDonwloadedCallback(null, true);
            }
            else
            {
                Debug.Log ("Downloading file: " + url, Color.yellow, Debug.Priority.HIGH);
                WWW download = new WWW (url);

                yield return download;

                if (download == null)
                {
                    Debug.LogError("[ExternalDataController] DownloadFile(): www is null");
                    onDonwloadedCallback(null, true);
                    yield break;
                }
                if (string.IsNullOrEmpty(download.error) == false)
                {
                    Debug.Log(download.error, Color.red, Debug.Priority.ERROR);
                    onDonwloadedCallback(null, true);
                }
                else
                {
                    onDonwloadedCallback(download.bytes, false);
                }
            }
        }

        public static string LoadDataInPath(string directoryPath, string fileName, bool decrypt = false)
        {
            // directoryPath and fileName are joined without a separator, so the directory must end
            // with one. A missing file is logged and an exception sends a breadcrumb; both return
            // an empty string, which callers cannot tell apart from an empty file.
            if (File.Exists(directoryPath + fileName))
            {
                StreamReader streamReader = new StreamReader(directoryPath + fileName);
                try
                {
                    string reader;
                    if (decrypt)
                    {
                        reader = Encrypter.DecryptStream(streamReader.BaseStream, ENCRYPTER_KEY);
                    }
                    else
                    {
                        reader = streamReader.ReadToEnd();
                    }
                    streamReader.Close();
                    return reader;
                }
                catch (Exception ex)
                {
                    DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[LoadDataInPath] Error loading {0}", fileName));
                    streamReader.Close();
                    return string.Empty;
                }
            }
            else
            {
                Debug.Log("Don't exists the file: " + directoryPath + fileName, Color.red, Debug.Priority.ERROR);
            }

            return string.Empty;
        }

        public static void SaveDataInPath(string directoryPath, string fileName, string data, bool encrypt = false)
        {
            // Creates the directory if needed and overwrites the file. Failures are reported as a
            // breadcrumb and are not rethrown, so callers get no sign that the write failed.
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            StreamWriter streamWriter = new StreamWriter(directoryPath + fileName);
            try
            {
                if (encrypt)
                {
                    Encrypter.EncryptStream(streamWriter.BaseStream, data, ENCRYPTER_KEY);
                }
                else
                {
                    streamWriter.Write(data);
                }
                streamWriter.Close();
            }
            catch (Exception ex)
            {
                DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[SaveDataInPath] Error saving {0}", fileName));
                streamWriter.Close();
            }
        }

        public static void SaveObjectInPath(string directoryPath, string fileName, System.Object obj, bool encrypt = false)
        {
            string json = null;
            // Serializes obj to compact JSON, then stores it through SaveDataInPath with the same
            // encryption flag.
            json = JsonWriter.Serialize(obj);

            SaveDataInPath(directoryPath, fileName, json, encrypt);
        }

        public static string EncryptString(string plainText)
        {
            // Null and empty strings are returned unchanged in both directions, so an empty value
            // round-trips without encryption.
            if (string.IsNullOrEmpty(plainText))
            {
                return plainText;
            }

            return Encrypter.EncryptRijndael(plainText, ENCRYPTER_KEY);
        }

        public static string DecryptString(string encryptedText)
        {
            if (string.IsNullOrEmpty(encryptedText))
            {
                return encryptedText;
            }

            return Encrypter.DecryptRijndael(encryptedText, ENCRYPTER_KEY);
        }

        public static bool IsEncryptedFile(string directoryPath, string fileName)
        {
            // Returns false when the file is missing, the same result as for an unencrypted file.
            if (File.Exists(directoryPath + fileName))
            {
                StreamReader streamReader = new StreamReader(directoryPath + fileName);
                bool isEncrypted = Encrypter.IsEncryptedStream(streamReader.BaseStream);
                streamReader.Close();
                return isEncrypted;
            }
            else
            {
                Debug.Log("Don't exists the file: " + directoryPath + fileName, Color.red, Debug.Priority.ERROR);
            }

            return false;
        }

        public static bool IsEncryptedFileContent(string fileContent)
        {
            return Encrypter.IsEncryptedFileContent(fileContent, ENCRYPTER_KEY);
        }

        private static string SerializeWithPrettyPrint(System.Object obj)
        {
            // Produces the same JSON as SaveObjectInPath but indented; the text is collected in a
            // StringBuilder and returned.
            JsonDataWriter writer = new JsonDataWriter(new JsonWriterSettings() { PrettyPrint = true });
            StringBuilder sb = new StringBuilder();
            TextWriter output = new StringWriter(sb);
            writer.Serialize(output, obj);
            output.Close();
            return sb.ToString();
        }
        #endregion
        #endregion
    }
}
