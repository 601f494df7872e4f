using System.Collections.Generic;
using ObnoNex.FTUESystem;

namespace Core.Json
{
    /// <summary>
    /// Configuration is the root element into the JSON schema.
    /// </summary>
    [System.Serializable]
    public class Configuration
    {
        /// <summary>
        /// The version of the config.json file.
        /// </summary>
        [UnityEngine.Space(5)]
        public int version;

        /// <summary>
        /// The settings data json.
        /// </summary>
        [UnityEngine.Space(5)]
        public SettingsDataJson settings;

        /// <summary>
        /// The initial data json.
        /// </summary>
        [UnityEngine.Space(5)]
        public InitialDataJson initialData;

        /// <summary>
        /// The items data json.
        /// </summary>
        [UnityEngine.Space(5)]
        public ItemsDataJson itemsData;

        /// <summary>
        /// The store data json.
        /// </summary>
        [UnityEngine.Space(5)]
        public StoreDataJson storeData;

        /// <summary>
        /// The swrve promotions.
        /// </summary>
        [UnityEngine.Space(5)]
        public List<SwrvePromotionJson> swrvePromotions;

        /// <summary>
        /// The analytics data json.
        /// </summary>
        [UnityEngine.Space(5)]
        public AnalyticsDataJson analyticsData;

        /// <summary>
        /// The FTUE data json.
        /// </summary>
        [UnityEngine.Space(5)]
        public FTUEJson ftueData;

        /// <summary>
        /// The characters json.
        /// </summary>
        [UnityEngine.Space(5)]
        public CharactersJson characters;

        /// <summary>
        /// The tutorials data json.
        /// </summary>
        [UnityEngine.Space(5)]
        public TutorialsDataJson tutorialsData;

        /// <summary>
        /// The asset bundles json.
        /// </summary>
        [UnityEngine.Space(5)]
        public AssetsBundleJson assetBundles;

        /// <summary>
        /// The progression.
        /// </summary>
        [UnityEngine.Space(5)]
        public ProgressionDataJson progression;

        /// <summary>
        /// The missions data.
        /// </summary>
        [UnityEngine.Space(5)]
        public MissionsDataJson missions;
    }

    /// <summary>
    /// FTUE Json.
    /// </summary>
    [System.Serializable]
    public class FTUEJson
    {
        /// <summary>
        /// The ftue game tweaks.
        /// </summary>
        [UnityEngine.Header("INFO: The levels are inclusive")]
        public List<FTUEGameTweak> ftueGameTweaks;

        /// <summary>
        /// FTUE progression tweaks (every game tweaks checked at map state).
        /// </summary>
        [UnityEngine.Space(5)]
        public List<FTUEProgressionTweak> ftueProgressionTweaks;
    }

    /// <summary>
    /// FTUE game tweak.
    /// </summary>
    [System.Serializable]
    public class FTUEGameTweak
    {
        /// <summary>
        /// The game condition associated with these tweaks.
        /// </summary>
        public GameFTUE.FTUEGameCondition gameCondition;

        /// <summary>
        /// The parameters used to set this tweak.
        /// </summary>
        public string[] parameters;

        /// <summary>
        /// The validation settings.
        /// </summary>
        public ValidationData validationData;
    }

    /// <summary>
    /// FTUE progression tweak.
    /// </summary>
    [System.Serializable]
    public class FTUEProgressionTweak
    {
        /// <summary>
        /// The progression condition associated with these tweaks.
        /// </summary>
        public ProgressionFTUE.FTUEProgressionCondition progressionCondition;

        /// <summary>
        /// The parameters used to set this tweak.
        /// </summary>
        public string[] parameters;

        /// <summary>
        /// The validation settings.
        /// </summary>
        public ValidationData validationData;

        /// <summary>
        /// Whether to block the flow of the map or not.
        /// </summary>
        public bool blockMapFlow;
    }

    /// <summary>
    /// Validation data.
    /// </summary>
    [System.Serializable]
    public class ValidationData
    {
        /// <summary>
        /// Chapter and level the validation flags below are measured against. The header on
        /// ftueGameTweaks says levels are inclusive.
        /// </summary>
        public string chapterName;

        public int levelNumber;

        #region Condition validation

        /// <summary>
        /// Whether the condition gets applied only one time.
        /// </summary>
        [UnityEngine.Space(5)]
        public bool isOnlyOne;

        /// <summary>
        /// Whether the condition gets applied until the given level number.
        /// </summary>
        public bool isUntil;

        /// <summary>
        /// Whether the condition gets applied in a range.
        /// </summary>
        public bool isRanged;

        /// <summary>
        /// The from level condition.
        /// </summary>
        public int fromLevel;

        #endregion

        #region Timing validation

        /// <summary>
        /// Timing flags paired with the level flags above.
        /// </summary>
        public bool onlyAfterLastLevel;

        public bool onlyAfterWinLastLevel;

        #endregion
    }

    /// <summary>
    /// Progression data json.
    /// </summary>
    [System.Serializable]
    public class ProgressionDataJson
    {
        /// <summary>
        /// The normal soft coins rewards.
        /// </summary>
        [UnityEngine.Space(5)]
        [UnityEngine.Header("SoftCoins Default Rewards")]
        public int normalSoftCoinsRewards;

        /// <summary>
        /// The expert soft coins rewards.
        /// </summary>
        public int expertSoftCoinsRewards;

