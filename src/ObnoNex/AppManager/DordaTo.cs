/*
 * Boots the app's persistent singleton and holds the shared constants, controller references and
 * path helpers that other code reads. Awake caps the screen resolution and calls InitDordaTo,
 * which checks free disk space and then runs one coroutine. That coroutine waits for external
 * data, pulls the cloud save, hands it to the memory card and initialises each controller in a
 * fixed order. A second coroutine polls until external data, game levels and configuration are all
 * present, then sets isReady and raises OnDordaToReady. Later calls swap the custom atlas and
 * loading image by map, merge level and event data into gameChapters, and save locally and to the
 * cloud.
 */
using UnityEngine;
using ElmeNex;
using UnityEngine.SceneManagement;
using ElmeNex.Core.Utils;
using System.Collections.Generic;
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using ObnoNex.CurrencySystem;
using ObnoNex.Missions;
using ObnoNex.ItemSystem;
using ObnoNex.UI;
using ObnoNex.HealthSystem;
using SaveGame;
using ObnoNex.blackBoard;
using ObnoNex.RewardsSystem;
using ObnoNex.FTUESystem;
using ObnoNex.Utils;
using ObnoNex.SceneManagement;
using ObnoNex.Audio;
using Core.Json.Levels;
using AssetBundles;
using JsonFx.Json;
using Core.Json;

namespace ObnoNex.AppManager
{
	public partial class DordaTo : PersistentSingleton<DordaTo>
	{
		//KEYS
		public const string APP_VERSION_KEY = "APP_VERSION";
		//PATHS
		public const string ITEMS_PATH = "Game/Items/";
		public const string LOCALIZATION_PATH = "Localization/";
		public const string PUZZLE_PATH = "Game/Puzzles/";
		public const string BACKGROUND_PATH = "Game/Puzzles/Backgrounds/";
		public const string TIPS_PATH = "Game/Tips/";
		public const string THUMBNAILS_PATH = "Game/Thumbnails/";
		public const string JSON_PATH = "Json/";
		public const string EVENTS_PATH = "Json/Events/";
		public const string LEVELS_JSON_PATH = "Editor/Game/Levels/";
		public const string COLOR_TYPE_PATH = "Colors Asset/Colors";
		public const string TILE_TYPE_PATH = "Tile Type Asset/TileTypeAsset";
		public const string STABLEBOARD_PRIORITY_PATH = "StableBoardPrioritySystem/StableBoardPrioritySystem";
		public const string THUMBNAIL_TYPE = "_Thumbnail";
		public const string REWARDS_TYPE = "_Reward";
		public const string REWARD_POSTFIX_KEY = "_SimpleReward";

		//MANAGER KEYS
		public const string HARD_COIN_KEY = "Gems";
		public const string SOFT_COIN_KEY = "MemoryDiscs";
		public const string LIVE_KEY = "Lives";
		public const string EXTRAMOVES_KEY = "ExtraMoves";
		public const string UNLIMITED_LIVES_KEY = "Unlimitedlives";

		public const string CURRENCY_FAMILY = "Currency";
		public const string POWER_UP_FAMILY = "PowerUp";
		public const string CHEST_FAMILY = "Chest";
		public const string CHARACTER_FAMILY = "Character";
		public const string CONSUMIBLE_FAMILY = "Consumible";
		public const string MISSION_FAMILY = "Mission";

		//MISSIONS KEYS
		public const string COMPLETE_LEVELS_KEY = "complete_range_levels";
		public const string EARN_N_KEY = "earn_n";
		public const string CORE_MEMORY_KEY = "coreMemories";
		public const string ACTIVE_LEVEL_SET = "activeLevelsSet";
		public const string LEVELS_SETS = "levelsSets";
		public const string PORTRAIT_ATLAS = "PortraitAtlas";
		public const string URL_ASSETS = "https://assets.example/swpd/";
		public const string URL_ASSETS_UNSECURE = "http://assets.example/swpd/";
		public const string FORCE_PROD_ENVIRONMENT = "FORCE_DEV";

		//Events
		public const string NEW_MISSION_KEY = "new_mission";
		public const string EVENT_COMPLETED_KEY = "event_completed";
		public const string COMING_SOON_KEY = "coming_soon";
		public const string LEVEL_KEY = "level";
		public const string MAX_LEVEL_KEY = "character_maxlevel";
		public const string REWARDS_TITLE_KEY = "rewards_title";
		public const string EVENT_REWARDS_TITLE_KEY = "event_reward";
		public const string CHECKPOINT_TITLE_KEY = "checkpoint_reward";
		public const string GO_TO_PLANET_KEY = "to_to_planet";

