using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ElmeNex.Engine.Audio;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class ChapterAttribute : PropertyAttribute {}

public class LevelsSetAttribute : PropertyAttribute {}

namespace ObnoNex.blackBoard
{
	[System.Serializable]
	public class SwrvePlaftormsConfig
	{
		public SwrvePlaformConfig[] platformsConfig;

		public SwrvePlaftormsConfig(){ }

		public AnalyticsSwrveConfig GetConfig(string platformId)
		{
			if(string.IsNullOrEmpty(platformId))
				return null;
			
			AnalyticsSwrveConfig config = platformsConfig.Where(swrveConfig => swrveConfig.platformId == platformId).First().platformSwrveConfig;

			return config;
		}
	}

	[System.Serializable]
	public class SwrvePlaformConfig
	{
		public string platformId;
		public AnalyticsSwrveConfig platformSwrveConfig;

		public SwrvePlaformConfig(){ }
	}
        


	public class BlackBoard : PersistentSingleton<BlackBoard> 
	{

		public static bool isLoadingLevel = false;

		public enum DifficultEnum
		{
			Normal,
			Expert,
			Master,
			Min,
		}

		public const string SWRVE_PLATFORM_ID_IOS = "IOS";
		public const string SWRVE_PLATFORM_ID_ANDROID = "ANDROID";
		public const string SWRVE_PLATFORM_ID_AMAZON = "AMAZON";

		[Header ("App Settings")]
		[Range (5,60)]
		public int framesPerSecond;
		public Core.Performance.Scalability.QualityConfig.DeviceLevel editorDeviceLevel;

		#region LEVEL_SETTINGS

		[Chapter ()]
		[Header ("Level Settings")]
		public string chapterName;


		[LevelsSet ()]
		public string activeLevelsSet;


        [SerializeField]
		private int levelNumber;


		[HideInInspector]public int LevelNumberToStart = -1;

		public int LevelNumber
		{
			get{ return levelNumber; }
			set { levelNumber = value;}
		}

		public AbstractLevel Level
		{ 
			get {
				return _level;
			}

			set {
				_level = value;

				if (value != null) {
					Map map = DordaTo.Instance.memoryCard.user.GetCurrentMap ();
					goals = StarWarsUtils.GetLevelGoals (map, value);
				} else {

					DordaTo.Instance.apteligentController.SendBreadCrum (string.Format ("Level is null"));

					if (goals != null)
						goals.Clear ();
					goals = null;
				}
			}
		}

		public BlackBoard.DifficultEnum difficulty;

		public BlackBoard.DifficultEnum Difficulty{get{ return difficulty; } set{ difficulty = value;}}

		public bool wasAlreadyCompleted = false;

		private AbstractLevel _level;

		[SpaceAttribute (5)]
		public Dictionary<int,List<GoalWinConditionData>> goals;

		#endregion


		#region GAME_SETTINGS

		[Header ("Game Settings")]
		public bool cameFromGame;
		public bool cameFromMap;
		public bool isRestart;
		public bool isWin;
		public bool isFarthestLevel;

		#endregion



		//info of the current game
		public static event Action OnBlackBoardReady;

		public static event Action OnBlackBoardDestroyed;

		public static bool isReady = false;

		[Header ("Droid keys")]

		public string droidSelectedName;
		public string droidPowerUpName;

		#region ANALYTICS_SETTINGS

		//swrve analytics configuration
		[Header ("Analytics Settings")]
		public AnalyticsDMOConfig DMO;

		public SwrvePlaftormsConfig swrvePlatformConfig;

		public AnalyticsSwrveConfig Swrve
		{
			get
			{
				return GetSwrveConfig ();
			}
		}

		private AnalyticsSwrveConfig GetSwrveConfig()
		{
			if (swrvePlatformConfig == null)
				return null;
			
			string platformId = GetCurrentPlaformId ();
			return swrvePlatformConfig.GetConfig (platformId);
		}

		private string GetCurrentPlaformId()
		{
			string platformId = SWRVE_PLATFORM_ID_IOS;

			#if UNITY_ANDROID
			platformId = SWRVE_PLATFORM_ID_ANDROID;
			#elif UNITY_AMAZON
			platformId = SWRVE_PLATFORM_ID_AMAZON;
			#endif
			return platformId;
		}

		#endregion

		private EventSystem eventSystem;

		private void Awake()
		{
			eventSystem = GetComponent<EventSystem> ();
			Application.targetFrameRate = framesPerSecond;
			SceneManager.sceneLoaded += SceneManager_sceneLoaded;
			isReady = true;
			if (OnBlackBoardReady != null)OnBlackBoardReady ();
		}

		override protected void OnDestroy()
		{
			if (OnBlackBoardDestroyed != null)OnBlackBoardDestroyed ();
			SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
			base.OnDestroy ();
		}

		private void SceneManager_sceneLoaded (Scene arg0, LoadSceneMode arg1)
		{
			isLoadingLevel = false;
		}

		public void Reset()
		{
			LevelNumber = 1;
			LevelNumberToStart = -1;
			wasAlreadyCompleted = false;
			cameFromGame = false;
			isRestart = false;
			isWin = false;
			isFarthestLevel = false;
			cameFromMap = false;
		}

		public void LockEventSystem()
		{
			if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs ("LockEventSystem"))
			{
				Debug.Log ("<color=cyan>[BlackBoard] LockEventSystem</color>");
			}
			if (eventSystem != null)
			{
				eventSystem.enabled = false;
			}
		}

		public void UnlockEventSystem()
		{
			if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs ("LockEventSystem"))
			{
				Debug.Log ("<color=cyan>[BlackBoard] UnlockEventSystem</color>");
			}
			if (eventSystem != null)
			{
				eventSystem.enabled = true;
			}
		}
	}
}