        /// <summary>
        /// The master soft coins rewards.
        /// </summary>
        public int masterSoftCoinsRewards;

        /// <summary>
        /// The normal hard coins rewards.
        /// </summary>
        [UnityEngine.Header("HardCoins Default Rewards")]
        [UnityEngine.Space(5)]
        public int normalHardCoinsRewards;

        /// <summary>
        /// The expert hard coins rewards.
        /// </summary>
        public int expertHardCoinsRewards;

        /// <summary>
        /// The master hard coins rewards.
        /// </summary>
        public int masterHardCoinsRewards;

        /// <summary>
        /// Offsets to the move count for each tier.
        /// </summary>
        [UnityEngine.Space(5)]
        [UnityEngine.Header("Moves Default Offsets")]
        public int normalMovesOffset;

        public int expertTierMovesOffset;

        public int masterTierMovesOffset;

        [UnityEngine.Space(5)]
        [UnityEngine.Header("Characters Default Offsets")]
        public int expertTierCharactersOffset;

        [UnityEngine.Header("Colors of board backgrounds")]
        public List<BackgroundColors> backgroundColors;
        [UnityEngine.Header("Chapter order")]
        public ChapterSettings[] chapterSettings;

        /// <summary>
        /// The map nodes settings.
        /// </summary>
        [UnityEngine.Space(5)]
        [UnityEngine.Header("Nodes position in Map")]
        public List<MapNodesSetting> mapNodesSettings;

        /// <summary>
        /// Gets the map node setting with the given name.
        /// </summary>
        /// <returns>The map node settings.</returns>
        /// <param name="mapName">Map name.</param>
        public List<MapNodePosition> GetMapNodeSettings(string mapName)
        {
            // With duplicate names the last match wins, because the loop does not break.
            List<MapNodePosition> results = null;

            // Creates the list lazily, so this getter can mutate the config.
            if (mapNodesSettings == null)
            {
                mapNodesSettings = new List<MapNodesSetting>();
            }

            foreach (var mapNodeSetting in mapNodesSettings)
            {
                if (mapNodeSetting.name == mapName)
                {
                    if (mapNodeSetting.nodesPosition == null)
                    {
                        mapNodeSetting.nodesPosition = new List<MapNodePosition>();
                    }

                    results = mapNodeSetting.nodesPosition;
                }
            }

            // A missing map gets a new empty entry added to mapNodesSettings, so the caller's
            // additions to the returned list persist in the config.
            if (results == null)
            {
                UnityEngine.Debug.LogWarning("There is no node settings for map: " + mapName + " creating one.");

                MapNodesSetting mapNodesSetting = new MapNodesSetting();
                mapNodesSetting.nodesPosition = new List<MapNodePosition>();
                mapNodesSetting.name = mapName;

                mapNodesSettings.Add(mapNodesSetting);
                results = mapNodesSetting.nodesPosition;
            }

            return results;
        }
    }

    [System.Serializable]
    public class BonusLevelInfo
    {
        public string name;

        public string planet;

        public string description;

        /// <summary>
        /// The mission number to output in progression (or using mayCorrespondingBoard).
        /// </summary>
        public int missionNumber;

        /// <summary>
        /// Mission penalization
        /// </summary>
        public int coolDown;

        /// <summary>
        /// This field (rewardInfo.type = FAMILY_TYPE.BONUS_LEVEL) is necessary for handling the story vs region board display.
        /// </summary>
        [UnityEngine.HideInInspector]
        public FamilyRewards family = FamilyRewards.Mission;

        public List<RewardLootlInfo> rewardLoot;
    }

    [System.Serializable]
    public class RewardLootlInfo
    {
        public List<MissionReward> rewards;
    }

    [System.Serializable]
    public class BackgroundColors
    {
        public string name;

        /// <summary>
        /// Colour channels are limited to 0..1 in the inspector only; values read from JSON are not
        /// clamped.
        /// </summary>
        [UnityEngine.Range(0, 1)]
        public float r;

        [UnityEngine.Range(0, 1)]
        public float g;

        [UnityEngine.Range(0, 1)]
        public float b;

        [UnityEngine.Range(0, 1)]
        public float a;
    }

    [System.Serializable]
    public class ChapterSettings
    {
        public string name;

        public string previousChapterCompleted;

        public string nextChapter;
        
        public bool isComingSoon;

        public string[] soundsNeededInMap;
        
        public string[] soundsNeededInGame; 
    }

    [System.Serializable]
    public class MapNodesSetting
    {
        /// <summary>
        /// The node name.
        /// </summary>
        public string name;

        /// <summary>
        /// The base distance.
        /// </summary>
        public float baseDistance;

        /// <summary>
        /// The camera start.
        /// </summary>
        public float cameraStart;

        /// <summary>
        /// The end of the camera.
        /// </summary>
        public float cameraEnd;

        /// <summary>
        /// The max length of the path.
        /// </summary>
        public float maxPathLength;

        /// <summary>
        /// The nodes position.
        /// </summary>
        public List<MapNodePosition> nodesPosition;
    }

    [System.Serializable]
    public class MapNodePosition : System.ICloneable
    {
        public float distance;

        public float xPos;
        public float yPos;
        public float zPos;
        public float xRot;
        public float yRot;
        public float zRot;

        public float xNodePos;
        public float yNodePos;
        public float zNodePos;

        public object Clone()
        {
            // Shallow copy, which is enough because every field is a float value.
            return this.MemberwiseClone();
        }
    }
}
