#if UNITY_WSA

#else
using System.IO;
#endif
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using UnityEngine;

using AssetBundles;

using ElmeNex;

using JsonFx.Json;
using Core.Json;
using Core.Json.Levels;
using ObnoNex.AppManager;

using ElmeNex.Core.Utils;

namespace ObnoNex.RewardsSystem
{
	public class BundlesController : MonoBehaviour 
	{
		public static event Action<string> OnAssetBundleDownloaded;
		public static event Action OnAllAssetBundlesDownloaded;

		[HideInInspector] public string currentBundle;
		[HideInInspector] public float currentBundleProgress;
		[HideInInspector] public int currentIndexDownloaded;

		const float MAX_TIMEOUT = 10f;
		const string EVENT_VERSION = "Events_Version";
		const string MISSIONS_VERSION = "Missions_Json_Version";

		[HideInInspector] public int index = -1;

		string configurationFileName = "Configuration.json";
		string levelsFileName = "Levels.json";
		string missionsFileName = "Missions.json";

		int expirationDelay = 12960000;

		bool isConnected;
		bool isInternal;

		string url;
		bool tryToConnect;

		bool configurationLoaded;
		bool localConfigurationLoaded;
		bool downloadIsRequested;
		Configuration localConfiguration;
		List<object> localEvents;
		object localLevels;

		List<string> listToDownload = new List<string>(); 
		List<string> listDownloaded = new List<string>(); 

		float timeOut;
		bool isDownloadingLevel;
		bool isDownloading;
		bool hasBundlesToDownload;      

		public IEnumerator InitComponent(string url)
		{
			this.url = url;
			isInternal = false;
			timeOut = 0;
			configurationLoaded = false;

			IEnumerator loadConfiguration;
			loadConfiguration = LoadConfigurationAndLevels();
			StartCoroutine(loadConfiguration);
			while(!configurationLoaded || !localConfigurationLoaded)
			{
				timeOut += Time.deltaTime;
				if(timeOut > MAX_TIMEOUT)
				{
					DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Bundles Controller] Time Out Load Configurations and Levels"));
					Debug.LogError("TIME OUT LoadConfiguration");
					StopCoroutine(loadConfiguration);
					LoadLocalData();
					configurationLoaded = true;
					localConfigurationLoaded = true;
				}
				yield return null;
			}
		}

		void OnDestroy()
		{
			StopAllCoroutines();
			//Back to default
			Caching.expirationDelay = expirationDelay;
		}

		public IEnumerator LoadOnlineData()
		{
			bool canDownload = true;
			if(canDownload)
			{
				yield return StartCoroutine(DownloadLevels());
			}
			else
			{
				yield return null;
			}
			StartCoroutine(InitializeAssetsBundles());
		}

		void LoadLocalData()
		{
			DordaTo.Instance.configuration = new DataConf(localConfiguration);
			DordaTo.Instance.gameLevels = localLevels;
			DordaTo.Instance.SetGameLevels(localLevels);

			// always override with downloaded versions if exists
			if (Directory.Exists(DordaTo.EVENTS_PERSISTENT_FULL_PATH))
			{
				string[] eventPaths = Directory.GetFiles(DordaTo.EVENTS_PERSISTENT_FULL_PATH, "*.json", SearchOption.AllDirectories);
				for (int i = 0; i < eventPaths.Length; i++)
				{
					string path = eventPaths[i];
					string jsonData = ExternalDataController.LoadDataInPath(DordaTo.EVENTS_PERSISTENT_FULL_PATH, Path.GetFileName(path));
					DordaTo.Instance.SetEventLevels(JsonReader.Deserialize(jsonData));
				}
			}

			string nameCSV = "translations.csv";
			string translationsRaw = string.Empty;
			if(!File.Exists(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH + nameCSV))
			{
				translationsRaw = (Resources.Load("Localization/" + nameCSV.Split('.')[0]) as TextAsset).text;
			}
			else
			{
				translationsRaw = ExternalDataController.LoadDataInPath(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH, nameCSV, false);
			}
			DordaTo.Instance.localization.Reset();
			DordaTo.Instance.localization.SetLoadedText(translationsRaw);

			if (downloadIsRequested)
			{
				downloadIsRequested = false;
				LoadBundles();
			}
		}