		public const string TAG_TUTORIAL_BUTTON = "TutorialButton";

		//MAPS
		public const string JAKKULEVEL0_MAP = "Jakku Level 0";
		public const string JAKKU_MAP = "Jakku";
		public const string TAKODANA_MAP = "Takodana";
		public const string DEATHSTAR_I_MAP = "DeathStarI";

		public const int TIERS = 3;
		public const int HARD_DIFFICULTY = 2;

		//LICENSE KEY GOOGLE PLAY
		public const string ANDROID_LICENSE_KEY = "REPLACE_WITH_GOOGLE_PLAY_LICENSE_KEY";

		public const string CHARACTER_FILE_PATH = "/Code/ObnoNex/Game/Characters/Data/characters.dat";
		public const string ENCRYPTED_VERSION = "1.2.0";
		public const string ENCRYPTION_PASSPHRASE = "REPLACE_WITH_ENCRYPTION_PASSPHRASE";

		#region ASSET BUNDLE KEYS
		public const string RESOURCES_CONFIGURATION_FILE = "Json/Configuration";

		public const string BUNDLE_HEROIC_IMAGES = "maps/heroicinfo/";
		public const string BUNDLE_ATLAS_PORTRAIT = "textures/atlas/portrait/";
		//Backgrounds an Levels Manager Bundle keys
		public const string BUNDLE_PREFIX = "textures/album/";

		//Characters Data Manager Bundle Keys
		public const string CHARACTER_PREFIX = "SW_Album_Character_";

		//External Assets Constans
		public const string JSON_FOLDER_ONLINE = "Json/";
		public const string EVENTS_FOLDER_ONLINE = "Events/";
		public const string MISSIONS_FOLDER_ONLINE = "Missions/";
		public const string SWRVE_FOLDER_ONLINE = "Swrve/";
		public const string PROMOTION_FOLDER_ONLINE = "Promotion/";
		public const string BUNDLES_FOLDER_ONLINE = "Bundles/";
		public const string LEVELS_FOLDER_ONLINE = "Levels/";
		public const string TRANSLATION_FOLDER_ONLINE = "Translation/";

		public const string LOADING_IMAGE_BUNDLE_KEY = "loadingscreen/";
		public const string LOADING_IMAGE_MAP_POSTFIX = "_Loading";
		public const string LOADING_DEFAULT_IMAGE = "Generic_Loading";
		public const string LOADING_DEFAULT_BUNDLE = "loadingscreen/generic";
		#endregion

		//File Constants
		public const string CONFIGURATION_FILENAME = "Configuration.json";
		public const string LEVELS_FILENAME = "Levels.json";
		public const string MISSIONS_FILENAME = "Missions.json";
		public const string LEVELS_POSTFIX = "_levelsJson";

		public const string RESOURCES_LEVELS_FILE = "Json/Levels";
		public const string RESOURCES_MISSIONS_FILE = "Json/Missions";

		//Custom Atlas Bundle Key
		public const string CUSTOM_ATLAS_NAME = "Custom_Game_Atlas";
		public const string CUSTOM_ATLAS_BUNDLE_KEY = "textures/atlas/game/";

		//Generic Atlas Prefix
		public const string BLACK_AND_WHITE_ICONS = "_BN";

		public const string ATLAS_IMAGE_EXTENSION = ".png";
		public const string JSON_EXTENSION = ".json";
		public const string ZIP_EXTENSION = ".zip";

		#region SCENES
		public const string GAME_EMPTY = "9_Empty";
		public const string SPLASH_SCENE = "0_Splash";
		public const string AGEGATE_SCENE = "1_AgeGate";
		public const string MAIN_SCENE = "1_Main";
		public const string DROIDBAY_SCENE = "2_DroidBay";
		public const string DROIDBAY_SCENE_FTUE = "2_DroidBay_FTUE";
		public const string GAME_SCENE = "3_Game";
		public const string PERMISSIONS_SCENE = "Permissions";
		public const string EVENT_SCENE = "4_Event";
		#endregion

		#region ANALYTIC STATES
		public const string RETRIES_CONVERSION = "RetriesConversion";
		#endregion

		#region CONFIGURATION UI KEYS
		public const string CYTERA_WEBSITE = "cytera_website";
		public const string CYTERA_TERMS_USE = "cytera_terms_use";
		public const string CYTERA_PRIVACY_POLICY = "cytera_privacy_policy";
		public const string CYTERA_COSTUMER_SUPPORT = "cytera_costumer_support";
		#endregion





