/*
 * Declares the game's settings as [Serializable] classes grouped under inspector headers. The
 * groups are downloads, lives, match-3 scoring, sprite lookup tables, rating, local notifications,
 * tips, coming-soon, droid sharing, gates, missions, dynamic difficulty and video ads, plus
 * asset-bundle lists. Header, Space and Tooltip only change how fields appear in the Unity
 * inspector and have no effect on stored values. Apart from two localization getters on the
 * notification classes, the types hold data only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Json
{
	[System.Serializable]
	public class SettingsDataJson
	{
		[Header("Download Settings")]
		public int bundlesSize;
		[Header("Time Cheating")]
		//to enable or disable the time cheating
		public bool enableTimeCheating;
        [Header("User Settings")]
		public int MaxLives;
		public int RegenerationTimeInSeconds;
		public int CostOfLifeRefill;
		[Header("SoftCoins Default Rewards")]
		[Space(5)]
		public int oldSavedGameDefaultSoftCoins;
        [Header("Match3 Settings")]
        public Match3Settings match3Settings;
        [Header("Image Settings")]
        public AtlasImageSettings[] atlasImageSettings;
        public ItemsQuantityToImageSettings[] ItemsQuanitityToImageSettings;
        public AtlasTileSettings[] atlasTileSettings;
        public AtlasColorSettings[] atlasColorSettings;

        [Header("Rate Settings")]
        public RateSettings rateSettings;

        [Header("Local Notification Settings")]
        public LocalNotificationSettings localNotificationSettings;

        [Header("Tips Settings")]
        public TipsSettings tipSettings;

        [Header("Coming soon Settings")]
        public ComingSoonSettings comingSoonSettings;

        [Header("Share droids Settings")]
        public ShareDroidsSettings shareDroidsSettings;

        [Header("Gate Settings")]
        public float timeUntilBuyWithHardCoins;
        public float costToBuyWithHardCoins;
        /// <summary>
        /// Entries keep the order they have in the data; this class does not sort them.
        /// </summary>
        public List<TimeCostGateJson> costHardCoinsPerTime;
        public int blockOfMinutesAfterLimit;
        public int costPerBlock;

		[Header("Mission Settings")]
		//to enable or disable the automatic opening of the missionsPopUp in Droid Bay
		public bool autoOpenMissionsPopup;
		public string masterDifficultyPopupChapter;

		[Header("Dynamic difficulty Settings")]
		[Tooltip("If set to false all dynamic difficulty logic will be deactivated")]
		public bool dynamicDifficultyEnabled;
		public DynamicDifficultyConfigurationByTimeSpan globalTimeSpanConfiguration;
		public DynamicDifficultyConfiguration globalRetriesConfiguration;
		
		[Header("Video Ads Settings")]
		public string rewardsBoostVideoAdIdIOS;
		public string rewardsBoostVideoAdIdAndroid;
		public bool useTestsAdsIds;
		public string testRewardsBoostVideoAdIdIOS;
		public string testRewardsBoostVideoAdIdAndroid;
		public string itunesAppId;
		[Tooltip("Starting this chapter the user will be classified as a payer or nonpayer user")]
		public string minProgressionChapterIndex;
		[Tooltip("Starting this level the user will be classified as a payer or nonpayer user")]		
		public int minProgressionLevelIndex;
		[Tooltip("Max accumulated payments a user should pay to be considered a payer user")]	
		public float maxPaymentForAdsDisplay;
		[Tooltip("Success chance the first time the user asks for double reward after a video")]
		public float initialChance;
		[Tooltip("Success chance the second time the user asks for double reward after a video")]
		public float baseChance;
		[Tooltip("Percent of increment each time the user asks for a double reward and fails")]
		public float chanceIncrement;
		[Tooltip("How much time the double reward effect lasts")]
		public float rewardTimeInMinutes;		
		[Tooltip("How much multiplies the reward (2x, 3x, 4x...)")]
		public float rewardMultiplier;		
		[Tooltip("Minimal time between video impressions")]
		public float coolDownTimeBetweenVideos;		
		[Tooltip("Enable or disable this feature globally")]
		public bool enableVideoAds;
	}

	[System.Serializable]
	public class TimeCostGateJson
	{
		/// <summary>
		/// A plain int pair; this class fixes no unit for either value.
		/// </summary>
		public int time;
		public int cost;
	}

	[System.Serializable]
	public class AssetsBundleJson
	{
		/// <summary>
		/// The excluded-from-bundles lists hold plain name strings, while SFXBundles holds
		/// SoundManagerFabric.AudioAssetData entries.
		/// </summary>
		[Space(5)] public List<BundleDataJson> bundlesToDownload;
		[Space(5)] public List<string> charactersExcludedFromBundles;
		[Space(5)] public List<string> AtlasExcludedFromBundles;
		[Space(5)] public List<SoundManagerFabric.AudioAssetData> SFXBundles;
		[Space(5)] public List<string> TutorialsExcludedFromBundles;
		[Space(5)] public List<string> LayoutsExcludedFromBundles;
		[Space(5)] public List<string> RewardsExcludedFromBundles;
		[Space(5)] public List<string> prefabsExcludedFromBundles;
		[Space(5)] public List<BundlesPerPlanet> bundlesPerPlanets;
	}

	[System.Serializable]
	public class BundlesPerPlanet
	{
		/// <summary>
		/// Ties a named entry to a chapter name, a level number and the names of the bundles it
		/// needs.
		/// </summary>
		public string name;
		public string chapterToUnlock;
		public int levelNumberToUnlock;
		public string[] bundlesNeeded;
	}

	[System.Serializable]
	public class BundleDataJson
	{
		public string name;
		/// <summary>
		/// A long, so sizes above int.MaxValue (2,147,483,647) still fit.
		/// </summary>
		public long size;
	}

    [System.Serializable]
    public class TipsSettings
    {
        public List<string> scenesToIgnoreReset;
    }

    #region Match3Settings

	[System.Serializable]
	public class Match3Settings
	{
		[Header("Score System")]
		public float multiplierWait;
		public int maxMultiplier;
	}

	[System.Serializable]
	public class AtlasImageSettings
	{
		public string name;
		public string spriteName;
	}

	[System.Serializable]
    public class AtlasTileSettings
    {
        [TileType]
        public int tile;
        public string spriteName;
    }

	[System.Serializable]
    public class AtlasColorSettings
    {
        [Colors]        
        public int color;
        public string spriteName;
    }    

    [System.Serializable]
    public class ItemsQuantityToImageSettings
    {
        public string name;
        public int quantity;
        public string key; //this is a quantity in string format example "+" = more than 5
    }

	#endregion

    #region RateSettings

    [System.Serializable]
    public class RateSettings
    {
        public int minLevel;
        public int minDaysToShow;
        public int minVersion;

        public int levelsWinThreshold;

        public string iosAppId;
        public string androidAppId;
        public string amazonAppId;
    }
    #endregion

    #region LocalNotificationSettings
    [System.Serializable]
    public class LocalNotificationSettings
    {
        public string notificationsTitle;
        public List<TemporizedLocalNotificationData> temporizedNotifications;
        public LocalNotificationData livesRefilledNotification;
        public LocalNotificationData gateUnlockNotification;
        public List<NotificationChapterConversion> chaptersConversions;
        public List<NotificationDroidConversion> droidsConversions;

        /// <summary>
        /// Has no null or empty guard, so whatever notificationsTitle holds, null included, is
        /// passed straight to localization.Get.
        /// </summary>
        public string GetNotificationsTitle()
        {
            return ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(notificationsTitle);
        }        
    }

    [System.Serializable]
    public class LocalNotificationData
    {
        public string id;
        public string message;
        public List<LocalNotificationFormatSourceType> formatSources;
        public LocalNotificationRepetitionType repetitionType;

        /// <summary>
        /// Like the title getter, this hands message to localization.Get without checking it first.
        /// </summary>
        public string GetMessage()
        {
            return ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization
                          .Get(message);
        }
    }

    [System.Serializable]
    public class TemporizedLocalNotificationData : LocalNotificationData
    {
        /// <summary>
        /// Adds a day count to the inherited id, message, format sources and repetition type.
        /// </summary>
        public int days;
    }

    #endregion

    #region Coming soon Settings
    [System.Serializable]
    public class ComingSoonSettings
    {
        public string chapterName;
        public int levelNumber;
        public bool endgame;
    }
    #endregion
    
    
    #region Share droids settings
	[System.Serializable]
	public class ShareDroidsSettings
	{
        public List<string> chapterNamesToShow;
	}
	#endregion
}