		IEnumerator LoadConfigurationAndLevels()
		{
			// clean temporal directory
			if (Directory.Exists (DordaTo.TEMP_PERSISTENT_FULL_PATH))
			{
				Directory.Delete(DordaTo.TEMP_PERSISTENT_FULL_PATH, true);
			}
			Directory.CreateDirectory(DordaTo.TEMP_PERSISTENT_FULL_PATH);


			if (!Directory.Exists(DordaTo.JSON_PERSISTENT_FULL_PATH))
			{
				Directory.CreateDirectory(DordaTo.JSON_PERSISTENT_FULL_PATH);
			}

			if (!Directory.Exists(DordaTo.LEVELS_PERSISTENT_FULL_PATH))
			{
				Directory.CreateDirectory(DordaTo.LEVELS_PERSISTENT_FULL_PATH);
			}

			if (!Directory.Exists(DordaTo.MISSIONS_PERSISTENT_FULL_PATH))
			{
				Directory.CreateDirectory(DordaTo.MISSIONS_PERSISTENT_FULL_PATH);
			}



            bool simulateDevice = true;
            if (simulateDevice)
			{
				yield return StartCoroutine(CheckLocalFiles((Configuration configuration, object levels) => {
					localConfiguration = configuration;
					localLevels = levels;
					localConfigurationLoaded = true;
				} ));
                bool hasInternet = Application.internetReachability!=NetworkReachability.NotReachable;
                if (hasInternet)
				{
					yield return StartCoroutine(CheckOnlineFiles(localConfiguration, localLevels));
					yield return StartCoroutine(CheckTranslations());

				}
				else 
				{
					DordaTo.Instance.configuration = new DataConf(localConfiguration);
					DordaTo.Instance.SetGameLevels(localLevels);					
					string translationsPath = DordaTo.TRANSLATION_PERSISTENT_FULL_PATH + "translations.csv";
					DordaTo.Instance.localization.Reset();
					DordaTo.Instance.localization.SetLoadedText(File.Exists(translationsPath) ? ExternalDataController.LoadDataInPath(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH, "translations.csv", false) : (Resources.Load("Localization/translations") as TextAsset).text);
				}
				try
				{
					string[] eventPaths = Directory.GetFiles(DordaTo.EVENTS_PERSISTENT_FULL_PATH, "*.json", SearchOption.AllDirectories);
					for (int i = 0; i < eventPaths.Length; i++)
					{
						string path = eventPaths[i];
						string jsonData = ExternalDataController.LoadDataInPath(DordaTo.EVENTS_PERSISTENT_FULL_PATH, Path.GetFileName(path));
						DordaTo.Instance.SetEventLevels(JsonReader.Deserialize(jsonData));
					}
				}
				catch(Exception)
				{
					Debug.LogError("Error loading Events");
				}
				
            }
            else
            {
                string jsonData = string.Empty;
                //CONFIGURATION
                TextAsset configurationFile = Resources.Load("Json/Configuration") as TextAsset;
                ExternalDataController.SaveDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, configurationFileName, configurationFile.text);


                //LEVELS
                configurationFile = Resources.Load("Json/Levels") as TextAsset;
                ExternalDataController.SaveDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, levelsFileName, configurationFile.text);

                //MISSIONS
                configurationFile = Resources.Load("Json/Missions") as TextAsset;
                ExternalDataController.SaveDataInPath(DordaTo.MISSIONS_PERSISTENT_FULL_PATH, missionsFileName, configurationFile.text);

