/*
 * Builds the list of mission buttons in the missions popup. DynamicConfigure (from window
 * parameters) and UpdateContent (from the currently active missions) both lead to
 * ConfigurePopUpInfo, which destroys the previous buttons, adds the special buttons (video reward,
 * next planet), then one button per mission in per-type containers. After that it derives
 * container activation, scrolling, background height and the completed-missions badge from what it
 * just created. missionsInstances is the shared state behind these steps and is exposed through
 * MissionButtons. Awake registers input and event hooks that OnDestroy removes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ObnoNex.AppManager;
using ObnoNex.Maps.Bases.Abstract;
using ElmeNex.Core.Utils;
using ObnoNex.Ads;
using ObnoNex.UI.Windows;
using Core.Json.Levels;
using Core.Json.Missions;
using System.Linq;

namespace ObnoNex.UI.PopUps
{
	/// <summary>
	/// Payload expected at parameters index 0 by MissionsPopupConfigurator.DynamicConfigure.
	/// </summary>
	public class MissionsPopupInfo
	{
		public List<AbstractMission> missionsData;
		/// <summary>
		/// Read by GenerateMissionButton with Contains; when null, every mission button keeps its
		/// automatic entry animation.
		/// </summary>
		public List<string> entryAnimDisabledMissionIds;	//indica a los que estamos cogiendo los premios de las misiones que acaban de ser completadas al instante
															//para evitar que se reproduzca su animación de entrada porque va muy pesada y algo cutre ver 2 mas cuando ya hay otra animación triunfal

		public MissionsPopupInfo()
		{
		}
	}

	/// <summary>
	/// Serializable so that type/container pairs can be set in the Unity inspector through
	/// missionsContentsByType.
	/// </summary>
	[Serializable]
	public class MissionsContentByType
	{
		public MissionType missionType;
		/// <summary>
		/// Parent for the buttons of this type; CheckContentsActivation shows or hides it based on
		/// its child count.
		/// </summary>
		public RectTransform missionContent;
	}

	public class MissionsPopupConfigurator : WindowViewConfigurator
	{
		/// <summary>
		/// Receives the live missionsInstances list itself, not a copy, after each rebuild.
		/// </summary>
		public static Action<List<GameObject>> OnConfiguredMissionItems;

		private const int MISSIONS_ITEMS_INFO_INDEX = 0;
		/// <summary>
		/// With 4 or more buttons, scrolling and the mask are on and the background keeps its
		/// original size. With fewer, scrolling is off and the background is resized to fit.
		/// </summary>
		private const int BUTTONS_COUNT_TO_DISABLE_SCROLL = 4;

		[Header("PopUp References")]
		public GameObject notificationContent;      
		public TextMeshProUGUI notificationCountText;
		public ScrollRect scrollRect;
		public GameObject mask;
		public RectTransform expandableBackground;
	
		[Header("Missions References")]
		public MissionButtonController defautlMissionPrefab;
		public MissionButtonController goToEventMissionPrefab;
		public MissionButtonController videoRewardMissionPrefab;
		public MissionButtonController nextPlanetPrefab;
		/// <summary>
		/// Base height for one button; the next two fields add per extra button and per active
		/// group in ExpandSizeOfPanelToFitMissionButtons.
		/// </summary>
		public float oneMissionHeight = 865f;
		public float offsetForEachMission = 450f;
		public float missionsGroupHeight = 40f;
		/// <summary>
		/// The order of this list sets the order in which the groups are built.
		/// </summary>
		public List<MissionsContentByType> missionsContentsByType;

		/// <summary>
		/// Stored in Awake; the long-list branch of ExpandSizeOfPanelToFitMissionButtons restores
		/// it.
		/// </summary>
		private Vector2 originalExpandableBackgroundSizeDelta;
		private List<GameObject> missionsInstances = new List<GameObject>();
		private List<string> entryAnimDisabledMissionIds;
		/// <summary>
		/// Number of active type containers, set by CheckContentsActivation and used in the height
		/// formula.
		/// </summary>
		private int groupNumbers;

		/// <summary>
		/// Returns the same list that Clear empties and rebuilds, so callers always see the current
		/// buttons.
		/// </summary>
		public List<GameObject> MissionButtons 
		{
			get 
			{ 
				return missionsInstances; 
			} 
		}

		#region MonoBehaviour

		private void Awake()
		{
			originalExpandableBackgroundSizeDelta = expandableBackground.sizeDelta;
			AbstractLevelButton.OnButtonClicked += AbstractLevelButton_OnButtonClicked;
			MovePathCameraBehaviour.OnMovingStarting += MovePathCameraBehaviour_OnMovingStarting;
			// The popup canvas camera is added for raycasts and a layer is ignored while this
			// popup exists; OnDestroy undoes both with the same arguments.
			Singleton<GeneraInputManager>.Instance.AddNewCameraForRaycast(Singleton<WindowManager>.Instance.Canvas.worldCamera);
			Singleton<GeneraInputManager>.Instance.AddNewLayerToIgnore(LayerMask.NameToLayer("Collisionable"));
		}

		private void OnDestroy()
		{
			AbstractLevelButton.OnButtonClicked -= AbstractLevelButton_OnButtonClicked;
			MovePathCameraBehaviour.OnMovingStarting -= MovePathCameraBehaviour_OnMovingStarting;
            // The undo is skipped when the input manager instance is no longer valid.
            if (Singleton<GeneraInputManager>.IsInstanceValid)
			{
				Singleton<GeneraInputManager>.Instance.RemoveLayerToIgnore(LayerMask.NameToLayer("Collisionable"));
				Singleton<GeneraInputManager>.Instance.RemoveCameraForRaycast(Singleton<WindowManager>.Instance.Canvas.worldCamera);
			}

			StopCoroutine("AutoPopupBack");
		}

		#endregion

		#region WindowViewConfigurator

		protected override void DynamicConfigure(WindowViewConfiguration configuration)
		{
			if (configuration == null ||
				configuration.parameters == null)
				return;

			// When the payload is missing or of another type, the method returns without clearing,
			// so any previous buttons stay.
			if (configuration.parameters.Count > MISSIONS_ITEMS_INFO_INDEX)
			{
				var popupInfo = configuration.parameters[MISSIONS_ITEMS_INFO_INDEX] as MissionsPopupInfo;
				if (popupInfo == null)
					return;

				var missionDatas = popupInfo.missionsData;
				if (missionDatas == null)
					return;

				// Must be set before ConfigurePopUpInfo because GenerateMissionButton reads it; it
				// is not reset, so a later UpdateContent reuses it.
				entryAnimDisabledMissionIds = popupInfo.entryAnimDisabledMissionIds;

				ConfigurePopUpInfo(missionDatas);
			}
		}
		#endregion

		#region MissionsPopupConfiguration

		/// <summary>
		/// Rebuilds from the missions manager; a null or empty result returns before Clear, so the
		/// existing buttons remain.
		/// </summary>
		public void UpdateContent()
		{
			var missions = Singleton<AppManager.DordaTo>.Instance.missionsManager.GetCurrentActiveMissions();

			if (missions == null || missions.Count == 0)
				return;

			ConfigurePopUpInfo(missions);
		}

		private void AbstractLevelButton_OnButtonClicked(int obj)
		{
			// Unsubscribes before closing, so later clicks no longer reach this popup.
			AbstractLevelButton.OnButtonClicked -= AbstractLevelButton_OnButtonClicked;
			var windowLogic = Singleton<WindowManager>.Instance.CurrentWindow.WindowLogic as MapMainWindowLogic;
			windowLogic.CloseMissionsPopup(false);
		}

		private void MovePathCameraBehaviour_OnMovingStarting()
		{
			MovePathCameraBehaviour.OnMovingStarting -= MovePathCameraBehaviour_OnMovingStarting;
			var windowLogic = Singleton<WindowManager>.Instance.CurrentWindow.WindowLogic as MapMainWindowLogic;
			windowLogic.CloseMissionsPopup(false);
		}

		/// <summary>
		/// The order matters. Clear comes first. CheckContentsActivation needs the new children in
		/// place. ConfigureScroll and the resize read missionsInstances.Count, and the resize also
		/// needs groupNumbers from CheckContentsActivation. A null list still clears the popup.
		/// </summary>
		private void ConfigurePopUpInfo(List<AbstractMission> popupInfo)
		{
			Clear();

			if (popupInfo ==  null)
				return;

			ConfigureSpecialButtons(popupInfo);
			ConfigureMainMissionsGroups(popupInfo);
			CheckContentsActivation();
			ConfigureScroll();
			ExpandSizeOfPanelToFitMissionButtons();
			ConfigureNotifications();

			// Listeners get the list with the special buttons first, followed by the mission
			// buttons in group order.
			if (OnConfiguredMissionItems != null)
				OnConfiguredMissionItems.Invoke(missionsInstances);
		}

		private void ConfigureSpecialButtons(List<AbstractMission> missionDatas)
		{
			//si el boton de video está ready metemos la misión manualmente, por si acaba de completarse la suya pero queremos dar tiempo a que de tiempo a ver el video
			if(AdsManager.IsRewardsBoostVideoReady())
			{
				var missionType = MissionType.VIDEO_REWARD;
                var prefab = GetMissionsPrefabByType(missionType);
				var content = GetMissionsContentByType(missionType);
                GenerateVideoButton(prefab, content);
            }

			//Vamos con el botón de siguiente planeta
			string currentMap = Singleton<AppManager.DordaTo>.Instance.memoryCard.user.GetCurrentMap();
			// One specific map never gets the next-planet button.
			if (currentMap != "DeathStarI")
			{
				//El indice de nodos completados sin contar eventos
				int completedNodesIndex = Singleton<AppManager.DordaTo>.Instance.memoryCard.planetProgression.FarthestLevelFinished(currentMap, "coreMemories") + 1;

				int totalNodesCount = Singleton<AppManager.DordaTo>.Instance.configuration.progression.GetNodeCount(currentMap);
				AbstractChapter abstractChapter = Core.Json.Levels.LevelDataController.GetAbstractChapter(currentMap);

				bool isEvent = (abstractChapter is EventChapter);
				// Example: the farthest finished index is 9, giving 10; with 10 nodes, 10 >= 10,
				// so the button appears unless the chapter is an EventChapter.
				bool allCompleted = completedNodesIndex >= totalNodesCount;
				if (!isEvent && allCompleted)
				{
					var missionType = MissionType.NEXT_PLANET;
					var prefab = GetMissionsPrefabByType(missionType);
					var content = GetMissionsContentByType(missionType);
					GenerateButton(prefab, content);
				}
			}
		}

		//Las dejamos ordenadas en el popup por tipo de mision, tambien el orden entre cada tipo de misiones está determinado por el orden de la lista de contenidos por tipo
		private void ConfigureMainMissionsGroups(List<AbstractMission> popupInfo)
		{
			// Entries that are null or have no container are skipped. A type listed twice is built
			// twice, both times into the first matching container.
			for (int i = 0; i < missionsContentsByType.Count; i++)
			{
				var missionsContent = missionsContentsByType[i];
				if (missionsContent == null || missionsContent.missionContent == null)
					continue;

				ConfigureMissionsGroup(popupInfo, missionsContent.missionType);
			}
		}

		private void ConfigureMissionsGroup(List<AbstractMission> missionDatas, MissionType type)
		{
            var content = GetMissionsContentByType(type);
			if (content == null)
				return;

            var prefab = GetMissionsPrefabByType(type);
			if (prefab == null)
				return;

            // Missions keep the order of the incoming list; null entries are skipped one by one.
            var missionsTypeList = SelectMissionsByType(missionDatas, type);
            if (missionsTypeList != null && missionsTypeList.Count > 0)
            {
				for (int i = 0; i < missionsTypeList.Count; i++)
				{
					var missionData = missionsTypeList[i];
					if (missionData == null)
						continue;

					GenerateMissionButton(missionData, prefab, content);
				}
            }
		}

		/// <summary>
		/// Returns a new list, possibly empty, in the same order as the input.
		/// </summary>
		private List<AbstractMission> SelectMissionsByType(List<AbstractMission> missionDatas, MissionType type)
		{
			var groupMissions = missionDatas
				.Where(data => data.GetMissionType() == type) //En este lenguaje de consulta está la selección y el orden de cada grupo de misiones
				.ToList();

			return groupMissions;
		}

		/// <summary>
		/// Takes the first entry whose type matches; returns null when there is none.
		/// </summary>
		private RectTransform GetMissionsContentByType(MissionType type)
		{
			var missionsContent = missionsContentsByType
				.Where(missionsContent => missionsContent.missionType == type)
				.FirstOrDefault();

			if (missionsContent == null)
				return null;

			return missionsContent.missionContent;
		}

		/// <summary>
		/// Any type not handled here uses defautlMissionPrefab.
		/// </summary>
		private MissionButtonController GetMissionsPrefabByType(MissionType type)
		{
			if (type == MissionType.PROGRESS_EVENT)
				return GetProgressEventPrefab();

			if (type == MissionType.VIDEO_REWARD)
				return videoRewardMissionPrefab;

			if (type == MissionType.NEXT_PLANET)
				return nextPlanetPrefab;

			return defautlMissionPrefab;
		}

		private MissionButtonController GetProgressEventPrefab()
		{
			bool isEventActive = !string.IsNullOrEmpty(Singleton<AppManager.DordaTo>.Instance.eventsController.CurrentEventChapterName);
			bool iAmInEvent = 
				Singleton<AppManager.DordaTo>.Instance.memoryCard.user.GetCurrentMap() == 
				Singleton<AppManager.DordaTo>.Instance.eventsController.CurrentEventChapterName;

			// Example: an event is running and the player is on another map, so the go-to-event
			// prefab is used. With no event, or while on the event map, the default prefab is
			// used.
			bool canShowGoToEventMission = isEventActive && !iAmInEvent;
			if (canShowGoToEventMission)
			{
				return goToEventMissionPrefab;
			}
			else
			{
			    return defautlMissionPrefab;
			}
		}

		/// <summary>
		/// Returns null when the prefab or container is null, or when the clone lacks a
		/// MissionButtonController. Only successful buttons are added to missionsInstances.
		/// </summary>
		private MissionButtonController GenerateButton(MissionButtonController missionPrefab, RectTransform content)
		{
			if (missionPrefab == null || content == null)
				return null;

			var button = GameObject.Instantiate(missionPrefab.gameObject);
			button.transform.SetParent(content);
			// SetParent keeps the world transform by default, which can leave a scale other than
			// one under a scaled canvas, so local scale is reset.
			button.transform.localScale = new Vector3(1f, 1f, 1f);

			var mission = button.GetComponent<MissionButtonController>();

			if (mission == null)
			{
				GameObject.Destroy(button);
				return null;
			}

			// Defaults to true; GenerateMissionButton turns it off for ids listed in
			// entryAnimDisabledMissionIds.
			mission.entryAnimAuto = true;

			missionsInstances.Add(button);

			return mission;
		}

		private void GenerateMissionButton(AbstractMission missionData, MissionButtonController missionPrefab, RectTransform content)
		{
			if (missionData == null)
				return;

			var mission = GenerateButton(missionPrefab, content);

			string missionId = missionData.id;
			if (entryAnimDisabledMissionIds != null && entryAnimDisabledMissionIds.Contains(missionId))
			{
				mission.entryAnimAuto = false;
			}

			// The configurator passes itself along with the mission data.
			mission.Configure(missionData, this);

		}

		/// <summary>
		/// Gives the new button to the current popup's window logic, whose WindowOnForeground
		/// refreshes its text.
		/// </summary>
		private void GenerateVideoButton(MissionButtonController missionPrefab, RectTransform content)
		{
			var mission = GenerateButton(missionPrefab, content);

			var windowLogic = Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as MissionsPopupWindowLogic;
			windowLogic.VideoRewardButtonController = mission as VideoRewardButtonController;
		}

		/// <summary>
		/// Visits each enum value once and shows a container only when it has more than one child,
		/// so a container holding a single child counts as empty. Example: 3 children makes it
		/// active and adds 1 to groupNumbers.
		/// </summary>
		private void CheckContentsActivation()
		{
			var array = System.Enum.GetValues(typeof(MissionType));
            groupNumbers = 0;
            for (int i = 0; i < array.Length; i++)
            {
                var type = (MissionType)array.GetValue(i);
                var content = GetMissionsContentByType(type);
                if (content == null)
                    continue;

                // Correct counts depend on Clear having detached the old buttons.
                if (content.childCount > 1)
                {
                    content.gameObject.SetActive(true);
                    groupNumbers++;
                }
                else
                {
                    content.gameObject.SetActive(false);
                }
            }
		}
		
		private void ConfigureScroll()
		{
			//Si las missiones llenan el panel, dejamos que se pueda scrolear
			if (missionsInstances.Count >= BUTTONS_COUNT_TO_DISABLE_SCROLL)
			{
				scrollRect.enabled = true;
				// The mask is optional; the scrollRect reference is used directly.
				if (mask != null)
					mask.SetActive(true);
			}
			else //en caso contrario no 
			{
				scrollRect.enabled = false;
				if (mask != null)
					mask.SetActive(false);
			}
		}

		//Metemos la expansion en función del numero de misiones, pq no es siempre igual para un defecto de arte y animación
		private void ExpandSizeOfPanelToFitMissionButtons()
		{
			if (missionsInstances.Count >= BUTTONS_COUNT_TO_DISABLE_SCROLL)
			{
				expandableBackground.sizeDelta = originalExpandableBackgroundSizeDelta;
			}
			else
			{
                // Example with the default values, 2 buttons and 1 active group: 865 + 450*1 +
                // 40*1 = 1355. With 0 buttons the offset is -1, giving 865 - 450 = 415. Width is
                // kept.
                int offetNumber = missionsInstances.Count - 1;
				expandableBackground.sizeDelta = new Vector2(
					expandableBackground.sizeDelta.x,
					oneMissionHeight + (offsetForEachMission * offetNumber) + missionsGroupHeight*groupNumbers
				);
			}
		}

		private void ConfigureNotifications()
		{
			// The badge shows the manager's completed count, not the number of buttons built here.
			int completedMissions =	Singleton<ObnoNex.AppManager.DordaTo>.Instance.missionsManager.GetCurrentCompletedMissionsCount();
			if (completedMissions > 0)
			{
				if (notificationContent != null)
					notificationContent.SetActive(true);

				if (notificationCountText != null)
					notificationCountText.text = completedMissions.ToString();
			}
			else if (notificationContent != null)
				notificationContent.SetActive(false);
		}

		/// <summary>
		/// Destroys every tracked button and empties the list; null entries are skipped.
		/// </summary>
		private void Clear()
		{
			if (missionsInstances == null)
				return;

			for (int i = 0; i < missionsInstances.Count; i++)
			{
				var mission = missionsInstances[i];
				if (mission == null)
					continue;

				// Destroy is deferred to the end of the frame, so the old objects are detached
				// first to keep them out of this frame's CheckContentsActivation child count.
				mission.transform.SetParent(null);
				GameObject.Destroy(mission);
			}

			// Until the next rebuild, MissionButtons returns an empty list.
			missionsInstances.Clear();
		}
		#endregion
	}
}