		[Header ("References")]
		public CloudManager cloudManager;

		public SWMemoryCard memoryCard;
		public RewardController rewardController;
		public HealthController healthController;
		public CurrencyController currencyController;
		public ItemController itemController;

		/// <summary>
		/// Opaque level data that is only passed to LevelDataController. It stays null until
		/// SetGameLevels runs, and IsSystemReady waits for it, so readiness depends on that call.
		/// </summary>
		public object gameLevels;
		/// <summary>
		/// Chapter info keyed by chapter name, filled by SetGameLevels and SetEventLevels. Awake
		/// creates it anew, so it must not be read before Awake.
		/// </summary>
		public Dictionary<string, AbstractChapter> gameChapters;

		public TutorialsManager tutorialsManager;
		public TutorialsItemsGenerator tutorialsItemsGenerator;
		public AnalyticsWrapperController analyticsController;
		public CheatController cheatController;
		public ExternalDataController externalDataController;
		public FTUEController FTUEController;
		public TipsController tipsController;
		public Localization localization;


		public C3POAudiosManager c3POAudiosManager;

		public PromotionsController promotionsController;
		public AchievementController achievementController;
		public LocalNotificationsManager localNotificationsManager;
		public ApteligentController apteligentController;

		[Space]
		//Instantiated for the game
		public ObnoNex.Missions.MissionsManager missionsManager;
		public PaymentsManager paymentsManager;
		public ObnoNex.SceneManagement.SceneManager sceneManager;
		public EventsController eventsController;
		public DynamicDifficultyController dynamicDifficultyController;

		[Header ("Resources")]
		// Resources
		public AtlasLoader atlasLoader;
		public ColorsAsset colorTypes;
		public TileTypeAsset tileTypeAsset;
		public Sprite loadingSprite;

		[Header ("Development UI")]
		//Updated for the development UI
		public bool enableTimeCheating;
		public bool enableLocalizedTextHighlight;
		public bool enableSwrveUpdate;
		public bool forceLanguage;
		public Localization.ForceLanguagesEnum languangesAvailables;

		/// <summary>
		/// Raised once by CheckReady. It is internal so that only this assembly can inspect it
		/// directly; GetSubscriptions exposes its invocation list.
		/// </summary>
		internal static event System.Action onDordaToReady;

		/// <summary>
		/// Public add and remove wrapper over the internal backing event, so outside code can
		/// subscribe but cannot raise or clear it.
		/// </summary>
		public static event System.Action OnDordaToReady
		{
			add { onDordaToReady += value; }
			remove { onDordaToReady -= value; }
		}

		public Core.Json.DataConf configuration;

		/// <summary>
		/// Set on the first InitDordaTo call that passes the disk space check, and not cleared in
		/// this class, so the init coroutine starts at most once per instance.
		/// </summary>
		bool isInitializating = false;

		/// <summary>
		/// Static, so it outlives any one instance; Awake skips initialisation once it is true.
		/// </summary>
		public static bool isReady { get; private set; }

		/// <summary>
		/// Name of the loading image now in use; an empty value means none has been chosen yet, so
		/// no previous bundle needs unloading.
		/// </summary>
		private string currentLoadingSpriteName = string.Empty;
		/// <summary>
		/// Bundle that the current loading image came from, kept so it can be unloaded when the map
		/// changes.
		/// </summary>
		private string currentBundleLoadingSprite = string.Empty;
		/// <summary>
		/// Custom atlas bundle now loaded; an empty value means the atlas came from Resources, so
		/// there is nothing to unload.
		/// </summary>
		private string currentBundleCustomAtlas = string.Empty;

		/// <summary>
		/// Cloud save text handed to memoryCard.InitComponent. It becomes null when the cloud
		/// returned nothing.
		/// </summary>
		private string currentCloudSaveGame = string.Empty;
		/// <summary>
		/// Raised before the cloud load starts and cleared by HandleOnLoadSaveGame;
		/// GetSaveGameFromCloud polls it each frame.
		/// </summary>
		private bool loadingSaveGameFromCloud = false;

		/// <summary>
		/// Each path is rebuilt on every access and ends in a slash, so a file name can be appended
		/// directly.
		/// </summary>
		public static string EVENTS_PERSISTENT_FULL_PATH { get { return (Application.persistentDataPath + "/Events/"); } }