                //CONFIGURATION
                jsonData = ExternalDataController.LoadDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, configurationFileName);
                DordaTo.Instance.configuration = new DataConf(JsonReader.Deserialize<Configuration>(jsonData));

                //LEVELS
                jsonData = ExternalDataController.LoadDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, levelsFileName);
                DordaTo.Instance.SetGameLevels(JsonReader.Deserialize(jsonData));

                
                //LOC
                jsonData = (Resources.Load("Localization/translations") as TextAsset).text;
                DordaTo.Instance.localization.SetLoadedText(jsonData);
				
				
				

				localConfigurationLoaded = true;

				//EVENTS
				string[] eventPaths = Directory.GetFiles(DordaTo.EVENTS_RESOURCES_FULL_PATH, "*", SearchOption.AllDirectories);
				for (int i = 0; i < eventPaths.Length; i++)
				{
					string path = eventPaths[i];
					if (path.EndsWith(".json"))
					{
						TextAsset eventFile = Resources.Load<TextAsset>("Json/Events/" + Path.GetFileNameWithoutExtension(path));
						DordaTo.Instance.SetEventLevels(JsonReader.Deserialize(eventFile.text));
					}
				}
				PlayerPrefs.SetInt ("Jakku_levelsJson", 1);
				PlayerPrefs.SetInt ("Jakku Level 0_levelsJson", 1);
			}

			if (downloadIsRequested)
			{
				downloadIsRequested = false;
				LoadBundles();
			}
			configurationLoaded = true;
		}

		IEnumerator CheckLocalFiles(Action<Configuration, object> callBack)
		{
			string jsonData = string.Empty;
			if(PlayerPrefs.GetString("APP_VERSION", string.Empty) != Application.version)
			{
				DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Check Local Files] New version, cleaning data"));
				ClearPreviousData();
			}

			Configuration localConfiguration;
			object localLevels;
			try
			{
				jsonData = ExternalDataController.LoadDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, configurationFileName, true);
				localConfiguration = JsonReader.Deserialize<Configuration>(jsonData);
				if (localConfiguration == null) throw new JsonDeserializationException("[Check Local Files] Unreadable " + configurationFileName, null);

				jsonData = ExternalDataController.LoadDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, levelsFileName, true);

				localLevels = JsonReader.Deserialize(jsonData);
				List<string> chapterNames = LevelDataController.GetChaptersName(localLevels);
			}
			catch(System.Exception)
			{
				DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Check Local Files] Error loading local files"));
				Debug.LogError(string.Format("[Check Local Files] Error loading local files"));
				ClearPreviousData();

				jsonData = ExternalDataController.LoadDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, configurationFileName);
				localConfiguration = JsonReader.Deserialize<Configuration>(jsonData);

				jsonData = ExternalDataController.LoadDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, levelsFileName);
				localLevels = JsonReader.Deserialize(jsonData);
			}

			if (!Directory.Exists (DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku"))
			{
				DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Check Local Files] Restoring Jakku Levels"));
				yield return StartCoroutine(DordaTo.Instance.externalDataController.DownloadFile(Utility.GetStreamingAssetsPath("/") + "/jakkuLevels.zip",true, (bytes, error) =>
					{
						if (!error)
						{
							File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + "jakkuLevels.zip", bytes);
							Directory.CreateDirectory (DordaTo.LEVELS_PERSISTENT_FULL_PATH  + "Jakku");
							ZipUtility.ExtractZipFile(DordaTo.TEMP_PERSISTENT_FULL_PATH + "jakkuLevels.zip", null, DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku");
							PlayerPrefs.SetInt ("Jakku_levelsJson", 1);
						}
					}));
			}

			if (!Directory.Exists (DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku Level 0"))
			{
				DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Check Local Files] Restoring Jakku Level 0 Level"));
				yield return StartCoroutine(DordaTo.Instance.externalDataController.DownloadFile(Utility.GetStreamingAssetsPath("/") + "/jakkuLevel0Levels.zip",true, (bytes, error) =>
					{
						if (!error)
						{
							File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + "jakkuLevel0Levels.zip", bytes);
							Directory.CreateDirectory (DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku Level 0");
							ZipUtility.ExtractZipFile(DordaTo.TEMP_PERSISTENT_FULL_PATH + "jakkuLevel0Levels.zip", null, DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku Level 0");
							PlayerPrefs.SetInt("Jakku Level 0_levelsJson", 1);
						}
					}));
			}

			if (!Directory.Exists(DordaTo.EVENTS_PERSISTENT_FULL_PATH))
			{
				DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Check Local Files] Restoring events files"));
				yield return StartCoroutine(DordaTo.Instance.externalDataController.DownloadFile(Utility.GetStreamingAssetsPath("/") + "/events.zip", true, (bytes, error) =>
                {
                    if (!error)
                    {
                        File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + "events.zip", bytes);
                        Directory.CreateDirectory(DordaTo.EVENTS_PERSISTENT_FULL_PATH);
                        SaveEventsFiles();
                        PlayerPrefs.SetInt(EVENT_VERSION, 1);
                    }
                }));
				 
			}

			// The boards of the other chapters and of the events ship as the first chapter's do: a chapter's zip is named
			// after it, as jakkuLevels.zip is after Jakku.
			List<string> chapters = new Core.Json.Areas.ProgressionConf(localConfiguration.progression).GetChapters().ToList();
			foreach (string eventPath in Directory.GetFiles(DordaTo.EVENTS_PERSISTENT_FULL_PATH, "*.json", SearchOption.AllDirectories))
			{
				chapters.Add(Path.GetFileNameWithoutExtension(eventPath));
			}
			foreach (string shipped in chapters)
			{
				if (Directory.Exists (DordaTo.LEVELS_PERSISTENT_FULL_PATH + shipped))
				{
					continue;
				}
				DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Check Local Files] Restoring {0} Levels", shipped));
				string zip = Regex.Replace(shipped, @"\s+", string.Empty);
				zip = char.ToLower(zip[0]) + zip.Substring(1) + "Levels.zip";
				yield return StartCoroutine(DordaTo.Instance.externalDataController.DownloadFile(Utility.GetStreamingAssetsPath("/") + "/" + zip,true, (bytes, error) =>
					{
						if (!error)
						{
							File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + zip, bytes);
							Directory.CreateDirectory (DordaTo.LEVELS_PERSISTENT_FULL_PATH + shipped);
							ZipUtility.ExtractZipFile(DordaTo.TEMP_PERSISTENT_FULL_PATH + zip, null, DordaTo.LEVELS_PERSISTENT_FULL_PATH + shipped);
							PlayerPrefs.SetInt(shipped + "_levelsJson", 1);
						}
					}));
			}

			if (!PlayerPrefs.HasKey ("Jakku_levelsJson"))
			{
				PlayerPrefs.SetInt ("Jakku_levelsJson", 1);
				PlayerPrefs.SetInt ("Jakku Level 0_levelsJson", 1);
			}

			PlayerPrefs.Save ();

			if(callBack != null)
				callBack(localConfiguration, localLevels);


		}

		IEnumerator CheckOnlineFiles(Configuration localConfiguration, object localLevels)
		{
			string jsonData = string.Empty;
			yield return StartCoroutine(DordaTo.Instance.externalDataController.DownloadFile(url + "Json/" + configurationFileName, false, (bytes, error) =>
			{
				if(error)
				{
					DordaTo.Instance.configuration = new DataConf(localConfiguration);
				}
				else
				{
					File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + configurationFileName, bytes);
					jsonData = ExternalDataController.LoadDataInPath(DordaTo.TEMP_PERSISTENT_FULL_PATH, configurationFileName, false);
					Configuration onlineConfiguration = JsonReader.Deserialize<Configuration>(jsonData);
					if (onlineConfiguration.version > localConfiguration.version)
					{
						Debug.Log("Updated Configuration to version: " + onlineConfiguration.version, Color.cyan, Debug.Priority.Low); 
						ExternalDataController.SaveDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, configurationFileName, jsonData);
						DordaTo.Instance.configuration = new DataConf(onlineConfiguration);
					}
					else 
					{
						Debug.Log("Keep Configuration in version: " + localConfiguration.version, Color.green, Debug.Priority.Low);
						DordaTo.Instance.configuration = new DataConf(localConfiguration);
					}
				}
			}));

			yield return StartCoroutine(DordaTo.Instance.externalDataController.DownloadFile(url + "Json/" + levelsFileName, false, (bytes, error) =>
			{
				if(error)
				{
					DordaTo.Instance.SetGameLevels(localLevels);
				}
				else
				{
					File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + levelsFileName, bytes);
					jsonData = ExternalDataController.LoadDataInPath(DordaTo.TEMP_PERSISTENT_FULL_PATH, levelsFileName, false);
					object onlineLevels = JsonReader.Deserialize(jsonData);
					if (LevelDataController.Version(onlineLevels) > LevelDataController.Version(localLevels))
					{
						ExternalDataController.SaveDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, levelsFileName, jsonData);
						Debug.Log("Updated Game Levels to version: " + Core.Json.Levels.LevelDataController.Version(onlineLevels), Color.cyan, Debug.Priority.Low);
						DordaTo.Instance.SetGameLevels(onlineLevels);
					}
					else
					{
						Debug.Log("Keep Game Levels in version: " + Core.Json.Levels.LevelDataController.Version(localLevels), Color.green, Debug.Priority.Low);
						DordaTo.Instance.SetGameLevels(localLevels);
					}
				}
			}));
			bool mustContinue = false;
			int currentVersion = 0;
			yield return StartCoroutine(DordaTo.Instance.externalDataController.DownloadFile(url + "Events/Version.txt", false, (bytes, error) => 
			{
				if(error)
				{
					Debug.LogError("Not file Version in Events");
				}
				else
				{
					File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + "event_version.txt", bytes);
					int onlineVersion;
					if (!int.TryParse(ExternalDataController.LoadDataInPath(DordaTo.TEMP_PERSISTENT_FULL_PATH, "event_version.txt", false), out onlineVersion))
					{
						onlineVersion = 0;
					}
					if(PlayerPrefs.GetInt(EVENT_VERSION, 0) < onlineVersion)
					{
						mustContinue = true;
						currentVersion = onlineVersion;
					}
				}

			}));

			if(mustContinue)
			{
				yield return StartCoroutine(DordaTo.Instance.externalDataController.DownloadFile(url + "Events/events.zip", false, (bytes, error) =>
				{
					if(error)
					{
						Debug.LogError("Not Event file in Events");
					}
					else
					{
						File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + "events.zip", bytes);
						SaveEventsFiles();
						PlayerPrefs.SetInt(EVENT_VERSION, currentVersion);
					}
				}));
			}
			mustContinue = false;
			currentVersion = 0;



			yield return StartCoroutine(DordaTo.Instance.externalDataController.DownloadFile(url + "Missions/Version.txt", false, (bytes, error) => 
			{
				if(error)
				{
					Debug.LogError("Not file Version in Missions");
				}
				else
				{
					File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + "missions_version.txt", bytes);
					int onlineVersion;
					if (!int.TryParse(ExternalDataController.LoadDataInPath(DordaTo.TEMP_PERSISTENT_FULL_PATH, "missions_version.txt", false), out onlineVersion))
					{
						onlineVersion = 0;
					}
					if(PlayerPrefs.GetInt(MISSIONS_VERSION, 0) < onlineVersion)
					{
						mustContinue = true;
						currentVersion = onlineVersion;
					}
				}

			}));

			if(mustContinue)
			{
				yield return StartCoroutine(DordaTo.Instance.externalDataController.DownloadFile(url + "Missions/" + missionsFileName, false, (bytes, error) =>
				{
					if(error)
					{
						Debug.LogError("Not Event file in Events");
					}
					else
					{
						if (!Directory.Exists(DordaTo.MISSIONS_PERSISTENT_FULL_PATH))
						{
							Directory.CreateDirectory(DordaTo.MISSIONS_PERSISTENT_FULL_PATH);
						}
						File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + missionsFileName, bytes);
						jsonData = ExternalDataController.LoadDataInPath(DordaTo.TEMP_PERSISTENT_FULL_PATH, missionsFileName, false);
						ExternalDataController.SaveDataInPath(DordaTo.MISSIONS_PERSISTENT_FULL_PATH, missionsFileName, jsonData);
						PlayerPrefs.SetInt(MISSIONS_VERSION, currentVersion);
					}
				}));
			}
				
		}

		IEnumerator CheckTranslations()
		{
			string translationVersion = "TranslationVersion.txt";
			string translationFileName = "translations.csv";
			int localVersion = 1;
			string localTranslations = string.Empty;
			int externalVersion = 1;
			bool needDownloadTranslations = false;
			bool isWaiting = true;

			if(!Directory.Exists(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH))
			{
				Directory.CreateDirectory(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH);
			}

			if(!File.Exists(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH + translationVersion))
			{
				if (!int.TryParse((Resources.Load("Localization/" + translationVersion.Split('.')[0]) as TextAsset).text, out localVersion))
				{
					localVersion = 1;
				}
			}
			else 
				if (!int.TryParse(ExternalDataController.LoadDataInPath(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH, translationVersion, false), out localVersion))
			{
				localVersion = 1;
			}

			yield return StartCoroutine(DordaTo.Instance.externalDataController.DownloadFile(url + "Translation/" + translationVersion, false, (bytes, error) => 
			{
				if(!error)
				{

					File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + translationVersion, bytes);
					if(int.TryParse(ExternalDataController.LoadDataInPath(DordaTo.TEMP_PERSISTENT_FULL_PATH, translationVersion, false), out externalVersion))
					{
						needDownloadTranslations = externalVersion > localVersion;
						Debug.Log("Need Download Translation: " + needDownloadTranslations + " Current Version: " + localVersion + " External Version: " + externalVersion, Color.green, Debug.Priority.Medium);
					}
				}
				isWaiting = false;
			}));

			while(isWaiting)
			{
				yield return null;
			}

			if(needDownloadTranslations)
			{
				yield return StartCoroutine(DordaTo.Instance.externalDataController.DownloadFile(url + "Translation/" + translationFileName, false, (bytes, error) => 
				{
					if(!error)
					{
						File.WriteAllBytes(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH + translationFileName, bytes);
						ExternalDataController.SaveDataInPath(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH, translationVersion, externalVersion.ToString(), false);
					}
					else
					{
						Debug.Log(error);
					}

				}));
			}

			if(!File.Exists(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH + translationVersion))
			{
				localTranslations = (Resources.Load("Localization/" + translationFileName.Split('.')[0]) as TextAsset).text;
			}
			else
			{
				localTranslations = ExternalDataController.LoadDataInPath(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH, translationFileName, false);
			}
			DordaTo.Instance.localization.Reset();
			DordaTo.Instance.localization.SetLoadedText(localTranslations);
		}

		void ClearPreviousData()
		{
			Debug.Log("[Clearing Previous Data]", Color.cyan, Debug.Priority.Max); 
			ClearEvents();
			ClearLevels();
			ClearMissions();
			ClearTranslations();

			PlayerPrefs.Save();
		}

		void SaveEventsFiles()
		{
			string tempPath = DordaTo.TEMP_PERSISTENT_FULL_PATH + "eventsTemp/";
			string currentJsonData = string.Empty;

			// clean temporal directory
			if (Directory.Exists(tempPath))
			{
				Directory.Delete(tempPath, true);
			}
			Directory.CreateDirectory(tempPath);
			ZipUtility.ExtractZipFile(DordaTo.TEMP_PERSISTENT_FULL_PATH + "events.zip", null, tempPath);

			// create distribution directory
			if (!Directory.Exists(DordaTo.EVENTS_PERSISTENT_FULL_PATH))
			{
				Directory.CreateDirectory(DordaTo.EVENTS_PERSISTENT_FULL_PATH);
			}

			foreach (string eventPath in Directory.GetFiles(tempPath, "*.json", SearchOption.TopDirectoryOnly))
			{
				currentJsonData = ExternalDataController.LoadDataInPath(tempPath, Path.GetFileName(eventPath), false);
				ExternalDataController.SaveDataInPath(DordaTo.EVENTS_PERSISTENT_FULL_PATH, Path.GetFileName(eventPath), currentJsonData);
			}

		}

		void ClearEvents()
		{
			if (Directory.Exists (DordaTo.EVENTS_PERSISTENT_FULL_PATH))
			{
				foreach (string eventPath in Directory.GetFiles(DordaTo.EVENTS_PERSISTENT_FULL_PATH, "*.json", SearchOption.AllDirectories))
				{
					string eventName = Path.GetFileNameWithoutExtension(eventPath);
					string eventPlayerPrefName = eventName + "_Event_Variation";
					PlayerPrefs.DeleteKey(eventPlayerPrefName);
					PlayerPrefs.DeleteKey(eventName + "_levelsJson");
				}

				Directory.Delete(DordaTo.EVENTS_PERSISTENT_FULL_PATH, true);
			}

			PlayerPrefs.DeleteKey(EVENT_VERSION);
			PlayerPrefs.Save();
		}

		void ClearMissions()
		{
			//MISSIONS
			TextAsset configurationFile = Resources.Load("Json/Missions") as TextAsset;
			ExternalDataController.SaveDataInPath(DordaTo.MISSIONS_PERSISTENT_FULL_PATH, missionsFileName, configurationFile.text);
			int version = PlayerPrefs.GetInt(MISSIONS_VERSION, 0);

		}

		void ClearLevels()
		{
			TextAsset configurationFile = Resources.Load("Json/Levels") as TextAsset;
			ExternalDataController.SaveDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, levelsFileName, configurationFile.text);

			configurationFile = Resources.Load("Json/Configuration") as TextAsset;
			ExternalDataController.SaveDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, configurationFileName, configurationFile.text);

			if (Directory.Exists (DordaTo.JSON_PERSISTENT_FULL_PATH + "Jakku"))
			{
				Directory.Delete(DordaTo.JSON_PERSISTENT_FULL_PATH + "Jakku", true);
			}

			if (Directory.Exists (DordaTo.JSON_PERSISTENT_FULL_PATH + "Jakku Level 0"))
			{
				Directory.Delete(DordaTo.JSON_PERSISTENT_FULL_PATH + "Jakku Level 0", true);
			}

			Configuration configuration = JsonReader.Deserialize<Configuration>(configurationFile.text);
			foreach (ChapterSettings chapter in configuration.progression.chapterSettings)
			{

				if (PlayerPrefs.HasKey(chapter.name + "_levelsJson"))
				{
					Debug.Log("[New Installation] Set to 0 the playerPrefs chapter: " + chapter.name + "_levelsJson", Color.cyan, Debug.Priority.Medium);
					PlayerPrefs.SetInt(chapter.name + "_levelsJson", 0);
				}
			}
		}

		void ClearTranslations()
		{
			if (Directory.Exists(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH))
			{
				Directory.Delete(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH, true);
			}
		}

		public bool IsChapterLevelDownloaded(string chapter)
		{
			return PlayerPrefs.HasKey(chapter + "_levelsJson");
		}

		public void CheckAndDownloadChapterLevels(string chapter, Action <bool> callback)
		{
			if(!IsChapterLevelDownloaded(chapter))
			{
				bool hasInternet = Application.internetReachability != NetworkReachability.NotReachable;
				Debug.Log("HAS INTERNET: " + hasInternet);
				if(!hasInternet)
				{
					if(callback != null)
					{
						callback(false);
					}
				}
				else 
				{
					StartCoroutine(DownloadLevel(chapter, callback));
				}
			}
			else
			{
				if(callback != null)
				{
					callback(true);
				}
			}
		}

		public IEnumerator DownloadLevel(string chapter, Action <bool> callback)
		{
			while(isDownloadingLevel)
				yield return null;
			
			string chapterWithOutSpaces = string.Empty;
			int currentVersion = 1;
			isDownloadingLevel = true;
			chapterWithOutSpaces = Regex.Replace(chapter, @"\s+", string.Empty);
			if (!Directory.Exists(DordaTo.LEVELS_PERSISTENT_FULL_PATH + chapter))
			{
				Directory.CreateDirectory(DordaTo.LEVELS_PERSISTENT_FULL_PATH  + chapter);
			}

			yield return StartCoroutine(DordaTo.Instance.externalDataController.DownloadFile(url + "Levels/" + chapterWithOutSpaces + "/" + chapterWithOutSpaces + ".zip", false, (bytes, error) =>
				{
					if(error)
					{
						Debug.Log(" Cannot Download the levels in chapter: " + chapter, Color.red, Debug.Priority.Medium);
						//When an error occurs, the game will start with the local levels.
						isDownloadingLevel = false;
						if(callback != null)
						{
							callback(false);
						}
					}
					else
					{
						File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + chapterWithOutSpaces + ".zip", bytes);
						ZipUtility.ExtractZipFile(DordaTo.TEMP_PERSISTENT_FULL_PATH + chapterWithOutSpaces + ".zip", null, DordaTo.LEVELS_PERSISTENT_FULL_PATH  + chapter);
						PlayerPrefs.SetInt(chapter + "_levelsJson", currentVersion);
						PlayerPrefs.Save ();
						isDownloadingLevel = false;
						if(callback != null)
						{
							callback(true);
						}
					}
				}));
			
		}

		public IEnumerator DownloadLevels()
		{
			string chapterWithOutSpaces = string.Empty;
			bool mustContinue = true;
			int currentVersion = 0;
			List<string> chapters = DordaTo.Instance.configuration.progression.GetChapters().ToList();
			foreach (string eventPath in Directory.GetFiles(DordaTo.EVENTS_PERSISTENT_FULL_PATH, "*.json", SearchOption.AllDirectories))
			{
				chapters.Add(Path.GetFileNameWithoutExtension(eventPath));
			}
			int onlineVersion;
			foreach (string chapter in chapters)
			{
				mustContinue = true;
				currentVersion = 0;
				onlineVersion = 0;
				chapterWithOutSpaces = Regex.Replace(chapter, @"\s+", string.Empty);
				if (!Directory.Exists(DordaTo.LEVELS_PERSISTENT_FULL_PATH + chapter))
				{
					Directory.CreateDirectory(DordaTo.LEVELS_PERSISTENT_FULL_PATH  + chapter);
				}
				yield return StartCoroutine(DordaTo.Instance.externalDataController.DownloadFile(url + "Levels/" + chapterWithOutSpaces + "/Version.txt", false, (bytes, error) => 
					{
						
						if(error)
						{
							Debug.Log("Not Level Version filename for " + chapterWithOutSpaces, Color.red, Debug.Priority.Max);
							mustContinue = false;
						}
						else
						{
							int localVersion = PlayerPrefs.GetInt(chapter + "_levelsJson", 0);

							File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + chapter + "_version.txt", bytes);
							if(!int.TryParse(ExternalDataController.LoadDataInPath(DordaTo.TEMP_PERSISTENT_FULL_PATH, chapter + "_version.txt", false), out onlineVersion))
							{
								onlineVersion = 1;
							}
							if(onlineVersion > localVersion)
							{
								Debug.Log(string.Format("{0} Levels should be updated, local {1} online {2}", chapter, localVersion, onlineVersion), Color.green, Debug.Priority.Medium);
								currentVersion = onlineVersion;
							}
							else 
							{
								currentVersion = localVersion;
								mustContinue = false;
							}
						}

					}));
				if(mustContinue)
				{
					yield return StartCoroutine(DordaTo.Instance.externalDataController.DownloadFile(url + "Levels/" + chapterWithOutSpaces + "/" + chapterWithOutSpaces + ".zip", false, (bytes, error) =>
						{
							if(error)
							{
								Debug.Log(" Cannot Download the levels in chapter: " + chapter, Color.red, Debug.Priority.Medium);
							//When an error occurs, the game will start with the local levels.
							}
							else
							{
								File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + chapterWithOutSpaces + ".zip", bytes);
								ZipUtility.ExtractZipFile(DordaTo.TEMP_PERSISTENT_FULL_PATH + chapterWithOutSpaces + ".zip", null, DordaTo.LEVELS_PERSISTENT_FULL_PATH  + chapter);
								PlayerPrefs.SetInt(chapter + "_levelsJson", currentVersion);
								PlayerPrefs.Save ();
							}
						}));
				}
			}
		}

		void ClearBundles()
		{
			TextAsset configurationFile = Resources.Load("Json/Configuration") as TextAsset;
			Configuration configuration = JsonReader.Deserialize<Configuration>(configurationFile.text);
			List<BundlesPerPlanet> bundlesPerPlanet = configuration.assetBundles.bundlesPerPlanets;

			for (int i = 0; i < bundlesPerPlanet.Count; i++)
			{
				for (int j = 0; j < bundlesPerPlanet[i].bundlesNeeded.Length; j++)
				{
					PlayerPrefs.SetInt(bundlesPerPlanet[i].bundlesNeeded[j], 0);
				}
			}
			PlayerPrefs.Save ();
		}

		IEnumerator InitializeAssetsBundles()
		{
            if (isConnected || tryToConnect)
                yield break;

            if(listToDownload == null)
            {
				listToDownload = new List<string>();
            }

			DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Initializing Assets Bundles] Start"));
			string bundleUrl = string.Empty;

			if(isInternal)
			{
				bundleUrl = "/";
			}
			else
			{
				bundleUrl = url + "Bundles/";
			}
			tryToConnect = true;
			yield return StartCoroutine(Singleton<GalsaTec>.Instance.Initialize(bundleUrl, isInternal, (isDone) => 
				{
					if(isDone)
					{
						Debug.Log("ASSET BUNDLE INITIALIZED", Color.cyan, Debug.Priority.Lowest); 
						DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Initializing Assets Bundles] Initialized"));
						StartCoroutine(ClearCache());
						isConnected = isDone;

						string[] bundle = null;

						if(listToDownload.Count > 0)
						{
							bundle = listToDownload.ToArray();
							listToDownload.Clear();
						}
						LoadBundles(bundle);
						AssetBundleDownloadManager.isLocalManifest = false;
					}
					else
					{
						Debug.LogError("ASSET BUNDLE NOT INITIALIZED");
						isConnected = false;
						AssetBundleDownloadManager.LaunchError("Manifest", "Asset Bundle is not Initialized");
					}

				}));
			tryToConnect = false;
		}


		IEnumerator ClearCache()
		{
			string url = AssetBundleDownloadManager.BaseDownloadingURL;
			string[] bundlesArray = DordaTo.Instance.configuration.assetBundles.GetBundlesToDownload();
			List<string> bundlesMarked = new List<string>();
			for (int i = 0, count = bundlesArray.Length; i < count; i++)
			{
				if(IsBundleDownloaded(bundlesArray[i]))
				{
					bundlesMarked.Add(bundlesArray[i]);
					Caching.MarkAsUsed(System.IO.Path.Combine(url, bundlesArray[i]), AssetBundleDownloadManager.AssetBundleManifestObject.GetAssetBundleHash(bundlesArray[i]));

				}
			}

			Caching.expirationDelay = 60;
			yield return new WaitForSeconds(45);
			Caching.expirationDelay = expirationDelay;
		}

		public void LoadSingleBundle(string _itemToDownload)
		{
			LoadBundles( new string[] { _itemToDownload});
		}
		
		public void LoadBundles( string[] _listToDownload = null)
		{
			if(listToDownload == null)
			{
				listToDownload = new List<string>();
			}
			DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Load Bundles] Start"));
			if(_listToDownload != null)
			{
				DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Load Bundles] Add new List to download"));
				foreach (string item in _listToDownload)
				{
					if(!IsBundleDownloaded(item))
					{
						hasBundlesToDownload = true;
						if(!listToDownload.Contains(item))
						{
							listToDownload.Insert(0, item);
						}
						else
						{
							listToDownload.Remove(item);
							listToDownload.Insert(0, item);
						}
					}
					
				}
			}

			if (DordaTo.Instance.configuration == null)
			{
				downloadIsRequested = true;
				DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Load Bundles] Configurator is null "));
				return;
			}

			if(isDownloading)
			{
				DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Load Bundles] Is Currently downloading, return"));
				return;
			}

			if(listToDownload.Count == 0)
			{
				if(hasBundlesToDownload)
				{
					DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Load Bundles] All bundles have been downloaded"));
					hasBundlesToDownload = false;
					if(OnAllAssetBundlesDownloaded != null)
					{
						OnAllAssetBundlesDownloaded();
					}
				}
				return;
			}

			if(!isConnected) 
			{
				StartCoroutine(InitializeAssetsBundles());
				return;
			}

			bool hasInternet = Application.internetReachability != NetworkReachability.NotReachable;
			if(!hasInternet)
			{
				DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Load Bundles] No Internet Connection"));
				return;
			}	

			int availableSpace = 0;
			availableSpace += (int)DordaTo.Instance.configuration.assetBundles.GetSizeOfABundle(listToDownload[0]);
			if(DiskSpacePlugin.AvailableSpaceMb < availableSpace)
			{
				WindowViewConfiguration windowViewConfiguration = new WindowViewConfiguration(new List<System.Object>() { DordaTo.Instance.localization.Get("no_space_title"), string.Format(DordaTo.Instance.localization.Get("no_space_bundles"), availableSpace) });
				ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.NavigateTo(WindowId.DialogOkPopup, windowViewConfiguration, NavigationActionPriority.ExecuteWhenReady);
				AssetBundleDownloadManager.LaunchError("Storage", "Not enough space, bundles auto cancelled");
				DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Load Bundles] Not enough free space, needed: {0}Mb free: {1}Mb", availableSpace, DiskSpacePlugin.AvailableSpaceMb));
				return;
			}

			listDownloaded.Add(listToDownload[0]);
			isDownloading = true;
			DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Load Bundles] Start downloading {0}", listToDownload[0]));
			Singleton<GalsaTec>.Instance.LoadAssetBundlesIfNeeded(listToDownload[0], 
			(string current) => 
			{
					isDownloading = false;
					DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("[Load Bundles] downloaded {0}", listToDownload[0]));
					SaveBundleDownloaded(current);
					listToDownload.Remove(current);
					if(OnAssetBundleDownloaded != null)
					{
						OnAssetBundleDownloaded(current);
					}
					LoadBundles();
			});
		}

		public bool IsBundleDownloaded(string bundle)
		{
			if(AssetBundleDownloadManager.AssetBundleManifestObject != null)
			{
				if(PlayerPrefs.GetString(bundle, string.Empty) == AssetBundleDownloadManager.AssetBundleManifestObject.GetAssetBundleHash(bundle).ToString())
				{
					return true;
				}
				else 
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		public void SaveBundleDownloaded(string bundle)
		{
			if(AssetBundleDownloadManager.AssetBundleManifestObject != null)
			{
				Hash128 hash = AssetBundleDownloadManager.AssetBundleManifestObject.GetAssetBundleHash(bundle);
				string uri = System.IO.Path.Combine(AssetBundleDownloadManager.BaseDownloadingURL, bundle);
				if(Caching.IsVersionCached(uri, hash))
				{
						PlayerPrefs.SetString(bundle, hash.ToString());
						PlayerPrefs.Save ();
						if(DebugController.IsInstanceValid && 
							Singleton<DebugController>.Instance.ShowLogs("Bundles"))
						{
							Debug.Log("[Bundle] Downloaded " + bundle + " has been saved with the hash " + hash.ToString(), Color.yellow, Debug.Priority.Lowest);  
						}
				}
				else
				{
					Debug.Log("[Bundle] Downloaded " + bundle + " HAS NOT SAVED in the cache" + hash.ToString(), Color.red, Debug.Priority.Max);  
				}
			}
		}

		void OnApplicationPause(bool pauseStatus)
		{
			if(!pauseStatus)
			{
				if(DordaTo.isReady)
				{
					DordaTo.Instance.configuration.assetBundles.AutoLoadBundles();
				}
			}
		}
	}
}
