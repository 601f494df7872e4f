/*
 * Drives the level info popup. Configure reads the current map, level number, start offset and
 * difficulty from singletons, and loads the level's active collect-tile missions. It then
 * activates either the mission panel or the normal panel and fills the level label, goals and
 * three reward tiers. It adds mission details when a mission exists. PlayLevel checks that the
 * level is reachable before LoadLevel saves, starts the game scene, closes the window and raises
 * OnPlayLevel. BackButton closes the window, plays the exit animations of the reward icons and
 * clears loaded assets.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using Core.Json.MissionsV2.CustomMissions;
using ObnoNex.blackBoard;
using TMPro;
using SaveGame.Slots;
using ObnoNex.Maps;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using ObnoNex.Utils;
using Core.Json.Levels;
using SaveGame.Areas;

namespace ObnoNex.UI.Windows
{
	public class LevelInfoPopUpWindowView : PopupWindowView
	{

		public const string NORMAL_PANEL_ID = "NORMAL_LEVEL_INFO";
		public const string MISSION_PANEL_ID = "MISSION_LEVEL_INFO";


		[Header ("References")]
		public LevelInfoPanelReferences[] levelInfoPanels;

		/// <summary>
		/// Static, so subscribers hear about every popup instance. It is raised with levelNumber
		/// after the scene load has been started.
		/// </summary>
		public static event Action<int> OnPlayLevel;

		[Header ("Mission References")]
		public Image missionImage;
		public TextMeshProUGUI missionExperience;
		public Image missionTileImage;
		public Image missionPercentageImage;
		public Text missionPercentageLabel;

		[Header ("Level Info")]
		public string chapterName;
		public string progressionKey;
		public int levelNumber;
		/// <summary>
		/// This offset is added to levelNumber only for the displayed level number.
		/// </summary>
		private int levelNumberToStart;
		public int levelDifficulty;

		public string sceneToLoad = "3_Game";

		[Header ("Animators")]
		public Animator expertPulsationAnimator;

		private LevelInfoPanelReferences appliedLevelInfoPanel;

		private bool hasMission;

		private List<MissionCollectTiles> missionsDatas;

		/// <summary>
		/// Shifts the rect 25 units left of its current position, so an x of 10 becomes -15.
		/// Repeated calls keep moving it.
		/// </summary>
		protected void CenterRectWithOffset(RectTransform rect)
		{
			Vector3 offset = new Vector3(-25f, 0, 0);
			rect.anchoredPosition3D = new Vector3(rect.anchoredPosition3D.x, rect.anchoredPosition3D.y, rect.anchoredPosition3D.z) + offset;       
		}

		protected void ShowGoals()
		{
			if (appliedLevelInfoPanel != null && appliedLevelInfoPanel.goalsWrapper != null)
			{
				appliedLevelInfoPanel.goalsWrapper.ShowGoals(0);
			}
		}

		/// <summary>
		/// None of the three parameters is read; every value comes from the singletons.
		/// </summary>
		public void Configure(object _key, object _levelIndex, object _levelDif)
		{
			chapterName = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
			progressionKey = "coreMemories";
			levelNumber =  Singleton<BlackBoard>.Instance.LevelNumber;
			levelNumberToStart = Singleton<BlackBoard>.Instance.LevelNumberToStart;
			levelDifficulty = (int) Singleton<BlackBoard>.Instance.Difficulty;
			missionsDatas = Singleton<DordaTo>.Instance.missionsManager.GetActiveCollectTileMissionsForLevel (chapterName, levelNumber, true);
			hasMission = missionsDatas != null && missionsDatas.Count > 0;
			// ConfigurePanel must run before ShowLevelinfo, because that method reads
			// appliedLevelInfoPanel and returns early when it is null.
			ConfigurePanel ();
			if (!hasMission) {
				ShowLevelinfo ();
			} else {
				ShowLevelinfo ();
				ShowMissionsInfo ();
			}
		}
			
		/// <summary>
		/// If the wanted panel id is not found, appliedLevelInfoPanel becomes null and the later
		/// display steps do nothing.
		/// </summary>
		private void ConfigurePanel()
		{
			LevelInfoPanelReferences normalPanel = GetLevelInfoPanelReferences (NORMAL_PANEL_ID);
			LevelInfoPanelReferences missionPanel = GetLevelInfoPanelReferences (MISSION_PANEL_ID);
			if (hasMission) {
				if (normalPanel != null && normalPanel.panelGO != null) {
					normalPanel.panelGO.SetActive (false); 
				}
				if (missionPanel != null && missionPanel.panelGO != null) {
					missionPanel.panelGO.SetActive (true);
				}
				appliedLevelInfoPanel = missionPanel;
			} else {
				if (normalPanel != null && normalPanel.panelGO != null) {
					normalPanel.panelGO.SetActive (true);       
				}
				if (missionPanel != null && missionPanel.panelGO != null) {
					missionPanel.panelGO.SetActive (false); 
				}
				appliedLevelInfoPanel = normalPanel;
			}
		}

		/// <summary>
		/// This is a linear search that returns the first panel whose id matches exactly. Null
		/// entries and entries with empty ids are skipped.
		/// </summary>
		private LevelInfoPanelReferences GetLevelInfoPanelReferences(string panelId)
		{
			if (String.IsNullOrEmpty (panelId) == true || levelInfoPanels == null) {
				return null;
			}
			LevelInfoPanelReferences panelRef;
			for (int i = 0; i < levelInfoPanels.Length; i++) {
				panelRef = levelInfoPanels [i];
				if (panelRef == null || String.IsNullOrEmpty (panelRef.id)) {
					continue;
				}
				if (panelRef.id == panelId) {
					return panelRef;
				}
			}
			return null;
		}

		private void ShowLevelinfo()
		{
			if (appliedLevelInfoPanel == null) {
				return;
			}
			// Only one of the two labels is used and the other is hidden. For example, levelNumber
			// 4 with levelNumberToStart 10 formats "14" into the localized "level" string.
			if (Singleton<DordaTo>.Instance.localization.IsRomanic)
			{
				appliedLevelInfoPanel.levelLabel.text  = string.Format(Singleton<DordaTo>.Instance.localization.Get("level"), (levelNumber + levelNumberToStart).ToString());
				appliedLevelInfoPanel.levelLabelNonRomanic.gameObject.SetActive(false);
			}
			else
			{
				appliedLevelInfoPanel.levelLabelNonRomanic.text  = string.Format(Singleton<DordaTo>.Instance.localization.Get("level"), (levelNumber + levelNumberToStart).ToString());
				appliedLevelInfoPanel.levelLabel.gameObject.SetActive(false);
			}

			AbstractLevel level = Singleton<BlackBoard>.Instance.Level;
			// The slot lookup uses levelNumber - 1, so level 5 reads progression slot 4.
			AbstractLevelSlot levelSlotInfo = Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetLevelInfo (chapterName, progressionKey, levelNumber - 1);

			// A level with no saved slot counts as 0 stars.
			int stars = 0;
			if (levelSlotInfo != null) {
				stars = levelSlotInfo.stars;
			}
			if (stars == 1) {
				CheckForExpertPulsating ();
			}
			ShowGoals ();
			ShowRewards (stars, level);
		}

		/// <summary>
		/// Container i shows tier i+1. Its state is Done when stars exceed i, Unlocked when stars
		/// equal i, and Locked otherwise. With 1 star, container 0 is Done, container 1 is Unlocked
		/// and container 2 is Locked. Rewards with a quantity of 0 or less are dropped before
		/// configuring. Nothing happens when the level is not a PlanetLevel.
		/// </summary>
		private void ShowRewards(int stars, AbstractLevel level)
		{
			PlanetLevel planetLevel = level as PlanetLevel;
			if (planetLevel != null) {
				List<Reward> tierRewards = null;
				List<Reward> tier = null;
				for (int i = 0; i < appliedLevelInfoPanel.rewardContainers.Length; i++) {
					Planet.LevelInfoRewardContainer.TierState newState = Planet.LevelInfoRewardContainer.TierState.Locked;
					if (stars > i) {
						newState = Planet.LevelInfoRewardContainer.TierState.Done;
					} else if (stars == i) {
						newState = Planet.LevelInfoRewardContainer.TierState.Unlocked;
					} else if (stars < i) {
						newState = Planet.LevelInfoRewardContainer.TierState.Locked;
					}
					switch (i) {
					case 0:
						tierRewards = planetLevel.tier1;
						break;
					case 1:
						tierRewards = planetLevel.tier2;
						break;
					case 2:
						tierRewards = planetLevel.tier3;
						break;
					}
					tier = new List<Reward> ();
					foreach (Reward r in tierRewards) {
						if (r.quantity > 0) {
							tier.Add (r);
						}
					}
					appliedLevelInfoPanel.rewardContainers [i].Configure (newState, tier);
				}
			}
		}

		private void CheckForExpertPulsating()
		{
			bool hasNextLevelHeroicAccess = false;
			Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetNextLevelFromChapter(Singleton<MapController>.Instance.pathDrawer.name);
			PlanetProgression progressionInstance = Singleton<DordaTo>.Instance.memoryCard.GetProgression as PlanetProgression;
			if (progressionInstance != null) 
			{
				// The heroic check uses the path drawer's name as the chapter key. It is only
				// attempted when the progression is a PlanetProgression.
				hasNextLevelHeroicAccess = progressionInstance.IsNextLevelHeroic(Singleton<MapController>.Instance.pathDrawer.name);
			}
			if (hasNextLevelHeroicAccess)
			{
				expertPulsationAnimator.SetTrigger("Pulsation");
			}
		}

		/// <summary>
		/// Same mission display as the standalone wrapper, but written into this view's own fields
		/// and without a description.
		/// </summary>
		private void ShowMissionsInfo() 
		{
			if (missionsDatas == null || missionsDatas.Count == 0) {
				return;
			}
			MissionCollectTiles mission = missionsDatas[0];
			if (mission == null) {
				return;
			}
			float percentageCompleted = mission.GetPercentageCompleted();
			List<CollectTileData> tileTypesToCollect = mission.tileTypesToCollect;
			if (tileTypesToCollect == null || tileTypesToCollect.Count == 0) {
				return;
			}
			CollectTileData collectTileData = tileTypesToCollect[0];
			int tilesToCollect = collectTileData.count;
			int tilesCollected = 0;
			List<CollectTileData> tileTypesCollected = mission.GetTileTypesCollected ();
			if (tileTypesCollected != null && tileTypesCollected.Count > 0) {
				CollectTileData tileCollected = tileTypesCollected [0];
				tilesCollected = tileCollected.count;
			}

			//Set Character
			string characterAvatarSpriteName = mission.Character.coinIcon;
			Sprite uiSprite = LoadSpriteFromPortraitAtlas(characterAvatarSpriteName);
			int characterLevel = mission.Character.GetLevel ();

			if (missionImage != null) {
				missionImage.sprite = uiSprite;
			}

			if (missionExperience != null) {
				missionExperience.text = "+" + mission.XPObtained;
			}

			//Set Tile
			if (missionTileImage != null) {
				missionTileImage.sprite = Singleton<AppManager.DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas (collectTileData.icon + ".png");  
			}

			if (missionPercentageImage != null) {
				missionPercentageImage.fillAmount = percentageCompleted;
			}
			if (missionPercentageLabel != null) {
				missionPercentageLabel.text = tilesCollected + "/" + tilesToCollect;
			}       
		}


		/// <summary>
		/// The static isLoadingLevel flag blocks a second load while one is in progress. When no
		/// DroidBayFSM instance is valid, the active scene name is first stored as the current map
		/// and the game is saved.
		/// </summary>
		private void LoadLevel()
		{
			if(BlackBoard.isLoadingLevel == false)
			{
				if(Singleton<ObnoNex.DroidBay.DroidBayFSM>.IsInstanceValid == false)
				{
					Singleton<DordaTo>.Instance.memoryCard.user.SetCurrentMap( SceneManager.GetActiveScene().name );
					Singleton<DordaTo>.Instance.SaveGame(false, null);
				}
				// The scene load, window close and OnPlayLevel all run inside the callback passed
				// to ExecuteIfHasLives.
				Singleton<RenneZoUtils>.Instance.ExecuteIfHasLives(new Action(() =>
				{
					// The flag takes the value returned by LoadScene, so a load that does not
					// start leaves it false.
					BlackBoard.isLoadingLevel = Menu.Loading.LoadingScreen.Instance.LoadScene(sceneToLoad, ScreenOrientation.Portrait, -1, true, true);
					Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
					if (OnPlayLevel != null) {
						OnPlayLevel (levelNumber);
					}
				}));
			}
		}

		private Sprite LoadSpriteFromPortraitAtlas(string spriteName)
		{          
			return Singleton<MapController>.Instance.portraitAtlas.GetPortraitSpriteFromAtlas(spriteName);
		}

		/// <summary>
		/// Nothing happens when Configure has not selected a panel. Exit is sent only to the first
		/// state of each reward container.
		/// </summary>
		public void BackButton() {
			if (appliedLevelInfoPanel == null) {
				return;
			}
			Singleton<BlackBoard>.Instance.isFarthestLevel = false;                               
			Singleton<WindowManager>.Instance.Back(false, NavigationActionPriority.ExecuteIfReady);         
			foreach (Planet.LevelInfoRewardContainer l in appliedLevelInfoPanel.rewardContainers) {
				if (l != null && l.states != null) {
					l.states [0].Exit ();  
				}
			}

			Singleton<GalsaTec>.Instance.ClearDictionaryOfLoadedAssets();
		}   

        /// <summary>
        /// The level must have a progression entry, and levelNumber - 1 may be at most one more
        /// than the farthest finished level. With farthest finished 3, levels up to 5 can start.
        /// </summary>
        public void PlayLevel()   
		{
			if (Singleton<DordaTo>.Instance.memoryCard.GetProgression.ExistProgression (chapterName, progressionKey)
			   && levelNumber - 1 <= 1 + Singleton<DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished (chapterName, progressionKey))
			{ 
				LoadLevel ();
			}
		}
	}
}