		public static string JSON_PERSISTENT_FULL_PATH { get { return (Application.persistentDataPath + "/Json/"); } }
		public static string MISSIONS_PERSISTENT_FULL_PATH { get { return (Application.persistentDataPath + "/Missions/"); } }
		public static string LEVELS_PERSISTENT_FULL_PATH { get { return (Application.persistentDataPath + "/Levels/"); } }
		public static string TRANSLATION_PERSISTENT_FULL_PATH { get { return (Application.persistentDataPath + "/Translation/"); } }
		public static string TEMP_PERSISTENT_FULL_PATH { get { return (Application.persistentDataPath + "/TempCytera/"); } }
		public static string FTUE_PERSISTENT_FULL_PATH { get { return (Application.persistentDataPath + "/FTUE/"); } }

		/// <summary>
		/// These resolve under Application.dataPath, which in the editor is the project's Assets
		/// folder.
		/// </summary>
		public static string JSON_RESOURCES_FULL_PATH { get { return (Application.dataPath + "/Resources/Json/"); } }
		public static string EVENTS_RESOURCES_FULL_PATH { get { return (Application.dataPath + "/Resources/Json/Events/"); } }

		public static string ITEMS_RESOURCES_FULL_PATH { get { return (Application.dataPath + "/Resources/Game/Items/"); } }
		public static string CHARACTERS_FULL_PATH { get { return (Application.dataPath + "/Resources/Game/Puzzles/Characters/"); } }
		public static string LEVELS_FULL_PATH { get { return (Application.dataPath + "/Resources/Game/Puzzles/Levels/"); } }

		public static string LAYOUTS_BUNDLES_PATH { get { return (Application.dataPath + "/Data/Assets Bundles Data/Layouts/"); } }
		public static string LAYOUTS_IN_BUILD_PATH { get { return (Application.dataPath + "/Data/InBuild/Layouts/"); } }

		public static string MUSIC_BUNDLES_PATH { get { return (Application.dataPath + "/Data/Assets Bundles Data/Soundfx/Planet/"); } }
		public static string MUSIC_IN_BUILD_PATH { get { return (Application.dataPath + "/Data/InBuild/Soundfx/Planet/"); } }


