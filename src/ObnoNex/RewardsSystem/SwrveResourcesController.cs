/*
 * Turns Swrve user resources into local configuration. UpdateSwrveData walks every resource, drops
 * any whose minVersion/maxVersion range excludes the app version, and sorts each remaining
 * attribute by the resource's item_class into JSON file lists, FTUE archive lists, promotion
 * settings or plain values. It then runs the JSON, FTUE and promotion loaders in that order; each
 * downloads files from the base address and feeds them to UpdateData or to the promotion
 * configuration. Finally it applies the plain values, saves the configuration and levels
 * encrypted, and sets wasSwrveUpdated. InitComponent must run first, since the url is only set
 * there.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using JsonFx.Json;
using ObnoNex.AppManager;
using SwrveUnity.ResourceManager;
using Core.Json;

namespace ObnoNex.RewardsSystem
{
    public class SwrveResourcesController : MonoBehaviour
    {
        #region Structures

        /// <summary>
        /// One attribute of a resource. For json resources the key names a configuration section
        /// and the value is a file name; for ftue the value is an archive name; for promotions the
        /// key is a field name and the value its setting.
        /// </summary>
        public class SwrveResourceAttribute
        {
            public string key;
            public string value;

            public SwrveResourceAttribute(string key, string value)
            {
                this.key = key;
                this.value = value;
            }
        }

        #endregion
        #region Serial Var
        #endregion

        #region Public Var
        /// <summary>
        /// wasSwrveUpdated becomes true only at the end of a full UpdateSwrveData run and is never
        /// set back to false here. isDownloading stays true for the duration of that run.
        /// </summary>
        public bool wasSwrveUpdated { get; private set; }
        public bool isDownloading { get; private set; }
        #endregion

        #region Private Var
        private string                  url;
        private const string            UID_SWRVE               = "uid";
        private const string            NAME_SWRVE              = "name";
        private const string            DESCRIPTION_SWRVE       = "description";
        private const string            THUMBNAIL_SWRVE         = "thumbnail";
        private const string            ITEM_CLASS_SWRVE        = "item_class";
        /// <summary>
        /// Appended to a uid to form the PlayerPrefs key under which LoadFtueResources compares
        /// versions.
        /// </summary>
        private const string            SWRVE_POSTFIX           = "_SWRVE";

        private const string            MIN_VERSION_KEY         = "minVersion";
        private const string            MAX_VERSION_KEY         = "maxVersion";
        private const string            GROUP_KEY               = "group";
        private const string            FILE_VERSION_KEY        = "version.txt";

        private List <SwrvePromotionJson> promotions;
        #endregion

        #region MonoBehaviour Functions
        #endregion

        #region Public Functions
        public void InitComponent(string url)
        {
            this.url = url;
            this.promotions = new List <SwrvePromotionJson>();
        }

        public IEnumerator UpdateSwrveData()
        {
            Debug.Log ("Updating Srwve", Color.green, Debug.Priority.HIGH);
            isDownloading                                                                     = true;
            SwrveSDK SDK                                                                      = DordaTo.Instance.analyticsController.analyticsManager.analyticsSwerve.SDK;

            // item_class and uid carry over between the inner loop passes of one resource and are
            // cleared after each resource, so they always describe the resource being read.
            string                                                               item_class   = string.Empty;
            string                                                               uid          = string.Empty;
            int                                                                  fileVersion  = 0;
            Dictionary <string, List <SwrveResourceAttribute>> jsonResources    = new Dictionary <string, List <SwrveResourceAttribute>>();
            Dictionary <string, List <SwrveResourceAttribute>> ftueResources    = new Dictionary <string, List <SwrveResourceAttribute>>();
            Dictionary <string, List <SwrveResourceAttribute>> promotionResources = new Dictionary <string, List <SwrveResourceAttribute>>();
            Dictionary <string, string>                                          valueResources             = new Dictionary <string, string>();

            Version version = new Version(Application.version);

            foreach (KeyValuePair <string, SwrveResource> item in SDK.ResourceManager.UserResources)
            {
                try
                {
                    // The version checks sit inside the attribute loop but break out of it. On the
                    // first pass, a resource without minVersion, below minVersion or above
                    // maxVersion is therefore skipped entirely, before uid is set. For example,
                    // app version 1.2.0 against minVersion 1.3 compares as -1 and the resource is
                    // dropped. maxVersion is only read when minVersion exists.
                    for (int i = 0; i < item.Value.Attributes.Count; i++)
                    {
                        if (item.Value.Attributes.ContainsKey(MIN_VERSION_KEY))
                        {
                            if (version.CompareTo(new Version(item.Value.Attributes[MIN_VERSION_KEY])) == -1)
                            {
                                break;
                            }

                            if (item.Value.Attributes.ContainsKey(MAX_VERSION_KEY))
                            {
                                if (version.CompareTo(new Version(item.Value.Attributes[MAX_VERSION_KEY])) == 1)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            break;
                        }

                        // item_class and uid are looked up by key on the first pass, so both are
                        // known before any attribute is routed, whatever the attribute order.
                        if (item.Value.Attributes.ContainsKey(ITEM_CLASS_SWRVE) && item_class == string.Empty)
                        {
                            item_class = item.Value.Attributes[ITEM_CLASS_SWRVE];
                        }
                        if (item.Value.Attributes.ContainsKey(UID_SWRVE) && uid == string.Empty)
                        {
                            uid = item.Value.Attributes[UID_SWRVE];
                        }

                        // Keys and Values are both read at index i of the same collection, so
                        // together they form one attribute. Metadata keys are then dropped by
                        // MustIgnoretKey.
                        string                      key   = item.Value.Attributes.Keys.ElementAt(i);
                        string                      value = item.Value.Attributes.Values.ElementAt(i);
                        if (MustIgnoretKey(key))
                        {
                            continue;
                        }

                        // json and ftue group file names per uid, and promotion groups settings
                        // per uid. value writes to a flat map, where a later resource overwrites
                        // an earlier one with the same key. Any other class is only logged.
                        if (item_class != null)
                        {
                            if (item_class == "json")
                            {
                                AddResource(jsonResources, key, value, uid);
                            }
                            else if (item_class == "value")
                            {
                                if (!valueResources.ContainsKey(key))
                                {
                                    valueResources.Add(key, value);
                                }
                                else
                                {
                                    valueResources[key] = value;
                                }
                            }
                            else if (item_class == "ftue")
                            {
                                AddResource(ftueResources, key, value, uid);
                            }
                            else if (item_class == "promotion")
                            {
                                AddResource(promotionResources, key, value, uid);
                            }
                        }

                        Debug.Log("\tUpdated from Swrve (UID: " + uid + " , " + item_class + "), Attribute: " + item.Value.Attributes.Keys.ElementAt(i) + "   Value: " + item.Value.Attributes.Values.ElementAt(i), Color.cyan, Debug.Priority.LOW);

                    }
                }
                catch (System.Exception e)
                {
                    // An exception, such as an unparsable version string, abandons the rest of
                    // this resource. Clearing uid means nothing is written to PlayerPrefs for it.
                    Debug.LogError (e);
                    item_class      = string.Empty;
                    uid             = string.Empty;
                    fileVersion     = 0;
                }

                // fileVersion is never assigned from any attribute, so this stores 0 under the uid.
                // Promotions are skipped, since that key holds their downloaded version.
                if (uid != string.Empty)
                {
                    if (item_class != "promotion")
                    {
                        PlayerPrefs.SetInt(uid, fileVersion);
                        PlayerPrefs.Save();
                    }

                    uid             = string.Empty;
                    fileVersion     = 0;
                }
                                      
                item_class = string.Empty;
            }
            // The loaders run one after another, and each finishes before the next starts. The
            // configuration and levels they update are saved below, so the saves include every
            // change.
            yield return StartCoroutine(this.LoadJsonResources(jsonResources));
            yield return StartCoroutine(this.LoadFtueResources(ftueResources));
            yield return this.LoadPromotionsResources(promotionResources);

            // Plain values are applied only after all file loaders have run.
            DordaTo.Instance.configuration.UpdateValues(valueResources);

            if (!System.IO.Directory.Exists(DordaTo.JSON_PERSISTENT_FULL_PATH))
            {
                System.IO.Directory.CreateDirectory(DordaTo.JSON_PERSISTENT_FULL_PATH);
            }

            // Both files go to the persistent JSON folder, encrypted with the shared key.
            ExternalDataController.SaveObjectInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, "Configuration.json",  DordaTo.Instance.configuration.GetDataConfiguration, true);
            ExternalDataController.SaveObjectInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, "Levels.json", DordaTo.Instance.gameLevels, true);

            wasSwrveUpdated = true;
            isDownloading = false;

            DordaTo.Instance.CheckTimeAntiCheating();
        }

        #endregion

        #region Private Functions
        private void AddResource(Dictionary <string, List <SwrveResourceAttribute>> dictionary, string key, string value, string uid)
        {
            // Creates the list for a uid on first use and then appends to it, so attributes keep
            // their source order within each uid.
            if (!dictionary.ContainsKey (uid))
            {
                dictionary.Add (uid, new List <SwrveResourceAttribute> ());
            }

            dictionary[uid].Add (new SwrveResourceAttribute (key, value));
        }

        private bool MustIgnoretKey(string key)
        {
            // True for metadata keys (identity, display fields, item class, version range, version
            // file and group), which never reach a resource list or the value map.
            if (key == UID_SWRVE || key == NAME_SWRVE || key == DESCRIPTION_SWRVE || key == ITEM_CLASS_SWRVE || key == THUMBNAIL_SWRVE)
            {
                return true;
            }
            else if (key == MIN_VERSION_KEY || key == MAX_VERSION_KEY || key == FILE_VERSION_KEY || key == GROUP_KEY)
            {
                return true;
            }

            return false;
        }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // Both paths are made absolute and the base gets a trailing separator before an
            // ordinal prefix test. So base /data/a accepts /data/a/x but rejects /data/ab/x and
            // /data/a/../b. An empty base means the current directory.
            string fullBase = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!fullBase.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !fullBase.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
            {
                fullBase += System.IO.Path.DirectorySeparatorChar;
            }
            string fullPath = System.IO.Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
        }

        #region Update Files
        private IEnumerator LoadJsonResources(Dictionary <string, List <SwrveResourceAttribute>> jsonAttributes)
        {
            // For each uid, downloads every listed file, one at a time, from url/Swrve/uid/ into
            // the same layout under the temp folder. It then reads each file back and applies it
            // with the attribute key lowercased. A uid or file name that resolves outside the temp
            // folder is logged and skipped. For example, key Settings with value settings.json
            // fetches url + Swrve/uid/settings.json and calls UpdateData with key settings.
            string                       data        = string.Empty;
            string                       uid         = string.Empty;
            string                       externalPath = string.Empty;
            string                       internalPath = string.Empty;
            List <SwrveResourceAttribute> attributes;
            int                          version     = -1;

            foreach (KeyValuePair <string, List <SwrveResourceAttribute>> resource in jsonAttributes)
            {
                uid = resource.Key;
                attributes = resource.Value;

                version = -1;
                externalPath = string.Format("{0}{1}{2}/", this.url, "Swrve/", uid);
                internalPath = string.Format("{0}{1}{2}/", AppManager.DordaTo.TEMP_PERSISTENT_FULL_PATH, "Swrve/", uid);

                if (!IsInsideFolder(AppManager.DordaTo.TEMP_PERSISTENT_FULL_PATH, internalPath))
                {
                    Debug.LogError("[SwrveResourcesController] LoadJsonResources(): invalid resource uid " + uid);
                    continue;
                }

                if (!System.IO.Directory.Exists(internalPath))
                {
                    System.IO.Directory.CreateDirectory(internalPath);
                }

                for (int i = 0; i < attributes.Count; i++)
                {
                    if (!IsInsideFolder(internalPath, internalPath + attributes[i].value))
                    {
                        Debug.LogError("[SwrveResourcesController] LoadJsonResources(): invalid file name " + attributes[i].value);
                        continue;
                    }
                    // The callback runs inside DownloadFile before this yield returns, so i and
                    // attributes still refer to the current entry when the lambda reads them. A
                    // failed download writes nothing.
                    yield return this.StartCoroutine(AppManager.DordaTo.Instance.externalDataController.DownloadFile(externalPath + attributes[i].value, false, (bytes, error) => 
                    {
                        if (!error)
                        {
                            System.IO.File.WriteAllBytes (internalPath + attributes[i].value, bytes);
                            // The file is read back without decryption, so the downloaded bytes
                            // must be plain text.
                            data = ExternalDataController.LoadDataInPath(internalPath, attributes[i].value);
                            this.UpdateData(data, attributes[i].key.ToLower());

                            Debug.Log("Updated: " + uid);
                        }
                    }));
                }
            }
        }

        private IEnumerator LoadFtueResources(Dictionary <string, List <SwrveResourceAttribute>> ftueAttributes)
        {
            // Works like LoadJsonResources, but each downloaded file is a zip that is extracted
            // into the uid folder. After all downloads, every .json file at the top level of that
            // folder is applied, with its name lowercased and .json removed, so FTUEData.json
            // becomes key ftuedata. Files left in the folder by earlier runs are applied again.
            string                       data        = string.Empty;
            string                       uid         = string.Empty;
            string                       externalPath = string.Empty;
            string                       internalPath = string.Empty;
            List <SwrveResourceAttribute> attributes;
            int                          version     = -1;

            foreach (KeyValuePair <string, List <SwrveResourceAttribute>> resource in ftueAttributes)
            {
                uid = resource.Key;
                attributes = resource.Value;

                version = -1;
                externalPath = string.Format("{0}{1}{2}/", this.url, "Swrve/", uid);
                internalPath = string.Format("{0}/{1}/{2}/", AppManager.DordaTo.TEMP_PERSISTENT_FULL_PATH, "Swrve/", uid);

                if (!IsInsideFolder(AppManager.DordaTo.TEMP_PERSISTENT_FULL_PATH, internalPath))
                {
                    Debug.LogError("[SwrveResourcesController] LoadFtueResources(): invalid resource uid " + uid);
                    continue;
                }

                if (!System.IO.Directory.Exists(internalPath))
                {
                    System.IO.Directory.CreateDirectory(internalPath);
                }

                for (int i = 0; i < attributes.Count; i++)
                {
                    if (!IsInsideFolder(internalPath, internalPath + attributes[i].value))
                    {
                        Debug.LogError("[SwrveResourcesController] LoadFtueResources(): invalid file name " + attributes[i].value);
                        continue;
                    }
                    yield return this.StartCoroutine(AppManager.DordaTo.Instance.externalDataController.DownloadFile(externalPath + attributes[i].value, false, (bytes, error) => 
                    {
                        if (!error)
                        {
                            System.IO.File.WriteAllBytes (internalPath + attributes[i].value, bytes);
                            // Extraction writes into internalPath, the same folder that is scanned
                            // for .json files below.
                            ZipUtility.ExtractZipFile(internalPath + attributes[i].value, null, internalPath);
                        }
                    }));
                }

                System.IO.DirectoryInfo         directory   = new System.IO.DirectoryInfo(internalPath);
                // GetFiles with only a pattern does not search subfolders, so JSON inside folders
                // of the archive is not applied.
                System.IO.FileInfo[]            files       = directory.GetFiles("*.json");
                foreach (System.IO.FileInfo item in files)
                {
                    data = ExternalDataController.LoadDataInPath(internalPath, item.Name);
                    this.UpdateData(data, item.Name.ToLower().Replace(".json", string.Empty));
                }

                if (version > PlayerPrefs.GetInt(uid + SWRVE_POSTFIX, 0))
                {
                    PlayerPrefs.SetInt(uid + SWRVE_POSTFIX, version);
                    PlayerPrefs.Save();
                }
            }
        }

        private IEnumerator LoadPromotionsResources(Dictionary <string, List <SwrveResourceAttribute>> promotionAttributes)
        {
            // For each promotion uid, collects its version, from and to times, promotion file name
            // and hoursToNextShow. It downloads the file only if the current unbiased time lies
            // strictly between from and to and the version is above the one stored under the uid
            // in PlayerPrefs. At the end, every promotion held in the configuration, new or
            // earlier, is passed to the promotions controller.
            int                          version         = 0;
            string                       promotionName   = string.Empty;
            string                       data            = string.Empty;
            string                       externalPath    = string.Empty;
            SwrvePromotionJson          promotion;

            string fromTimeData = string.Empty;
            string toTimeData = string.Empty;
            int hoursToNextShow = 0;

            foreach(KeyValuePair <string, List <SwrveResourceAttribute>> promotionAttribute in promotionAttributes)
            {
                version = 0;
                hoursToNextShow = 0;
                promotionName = string.Empty;
                fromTimeData = string.Empty;
                toTimeData = string.Empty;

                for (int i = 0; i < promotionAttribute.Value.Count; i++)
                {
                    switch (promotionAttribute.Value [i].key)
                    {
                        case "version":
                            // int.Parse throws on a non-numeric version, and likewise on a
                            // non-numeric hoursToNextShow below.
                            version = int.Parse(promotionAttribute.Value [i].value);
                            break;
                        case "from":
                            fromTimeData = promotionAttribute.Value [i].value;
                            break;
                        case "to":
                            toTimeData = promotionAttribute.Value [i].value;
                            break;
                        case "promotion":
                            promotionName = promotionAttribute.Value [i].value;
                            break;
                        case "hoursToNextShow":
                            hoursToNextShow = int.Parse (promotionAttribute.Value [i].value);
                            break;
                    }
                }

                DateTime fromTime;
                // A missing or unparsable date leaves DateTime.MinValue. For the to time, that
                // makes Now < toTime false, so the promotion is skipped.
                DateTime.TryParse(fromTimeData, out fromTime);
                DateTime toTime;
                DateTime.TryParse(toTimeData, out toTime);

                // A promotion without a version attribute keeps version 0, which is never above
                // the stored default of 0, so it is never downloaded. With a stored 2 and version
                // 3, it downloads.
                if (UnbiasedTime.Instance.Now() > fromTime && UnbiasedTime.Instance.Now() < toTime && PlayerPrefs.GetInt(promotionAttribute.Key, 0) < version)
                {
                    if (!IsInsideFolder(AppManager.DordaTo.TEMP_PERSISTENT_FULL_PATH, AppManager.DordaTo.TEMP_PERSISTENT_FULL_PATH + promotionName))
                    {
                        Debug.LogError("[SwrveResourcesController] LoadPromotionsResources(): invalid promotion name " + promotionName);
                        continue;
                    }
                    externalPath = string.Format("{0}{1}{2}/", this.url, "Promotion/", promotionAttribute.Key);

                    yield return this.StartCoroutine(AppManager.DordaTo.Instance.externalDataController.DownloadFile(externalPath + promotionName, false, (bytes, error) => 
                    {
                        if (!error)
                        {
                            // The version is stored only after a successful download, so a failed
                            // download is retried on the next update.
                            PlayerPrefs.SetInt(promotionAttribute.Key, version);
                            PlayerPrefs.Save();
                            if (!System.IO.Directory.Exists(AppManager.DordaTo.TEMP_PERSISTENT_FULL_PATH))
                            {
                                System.IO.Directory.CreateDirectory(AppManager.DordaTo.TEMP_PERSISTENT_FULL_PATH);
                            }

                            System.IO.File.WriteAllBytes (AppManager.DordaTo.TEMP_PERSISTENT_FULL_PATH + promotionName, bytes);
                            data = ExternalDataController.LoadDataInPath(AppManager.DordaTo.TEMP_PERSISTENT_FULL_PATH, promotionName);
                            promotion = JsonReader.Deserialize <SwrvePromotionJson>(data);
                            if (promotion != null)
                            {
                                // The Swrve values replace the downloaded JSON's own time and
                                // hoursToNextShow; time must hold at least two entries.
                                promotion.time[0] = fromTimeData;
                                promotion.time[1] = toTimeData;
                                promotion.hoursToNextShow = hoursToNextShow;
                                AppManager.DordaTo.Instance.configuration.swrvePromotionConf.AddPromotion (promotion);
                            }
                        }
                    }));
                }
            }

            AppManager.DordaTo.Instance.promotionsController.AddPromotions (AppManager.DordaTo.Instance.configuration.swrvePromotionConf.GetPromotions ());
        }

        private DateTime GetTime (string dateTime)
        {
            // Expects year/month/day, a space, then hour:minute, and sets seconds to 0. Missing
            // parts or non-numeric fields throw.
            string[] split = dateTime.Split (' ') [0].Split ('/');
            string[] split2 = dateTime.Split (' ') [1].Split (':');

            DateTime time = new DateTime (int.Parse (split [0]), int.Parse (split [1]), int.Parse (split [2]), int.Parse (split2 [0]), int.Parse (split2 [1]), 0);

            return time;
        }

        /// <summary>
        /// Keys are compared in lowercase, because callers lowercase them. Unknown keys are
        /// ignored.
        /// </summary>
        private void UpdateData(string data, string key)
        {
            DataConf confController = AppManager.DordaTo.Instance.configuration;

            // Each key deserializes the text into a typed section of the configuration. For
            // missions and events, the text is also written encrypted to its own persistent file.
            switch (key)
            {
                case "settings":
                    confController.SetSettings(JsonReader.Deserialize <SettingsDataJson>(data));
                    break;
                case "initialdata":
                    confController.SetInitial(JsonReader.Deserialize <InitialDataJson>(data));
                    break;
                case "itemsdata":
                    confController.SetItems(JsonReader.Deserialize <ItemsDataJson>(data));
                    break;
                case "storedata":
                    confController.SetStore(JsonReader.Deserialize<StoreDataJson>(data));
                    break;
                case "analyticsdata":
                    confController.SetAnalytics(JsonReader.Deserialize<AnalyticsDataJson>(data));
                    break;
                case "ftuedata":
                    confController.SetFTUE(JsonReader.Deserialize <FTUEJson>(data));
                    break;
                case "tutorialsdata":
                    confController.SetTutorials(JsonReader.Deserialize <TutorialsDataJson>(data));
                    break;
                case "characterdata":
                    confController.SetCharacters(JsonReader.Deserialize<CharactersJson>(data));
                    break;
            case "missions":
                // Missions are only stored, encrypted; they are not applied to the configuration
                // here.
                ExternalDataController.SaveDataInPath (DordaTo.MISSIONS_PERSISTENT_FULL_PATH, "Missions.json", data, true);
                    break;
            case "levels":
                // Levels and events are parsed untyped, without a target class.
                object levels = JsonFx.Json.JsonReader.Deserialize(data);
                DordaTo.Instance.SetGameLevels(levels);
                break;
            case "events":
                object eve = JsonFx.Json.JsonReader.Deserialize(data);
                // Chapter names Intro and Forest give the file name Intro_Forest.json, which is
                // written encrypted to the events folder before the event levels are set.
                List<string> chapterName = Core.Json.Levels.LevelDataController.GetChaptersName(eve);
                // The name is formatted from the chapter names in the list.
                ExternalDataController.SaveDataInPath(DordaTo.EVENTS_PERSISTENT_FULL_PATH, string.Format("{0}{1}", string.Join("_", chapterName.ToArray()), ".json"), data, true);
                DordaTo.Instance.SetEventLevels(eve);
                break;
            case "mapnodessettings":
                // These two keys use deserializers on configuration objects instead of JsonReader.
                confController.SetMapNodeSettings(confController.progression.DeserializeNodesFromJson(data)) ;
                break;
            case "costhardcoinspertime":
                confController.settings.CostHardCoinsPerTime = confController.settings.DeserializeCostHardCoinsPerTime(data);
                break;
            }
        }
        #endregion
        #endregion
    }
}