		/// <summary>
		/// Runs on the singleton's object before InitDordaTo, so the debug and development flags
		/// below are reset before any controller reads them.
		/// </summary>
		void Awake()
		{
			//DEBUGG
			Debug.enableDebug = false;
			forceLanguage = false;

			// Caps the height at 1920 while keeping the aspect ratio. For example, a 1440x2560
			// screen gives a ratio of 0.5625 and a width of round(1920 * 0.5625) = 1080, so it
			// becomes 1080x1920 full screen. Screens 1920 high or less are left alone.
			int height = 1920;
			if (Screen.height > height) {
				float aspectRatio = (float)Screen.width / (float)Screen.height;
				int width = Mathf.RoundToInt(height * aspectRatio);
				Screen.SetResolution(width, height, true);
			}
			//	Localization multi-language Highlight OFF/ON
			enableLocalizedTextHighlight = false;
			//		Cheating Unbiased time OFF/ON
			enableTimeCheating = false;
			gameChapters = new Dictionary<string, AbstractChapter>();
			// isReady is static, so a second instance created after a finished boot does not run
			// the boot sequence again.
			if (!isReady)
			{
				InitDordaTo();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		void HandleOnMemoryCardReady()
		{
			InitDordaTo();
		}

		/// <summary>
		/// Below 50 MB free, shows a localized quit dialog and returns false. The WindowManager is
		/// first set up on the splash window if needed, and the event system is unlocked so the
		/// dialog can take input.
		/// </summary>
		bool CheckSpace()
		{
			if (ElmeNex.DiskSpacePlugin.AvailableSpaceMb < 50.0f)
			{
				if (!Singleton<WindowManager>.Instance.Initialized)
				{
					Singleton<WindowManager>.Instance.Init(WindowId.Splash);
				}
				Singleton<BlackBoard>.Instance.UnlockEventSystem();
				List<object> dialogMessage = new List<object>();
				dialogMessage.Add(localization.Get("no_space_title"));
				dialogMessage.Add(localization.Get("no_space_savegame"));
				WindowViewConfiguration configuration = new WindowViewConfiguration(WindowContext.Dialog_QuitApp, dialogMessage);
				Singleton<WindowManager>.Instance.NavigateTo(WindowId.DialogOkPopup, configuration, NavigationActionPriority.ExecuteWhenReady);
				return false;
			}
			return true;
		}

		public void InitDordaTo()
		{
			// Localization is set up before the space check because the no-space dialog reads its
			// strings through localization.Get.
			localization.InitComponent(enableLocalizedTextHighlight);
			// On failure isInitializating stays false, so a later call can try again.
			if(!CheckSpace())
			{
				return;
			}
			if(!isInitializating)
			{
				isInitializating = true;
				StartCoroutine(InitAsyncDordaTo());
			}
		}

		/// <summary>
		/// The order matters. External data is awaited first, and CheckTimeAntiCheating reads
		/// configuration.settings right after it, so configuration must be set by then. The cloud
		/// save is awaited before memoryCard.InitComponent receives it.
		/// </summary>
		IEnumerator InitAsyncDordaTo()
		{
			if (!isReady)
			{
				yield return StartCoroutine(externalDataController.InitComponent());
				CheckTimeAntiCheating();
				cloudManager.InitComponent();
				yield return StartCoroutine(GetSaveGameFromCloud());
				memoryCard.InitComponent(currentCloudSaveGame);
				c3POAudiosManager.InitComponent();

				rewardController.InitComponent();
				itemController.InitComponent();
				healthController.InitComponent();
				currencyController.InitComponent();
				tutorialsManager.InitComponent();
				tipsController.InitComponent();
				tutorialsItemsGenerator.InitComponent();
				promotionsController.Initcomponent();
				eventsController.InitComponent();
				dynamicDifficultyController.InitComponent();

				// Analytics is optional. When it is present, its resource-update callback is
				// routed to externalDataController.ResourcesLoaded.
				if (analyticsController != null)
				{
					analyticsController.InitComponent();
					analyticsController.analyticsManager.analyticsSwerve.SDK.ResourcesUpdatedCallback += externalDataController.ResourcesLoaded;
				}

				//Atlas
				LoadAtlas();

				//ASSETS
				colorTypes = Resources.Load<ColorsAsset>(DordaTo.COLOR_TYPE_PATH);
				tileTypeAsset = Resources.Load<TileTypeAsset>(DordaTo.TILE_TYPE_PATH);

				//Managers
				paymentsManager.InitComponent();
				// atlasLoader was created by LoadAtlas just above, so it can only be reparented
				// after that call. This needs at least one child under this object.
				atlasLoader.transform.SetParent(transform.GetChild(0));
				// The memory card's initial data and the controllers after it wait until external
				// data has fully arrived.
				yield return StartCoroutine(externalDataController.WaitForData());
				memoryCard.LoadInitialData();
				FTUEController.InitComponent();
				Singleton<MasterSoundManager>.Instance.Init();
				missionsManager.InitComponent();
				// Forces the generic loading image, since the map-specific image would need the
				// current map and its bundles.
				UpdateLoadingImageBackgroud(true);
				sceneManager.InitComponent();

				achievementController.InitComponent();
				localNotificationsManager.InitComponent();
				apteligentController.InitComponent();

				// Started without waiting, so the steps below run in the same frame, before
				// isReady turns true.
				StartCoroutine(CheckReady());
				PlayerPrefs.SetString(APP_VERSION_KEY, Application.version);
				PlayerPrefs.Save();

				memoryCard.user.AddBoot();
				// A found cloud conflict forces the save past the splash and main scene check in
				// SaveGame; otherwise a save from those scenes is skipped.
				this.SaveGame (SWCloudConflictSolver.conflictFound);

				CheckPengingAchievements ();

				CheckLogo();

			}
		}

		/// <summary>
		/// Starts the cloud load and then yields one frame at a time until HandleOnLoadSaveGame
		/// clears loadingSaveGameFromCloud, plus one more frame.
		/// </summary>
		IEnumerator GetSaveGameFromCloud()
		{

			loadingSaveGameFromCloud = true;


			StartCoroutine(cloudManager.LoadSaveGame(HandleOnLoadSaveGame));
			while (loadingSaveGameFromCloud)
			{
				yield return null;
			}
			yield return null;
		}
		void HandleOnLoadSaveGame(string fileContent)
		{

			// An empty result is stored as null, so memoryCard.InitComponent only sees either real
			// content or null.
			if (string.IsNullOrEmpty(fileContent))
			{
				currentCloudSaveGame = null;
			}
			else
			{
				currentCloudSaveGame = fileContent;
			}
			loadingSaveGameFromCloud = false;
		}

		/// <summary>
		/// When force is false and the active scene is splash or main (compared ignoring case),
		/// nothing is saved. Otherwise the save is always written locally, and it is pushed to the
		/// cloud only when cloudManager reports synchronization. If it is not synchronized,
		/// onSaveGame is never invoked.
		/// </summary>
		public void SaveGame(bool force = false, Action<bool> onSaveGame = null)
		{
			if (!force)
			{
				Scene currentLoadedScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();

				if (string.Compare(currentLoadedScene.name, DordaTo.SPLASH_SCENE, System.StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(currentLoadedScene.name, DordaTo.MAIN_SCENE, System.StringComparison.OrdinalIgnoreCase) == 0)
				{
					if(UnityEngine.Debug.isDebugBuild)
					{
						UnityEngine.Debug.Log("Saved disabled in splash and main scenes for Android platform at least force is true");
					}
					return;
				}
			}
			string saveGameCloudId = null;
			if (PersistentSingleton<DordaTo>.IsInstanceValid && PersistentSingleton<DordaTo>.Instance.cloudManager != null)
			{
				saveGameCloudId = PersistentSingleton<DordaTo>.Instance.cloudManager.GetSaveGameCloudId();
			}
			memoryCard.SaveGame(saveGameCloudId);
			if (cloudManager.IsSynchronized())
			{
				string targetString = memoryCard.GetSerializedString();
				// Without a callback, the empty HandleOnSaveSaveGame takes the result.
				StartCoroutine(cloudManager.StoreSaveGame(targetString, onSaveGame ?? HandleOnSaveSaveGame));
			}
			else
			{
				Debug.Log("[DordaTo] Not syncronized with cloud. Not saving");
			}
		}

		void HandleOnSaveSaveGame(bool success)
		{
		}

		/// <summary>
		/// Builds the logo bundle name from the lowercased system language; for example, "Spanish"
		/// gives "textures/logos/spanish". An English system language never triggers a download,
		/// and a bundle already downloaded is not loaded again.
		/// </summary>
		void CheckLogo()
		{
			if(localization.systemLanguage == string.Empty)
			{
				localization.UpdateLanguage ();
			}
			var bundle = string.Format("textures/logos/{0}",localization.systemLanguage.ToLower());
			if(!Singleton<DordaTo>.Instance.externalDataController.bundlesController.IsBundleDownloaded(bundle))
			{
				if(localization.systemLanguage != Localization.ForceLanguagesEnum.English.ToString())
				{
					Singleton<DordaTo>.Instance.externalDataController.bundlesController.LoadSingleBundle(bundle);
				}
			}
		}

		/// <summary>
		/// Guarded by a PlayerPrefs key set at the end, so this one-time scan of map progress and
		/// character max levels runs only while that key is absent.
		/// </summary>
		void CheckPengingAchievements()
		{
			if (!PlayerPrefs.HasKey(AchievementController.NOT_NOTIFIED_ACHIEVEMENTS_SEARCH))
			{
				if (this.memoryCard.planetProgression.FarthestLevelFinished(DordaTo.JAKKU_MAP, DordaTo.CORE_MEMORY_KEY) >= 54)
				{
					achievementController.LaunchNewAchievement(DordaTo.JAKKU_MAP, AchievementController.AchievementsTypes.Map);
				}

				if (this.memoryCard.planetProgression.FarthestLevelFinished(DordaTo.TAKODANA_MAP, DordaTo.CORE_MEMORY_KEY) >= 59)
				{
					achievementController.LaunchNewAchievement(DordaTo.TAKODANA_MAP, AchievementController.AchievementsTypes.Map);
				}

				if (missionsManager.GetCharacter(DordaTo.JAKKU_MAP, "Rey").GetIsInMaxLevel())
				{
					achievementController.LaunchNewAchievement("Rey", AchievementController.AchievementsTypes.LevelMax);
				}

				if (missionsManager.GetCharacter(DordaTo.JAKKU_MAP, "Unkar").GetIsInMaxLevel())
				{
					achievementController.LaunchNewAchievement("Unkar", AchievementController.AchievementsTypes.LevelMax);
				}

				if (missionsManager.GetCharacter(DordaTo.TAKODANA_MAP, "Han Solo").GetIsInMaxLevel())
				{
					achievementController.LaunchNewAchievement("HanSolo_Old", AchievementController.AchievementsTypes.LevelMax);
				}

				if (missionsManager.GetCharacter(DordaTo.TAKODANA_MAP, "Maz").GetIsInMaxLevel())
				{
					achievementController.LaunchNewAchievement("MazKanata", AchievementController.AchievementsTypes.LevelMax);
				}

				PlayerPrefs.SetInt(AchievementController.NOT_NOTIFIED_ACHIEVEMENTS_SEARCH, 1);
			}
		}

		/// <summary>
		/// Instantiates the AtlasLoader prefab and gives it the custom sprites from the Resources
		/// copy of the custom atlas. This is the default that UpdateAtlas falls back to.
		/// </summary>
		void LoadAtlas()
		{
			atlasLoader = (Instantiate(Resources.Load(DordaTo.THUMBNAILS_PATH + "AtlasLoader") as GameObject) as GameObject).GetComponent<AtlasLoader>();

			atlasLoader.customSprites = (Resources.Load(DordaTo.CUSTOM_ATLAS_NAME) as GameObject).GetComponent<CustomAtlasGameLoader>().sprite;
		}

		/// <summary>
		/// The map name is lowercased to build the bundle key, so "Takodana" gives
		/// "textures/atlas/game/takodana". The map JAKKULEVEL0_MAP keeps whatever atlas is already
		/// loaded.
		/// </summary>
		public void UpdateAtlas()
		{
			if(memoryCard.user.GetCurrentMap().ToLower() == JAKKULEVEL0_MAP.ToLower())
			{
				return;
			}
			string bundle = DordaTo.CUSTOM_ATLAS_BUNDLE_KEY + memoryCard.user.GetCurrentMap().ToLower();
			// The previous atlas bundle is unloaded unless it is excluded, which means it came
			// from Resources rather than a bundle.
			if(currentBundleCustomAtlas!= string.Empty)// Unload previous bundle
			{
				if(!configuration.assetBundles.IsAtlasExcluded(currentBundleCustomAtlas))
				{
					AssetBundleDownloadManager.UnloadAssetBundle(currentBundleCustomAtlas);
				}
			}
			if(configuration.assetBundles.IsAtlasExcluded(bundle))
			{
				atlasLoader.customSprites = (Resources.Load(DordaTo.CUSTOM_ATLAS_NAME) as GameObject).GetComponent<CustomAtlasGameLoader>().sprite;
				currentBundleCustomAtlas = bundle;
			}
			else if(Singleton<DordaTo>.Instance.externalDataController.bundlesController.IsBundleDownloaded(bundle))
			{
				currentBundleCustomAtlas = bundle;
				Singleton<StarWarsUtils>.Instance.GetAssetFromBundleAsync<GameObject>(bundle, CUSTOM_ATLAS_NAME, (go) =>
				{
					atlasLoader.customSprites = go.GetComponent<CustomAtlasGameLoader>().sprite;
				});
			}
			else //No found the bundle, so it is the original atlas
			{
				atlasLoader.customSprites = (Resources.Load(DordaTo.CUSTOM_ATLAS_NAME) as GameObject).GetComponent<CustomAtlasGameLoader>().sprite;
				currentBundleCustomAtlas = string.Empty;
			}
		}

		/// <summary>
		/// With forceGeneric, the generic image and its bundle are recorded without looking at the
		/// current map. Otherwise, the map "Jakku" gives the bundle "loadingscreen/jakku" and the
		/// image "Jakku_Loading".
		/// </summary>
		public void UpdateLoadingImageBackgroud(bool forceGeneric = false)
		{
			if(forceGeneric)
			{
				loadingSprite = Resources.Load<Sprite>(LOADING_DEFAULT_IMAGE);
				currentBundleLoadingSprite = LOADING_DEFAULT_BUNDLE;
				currentLoadingSpriteName = LOADING_DEFAULT_IMAGE;
				return;
			}
			string currentMap = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
			if(currentMap.ToLower() == JAKKULEVEL0_MAP.ToLower())
			{
				return;
			}
			string bundle = LOADING_IMAGE_BUNDLE_KEY + currentMap.ToLower();
			string imageName = currentMap  + LOADING_IMAGE_MAP_POSTFIX;
			// Returns early when the map's image is already loaded, which avoids unloading and
			// then reloading the same bundle.
			if(imageName == currentLoadingSpriteName)
			{
				return;
			}
			// The previous bundle is unloaded only when one was recorded, it differs from the new
			// one and it is not excluded.
			if(currentLoadingSpriteName != string.Empty	&& currentBundleLoadingSprite != bundle)// Unload previous bundle
			{
				if(!Singleton<DordaTo>.Instance.configuration.assetBundles.IsAtlasExcluded(currentBundleLoadingSprite))
				{
					AssetBundleDownloadManager.UnloadAssetBundle(currentBundleLoadingSprite);
				}
			}
			if(Singleton<DordaTo>.Instance.configuration.assetBundles.IsAtlasExcluded(bundle))
			{
				loadingSprite = Resources.Load<Sprite>(imageName);
				currentLoadingSpriteName = imageName;
			}
			else
			{
				// The loaded Texture2D is wrapped into a full-size sprite with a centred pivot.
				// The name and bundle fields are updated only inside the callback, and a null
				// texture falls back to the generic image.
				Singleton<StarWarsUtils>.Instance.GetAssetFromBundleAsync<Texture2D>(bundle, imageName, (sprite) =>
					{
						if(sprite != null)
						{
							currentLoadingSpriteName = imageName;
							currentBundleLoadingSprite = bundle;
							loadingSprite = Sprite.Create(sprite, new Rect(0f, 0f, sprite.width, sprite.height), new Vector2(0.5f, 0.5f));
						}
						else
						{
							loadingSprite = Resources.Load<Sprite>(LOADING_DEFAULT_IMAGE);
							currentBundleLoadingSprite = LOADING_DEFAULT_BUNDLE;
							currentLoadingSpriteName = LOADING_DEFAULT_IMAGE;
						}

					});
			}
		}

		/// <summary>
		/// Checks IsSystemReady once per frame and logs each time it is not ready. It then sets
		/// isReady before raising the event, so handlers already see isReady as true.
		/// </summary>
		IEnumerator CheckReady()
		{

			while (!IsSystemReady())
			{
				Debug.Log("CHECK READY");
				yield return null;
			}
			isReady = true;

			if (onDordaToReady != null)
			{
				onDordaToReady();
			}
		}

		/// <summary>
		/// Replaces gameLevels and stores the planet info of each chapter it reports under that
		/// chapter's name in gameChapters.
		/// </summary>
		public void SetGameLevels(object _gameLevels)
		{
			gameLevels = _gameLevels;
			List<string> chapters = LevelDataController.GetChaptersName(gameLevels);
			foreach (var item in chapters)
			{
				if (!gameChapters.ContainsKey(chapters[0]))
				{
					gameChapters.Add(item, LevelDataController.GetPlanetInfo(gameLevels, item));
				}
				else
				{
					gameChapters[item] = LevelDataController.GetPlanetInfo(gameLevels, item);
				}
			}
		}

		/// <summary>
		/// Merges the event's levels into gameLevels and registers the event chapter's info in
		/// gameChapters. SetGameLevels must have run first, because gameLevels is passed to
		/// LevelDataController as the parent.
		/// </summary>
		public void SetEventLevels(object _eventLevels)
		{
			List<string> chapters = LevelDataController.GetChaptersName(_eventLevels);
			if (chapters.Count > 1)
			{
				Debug.LogError("Should be only one chapter in an Event, please check the event: " + chapters[0]);
			}
			else if (chapters.Count == 0)
			{
				Debug.LogError("Should be at least one chapter in an Event");
			}
			LevelDataController.AddEventToFather(gameLevels, _eventLevels);
			if (!gameChapters.ContainsKey(chapters[0]))
			{
				gameChapters.Add(chapters[0], LevelDataController.GetEventInfo(gameLevels, chapters[0]));
			}
			else
			{
				gameChapters[chapters[0]] = LevelDataController.GetEventInfo(gameLevels, chapters[0]);
			}
		}

		/// <summary>
		/// True only when external data is marked ready, gameLevels is set and configuration is
		/// set; CheckReady waits on this.
		/// </summary>
		bool IsSystemReady()
		{
			return
				(externalDataController != null && externalDataController.externalDataReady)
				&& (gameLevels != null)
				&& configuration != null
				;
		}

		/// <summary>
		/// Joins the three parts with no separator; for example, ITEMS_PATH, "X" and THUMBNAIL_TYPE
		/// give "Game/Items/X_Thumbnail".
		/// </summary>
		public static string DecompilePath(string path, string key, string type)
		{
			return string.Format("{0}{1}{2}", path, key, type);
		}

		public void CheckTimeAntiCheating()
		{
			// Cheating is enabled when either the configuration setting or the inspector flag asks
			// for it. Awake clears that flag, so during boot only the configuration decides.
			if (Singleton<DordaTo>.Instance.configuration.settings.IsEnableTimeCheating() || enableTimeCheating) {
				UnbiasedTime.Instance.EnableCheating (true);
			}
		}

		/// <summary>
		/// Returns null, not an empty array, when there are no subscribers.
		/// </summary>
		public static Delegate[] GetSubscriptions()
		{
			if (DordaTo.onDordaToReady != null)
			{
				return DordaTo.onDordaToReady.GetInvocationList();
			}
			return null;
		}
	}
}
