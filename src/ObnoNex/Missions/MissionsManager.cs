/*
 * Keeps per-chapter snapshots of active and completed missions. On each map update it compares
 * fresh data from MissionsDataController against those snapshots to find missions that were newly
 * activated or newly completed. It picks one of each to hand to MissionsViewController for the map
 * sequence, and marks them processed when that sequence reports its end. Before a level loads, it
 * finds the collect-tile missions aimed at that level and creates a MissionSpawnerController for
 * them. Tiles collected in the level are then written back through the data controller.
 * InitComponent must run first; the snapshots are built by InitData once DordaTo is ready, and
 * view events are re-raised as this class's static actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using ElmeNex.Core.Utils;
using JsonFx.Json;
using Core.Json;
using Core.Json.Missions;
using Core.Json.MissionsV2.CustomMissions;
using MissionReward = Core.Json.Missions.MissionReward;
using ObnoNex.Missions.Data;
using ObnoNex.Missions.View;
using ObnoNex.Game.Match3Engine.Tiles.StarWarsTiles.Controllers;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using ObnoNex.blackBoard;
using ObnoNex.UI;

namespace ObnoNex.Missions
{
	public class MissionsManager : MonoBehaviour
	{
		/// <summary>
		/// Name of the GameObject that CheckCollectTilesInLevel creates to host the
		/// MissionSpawnerController.
		/// </summary>
		public const string GO_NAME_MISSION_SPAWNER = "MissionSpawnerController";
		
		/// <summary>
		/// Raised from UpdateMapMissionsStatusData with the ids of every mission that is new
		/// compared with the chapter's snapshot, not only the one chosen for display.
		/// </summary>
		public static Action<List<string>> OnActivateMission;
		public static Action<List<string>> OnCompletedMission;

		/// <summary>
		/// Raised by SetMissionAsCollected after the mission and the character's XP have been
		/// written, with the collected mission id.
		/// </summary>
		public static Action<string> OnCollectReward;
		/// <summary>
		/// Arguments are the character name and the mission id whose collection caused the level
		/// up.
		/// </summary>
		public static Action<string, string> OnCharacterLevelUp;

		/// <summary>
		/// Re-raised from MissionsViewController's event of the same name, with the mission id.
		/// </summary>
		public static Action<string> OnCharacterRewardShowed;
		
		/// <summary>
		/// Raised by CheckCollectTilesInLevel with the id of the first collect-tile mission, once
		/// the spawner for the level exists.
		/// </summary>
		public static Action<string> OnActivateMissionTileCollecting;
		/// <summary>
		/// Raised from UpdateMapCollectTileMissionsData with the mission id and sprite name that
		/// CollectTiles recorded during the level.
		/// </summary>
		public static Action<string, string> OnCollectedTilesInMap;
		/// <summary>
		/// These four are re-raised from MissionsViewController's events of the same names.
		/// OnFinishMapMissionsProcess is also raised directly by ExecuteMapMissionsProcess when
		/// there is nothing to show.
		/// </summary>
		public static Action OnStartMapMissionsProcess;
		public static Action OnFinishMapMissionsProcess;
		public static Action OnStartCollectRewardProcess;
		public static Action<string> OnFinishCollectRewardProcess;
		
		/// <summary>
		/// Raised by CollectTiles with the id of the first active collect-tile mission after the
		/// collected tiles have been stored.
		/// </summary>
		public static Action<string> OnCollectedTile;
		
		#region PRIVATE VARIABLES

		/// <summary>
		/// Both controllers are read from this GameObject in InitComponent; every data query and
		/// update goes through missionsDataController.
		/// </summary>
		private MissionsDataController missionsDataController;
		private MissionsViewController missionsViewController;
		
		/// <summary>
		/// Created per level by CheckCollectTilesInLevel. It stays null until a level with a
		/// collect-tile mission loads, and the spawner-related getters return 0 or null while it is
		/// null.
		/// </summary>
		private MissionSpawnerController missionSpawnerController;

		/// <summary>
		/// Collect-tile missions for the level being played, stored by CheckCollectTilesInLevel.
		/// CollectTiles updates all of them, but only index 0 feeds the spawner and the map
		/// animation.
		/// </summary>
		private List<MissionCollectTiles> activeCollectTileMissionDatas;
		
		/// <summary>
		/// Written by CollectTiles during a level. UpdateMapCollectTileMissionsData clears the
		/// mission id on the next map update, but it leaves the sprite name in place.
		/// </summary>
		private string lastTilesColletedMissionId;
		private string lastTilesColletedSpriteName;
		/// <summary>
		/// The four to-show ids are what the view's map sequence receives; any non-empty one makes
		/// HasMapMissionsToShow true.
		/// </summary>
		private string newCollectTileMissionIdToShow;
		private string newCollectTileSpriteNameToShow;
		private string newActiveMissionIdToShow;
		private string newCompletedMissionIdToShow;
		/// <summary>
		/// Public and, unlike the active and completed ids, not cleared by
		/// UpdateMapMissionsProcess; within this class only CleanProcessMissionsData resets it.
		/// </summary>
		public string newPulsatingMissionIdToShow;

		private string lastCollectedMissionId;
		/// <summary>
		/// Id of the first collect-tile mission when the spawner was created.
		/// GetCurrentCollectMissionId returns it only once a spawner exists.
		/// </summary>
		private string lastCollectTileMissonId;
		
		/// <summary>
		/// Active missions of the current map, replaced on every UpdateMapMissionsStatusData. It is
		/// null until the first update, and it serves as the first lookup for GetMission and the
		/// collect-tile queries.
		/// </summary>
		private List<AbstractMission> currentMapActiveMissions;
		/// <summary>
		/// Characters of the current map, refreshed by UpdateMapChaptersData and checked before
		/// querying the data controller in the GetCharacter methods.
		/// </summary>
		private List<CharacterMission> currentMapCharacters;

		/// <summary>
		/// Baseline per chapter for spotting new activations. InitData fills it, and each status
		/// update replaces the current chapter's entry with the fresh list after comparing.
		/// </summary>
		private Dictionary<string, List<AbstractMission>> activeMissionsByChapterName =
			new Dictionary<string, List<AbstractMission>>();

		/// <summary>
		/// Completed subset of each chapter's active list, used as the baseline for spotting new
		/// completions in the same way.
		/// </summary>
		private Dictionary<string, List<AbstractMission>> completedMissionsByChapterName =
			new Dictionary<string, List<AbstractMission>>();

		/// <summary>
		/// Level numbers stored by callers per mission id; a missing key reads back as -1.
		/// </summary>
		private Dictionary<string, int> lastLevelNumberGoneByMissionId = new Dictionary<string, int>();
		private List<string> chapterNames;

        private PortraitAtlasLoader portraitAtlas;
        
        #endregion

        #region PROPERTIES
        /// <summary>
        /// True while any to-show id is set. ExecuteMapMissionsProcess uses it to choose between
        /// running the view sequence and raising the finish event at once.
        /// </summary>
        public bool HasMapMissionsToShow
		{
			get
			{
				return (
					!string.IsNullOrEmpty(this.newCollectTileMissionIdToShow) ||
					!string.IsNullOrEmpty(this.newActiveMissionIdToShow) ||
					!string.IsNullOrEmpty(this.newCompletedMissionIdToShow) ||
					!string.IsNullOrEmpty(this.newPulsatingMissionIdToShow));
			}
		}
		#endregion

		#region UNITY_CALLS

		/// <summary>
		/// Every handler added here is removed in OnDestroy. The sources are static events, which
		/// would otherwise keep calling into a destroyed component.
		/// </summary>
		private void Awake()
		{
			Match3Logic.OnLevelPreLoaded += HandleOnPreLevelLoaded;
			
			MissionsViewController.OnStartMapMissionsProcess += HandleOnStartMapMissionsProcess;
			MissionsViewController.OnFinishMapMissionsProcess += HandleOnFinishMapMissionsProcess;
			MissionsViewController.OnStartCollectRewardProcess += HandleOnStartCollectRewardProcess;
			MissionsViewController.OnFinishCollectRewardProcess += HandleOnFinishCollectRewardProcess;
			
			MissionsViewController.OnCharacterRewardShowed += HandleOnCharacterRewardShowed;
			
			MissionButtonController.OnMissionButtonNeedsAnimationProgressSave += HandleOnMissionButtonNeedsAnimationProgressSave;
		}

		private void OnDestroy()
		{
			Match3Logic.OnLevelPreLoaded -= HandleOnPreLevelLoaded;

			MissionsViewController.OnStartMapMissionsProcess -= HandleOnStartMapMissionsProcess;
			MissionsViewController.OnFinishMapMissionsProcess -= HandleOnFinishMapMissionsProcess;
			MissionsViewController.OnStartCollectRewardProcess -= HandleOnStartCollectRewardProcess;
			MissionsViewController.OnFinishCollectRewardProcess -= HandleOnFinishCollectRewardProcess;

			MissionsViewController.OnCharacterRewardShowed -= HandleOnCharacterRewardShowed;

			MissionButtonController.OnMissionButtonNeedsAnimationProgressSave -= HandleOnMissionButtonNeedsAnimationProgressSave;
			
			// Covers the case where this object is destroyed while still waiting for DordaTo to
			// become ready.
			DordaTo.OnDordaToReady -= this.HandleOnDordaToReady;
		}
		#endregion
		
		#region INIT METHODS

		/// <summary>
		/// Both controllers must sit on this GameObject. Data loading waits for DordaTo to be
		/// ready, and the handler unsubscribes itself after the first call.
		/// </summary>
		public void InitComponent()
		{
			this.missionsDataController = this.GetComponent<MissionsDataController>();
			this.missionsViewController = this.GetComponent<MissionsViewController>();
			
			this.missionsDataController.InitComponent();
			this.missionsViewController.InitComponent();
			
			// When DordaTo is already up, the snapshots are built now; otherwise
			// HandleOnDordaToReady builds them later.
			if (Singleton<DordaTo>.IsInstanceValid && DordaTo.isReady)
			{
				this.InitData();
			}
			else 
			{
				DordaTo.OnDordaToReady += this.HandleOnDordaToReady;
			}
		}
        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Queries the data controller directly rather than the currentMapCharacters cache, and
        /// returns null when no current map is set.
        /// </summary>
        public List<CharacterMission> GetCurrentCharacters()
		{
			string mapId = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
			if (string.IsNullOrEmpty(mapId))
			{
				return null;
			}

			return this.missionsDataController.SelectCharacters(
				null,
				mapId,
				null,
				null,
				CharacterAlbumState.NONE,
				CharacterAlbumState.NONE,
				false);
		}
		
		/// <summary>
		/// Records the mission id, then lets the view controller run the reward sequence; the
		/// view's start and finish events come back through the Handle methods below.
		/// </summary>
		public void ExecuteRewardsSequenceForMissionId(string missionId, bool showMissionsPopupOnFinish = true)
		{
			this.lastCollectedMissionId = missionId;

			this.missionsViewController.ExecuteCollectRewardsProcess(missionId, showMissionsPopupOnFinish);
		}

		/// <summary>
		/// While the NextPlanetPopup is on screen, the method returns without doing anything and
		/// without raising OnFinishMapMissionsProcess. Otherwise data is refreshed first, so the
		/// to-show ids are current before the UI and the sequence use them.
		/// </summary>
		public void ExecuteMapMissionsProcess(bool updateMapMissionsData = false, bool updateDroidBayUI = false, bool showMissionsProcess = true)
		{
			if (Singleton<WindowManager>.Instance.CurrentPopup != null &&
				Singleton<WindowManager>.Instance.CurrentPopup.WindowId == WindowId.NextPlanetPopup)
			{
				return;
			}

			if (updateMapMissionsData)
			{
				this.UpdateMapMissionsData();
			}

			if (updateDroidBayUI)
			{
				this.missionsViewController.UpdateUI();
			}

			// When the view sequence runs, its end arrives through
			// HandleOnFinishMapMissionsProcess, which marks the shown ids processed. In the other
			// branch the finish event fires immediately, so listeners get it in both cases.
			if (this.HasMapMissionsToShow && showMissionsProcess)
			{
				this.missionsViewController.ExecuteMapMissionsProcess(
					this.newCollectTileMissionIdToShow,
					this.newCollectTileSpriteNameToShow,
					this.newActiveMissionIdToShow, 
					this.newCompletedMissionIdToShow,
					this.newPulsatingMissionIdToShow);
			}
			else
			{
				if (OnFinishMapMissionsProcess != null)
				{
					OnFinishMapMissionsProcess();
				}
			}
		}
		
		public void UpdateMissionsUI()
		{
			this.UpdateMapMissionsData();
			
			this.missionsViewController.UpdateUI();
		}
		
		/// <summary>
		/// Cached active missions are checked before the data controller; 0 when the id is unknown.
		/// </summary>
		public int GetMissionOrderId(string missionId)
		{
			AbstractMission mission = this.GetMission(missionId);
			if (mission == null)
			{
				return 0;
			}

			return mission.orderId;
		}

		/// <summary>
		/// Skips when no collect-tile mission is active in this level or nothing was collected. For
		/// example, tiles with counts 2 and 3 give a total of 5 and proceed, while all-zero counts
		/// return before any update.
		/// </summary>
		public void CollectTiles(List<CollectTileData> tilesColleted)
		{
			if (this.activeCollectTileMissionDatas == null ||
				this.activeCollectTileMissionDatas.Count == 0 ||
				tilesColleted == null ||
				tilesColleted.Count == 0)
			{
				return;
			}

			int countTilesCollected = 0;
			
			for (int i = 0; i < tilesColleted.Count; i++)
			{
				CollectTileData tile = tilesColleted[i];
				if (tile == null)
				{
					continue;
				}
				
				countTilesCollected += tile.count;
			}

			if (countTilesCollected == 0)
			{
				return;
			}
			
			List<string> missionsIds = new List<string>();
			
			for (int i = 0; i < this.activeCollectTileMissionDatas.Count; i++)
			{
				missionsIds.Add(this.activeCollectTileMissionDatas[i].id);
			}
			
			// All active collect-tile missions for the level receive the same collected tile list.
			this.missionsDataController.UpdateMissionsCollectTile(missionsIds, tilesColleted);

			MissionCollectTiles missionCollectTile = this.activeCollectTileMissionDatas[0];

			// Index 0 is read without a check. CheckCollectTilesInLevel only stores the missions
			// after GenerateFirstMissionTileData has found a first tile type on the first mission.
			CollectTileData tileType = missionCollectTile.tileTypesToCollect[0];
			
			this.lastTilesColletedMissionId = missionCollectTile.id;
			this.lastTilesColletedSpriteName = tileType.icon;
			
			if (!string.IsNullOrEmpty(missionCollectTile.id) && OnCollectedTile != null)
			{
				OnCollectedTile(missionCollectTile.id);
			}
		}
		
		/// <summary>
		/// Tiles counted by the spawner in the current level; 0 when no spawner has been created.
		/// </summary>
		public int GetCurrentCollectedTilesNotSaved()
		{
			if (this.missionSpawnerController == null)
			{
				return 0;
			}

			return this.missionSpawnerController.CollectedTiles;
		}
		
		public MissionTileIndicator GetMissionTileIndicator()
		{
			if (this.missionSpawnerController == null)
			{
				return null;
			}
			
			return this.missionSpawnerController.MissionTileIndicator;
		}

		public void ShowMissionsPopup(List<string> missionsIdToShow = null, List<string> missionsIdToDisableEntryAnim = null)
		{
			this.missionsViewController.ShowMissionsPopup(missionsIdToShow, missionsIdToDisableEntryAnim);
		}
		
		public void HideMissionsPopup()
		{
			this.missionsViewController.HideMissionsPopup();
		}

		public void ShowMissionsButton()
		{
			this.missionsViewController.ShowMissionsButton();
		}
		
		/// <summary>
		/// Returns null until CheckCollectTilesInLevel has created a spawner, even if
		/// lastCollectTileMissonId holds a value.
		/// </summary>
		public string GetCurrentCollectMissionId()
		{
			if (this.missionSpawnerController == null)
			{
				return null;
			}

			return this.lastCollectTileMissonId;
		}

		public List<AbstractMission> GetCurrentActiveMissions()
		{
			return this.currentMapActiveMissions;
		}
		
		/// <summary>
		/// Reads the completed snapshot keyed by the current map name; 0 when that chapter has no
		/// entry.
		/// </summary>
		public int GetCurrentCompletedMissionsCount()
		{
			string mapId = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();

			List<AbstractMission> currentCompletedMissions = null;
			if (this.completedMissionsByChapterName.TryGetValue(mapId, out currentCompletedMissions))
			{
				return currentCompletedMissions.Count;
			}

			return 0;
		}

		public bool HasActiveMissions()
		{
			if (this.currentMapActiveMissions == null)
			{
				return false;
			}
			
			return this.currentMapActiveMissions.Count > 0;
		}

		/// <summary>
		/// Filters the cached active missions to collect-tile type, drops completed ones unless
		/// ignoreCompleted is false, and keeps those whose levelTargetNumbers include levelNumber.
		/// For example, targets {12, 15} with level 15 match. Returns null only when the cache has
		/// not been built yet, and an empty list when nothing matches.
		/// </summary>
		public List<MissionCollectTiles> GetActiveCollectTileMissionsForLevel(string chapterName, int levelNumber, bool ignoreCompleted = true)
		{
			List<AbstractMission> missions = this.GetCachedActiveMissionsByType(MissionType.COLLECT_TILES);
			if (missions == null)
			{
				return null;
			}

			List<MissionCollectTiles> missionsInLevel = new List<MissionCollectTiles>();
			
			for (int i = 0; i < missions.Count; i++)
			{
				MissionCollectTiles activeCollectTileMission = missions[i] as MissionCollectTiles;
				if (activeCollectTileMission == null)
				{
					continue;
				}

				if (ignoreCompleted && activeCollectTileMission.GetIsCompleted())
				{
					continue;
				}

				if (activeCollectTileMission.levelTargetNumbers != null && 
					activeCollectTileMission.levelTargetNumbers.Contains(levelNumber))
				{
					missionsInLevel.Add(activeCollectTileMission);
				}
			}
			
			return missionsInLevel;
		}
		
		/// <summary>
		/// The first matching mission's first tile type; null whenever the mission list or the tile
		/// type list is missing or empty.
		/// </summary>
		public CollectTileData GetActiveCollectTileDataForLevel(string chapterName, int levelNumber)
		{
			List<MissionCollectTiles> collectTileMissions = this.GetActiveCollectTileMissionsForLevel(chapterName, levelNumber);
			if (collectTileMissions == null || collectTileMissions.Count == 0)
			{
				return null;
			}

			MissionCollectTiles collectTileMissionFirstInLevel = collectTileMissions[0];
			if (collectTileMissionFirstInLevel == null)
			{
				return null;
			}

			float percentageCompleted = collectTileMissionFirstInLevel.GetPercentageCompleted();

			List<CollectTileData> tileTypes = collectTileMissionFirstInLevel.tileTypesToCollect;
			if (tileTypes == null || tileTypes.Count == 0)
			{
				return null;
			}

			return tileTypes[0];
		}

		public Sprite GetActiveCollectTileSpriteForLevel(string chapterName, int levelNumber)
		{
			CollectTileData collectTileData = this.GetActiveCollectTileDataForLevel(chapterName, levelNumber);
			if (collectTileData == null)
			{
				return null;
			}

			if (string.IsNullOrEmpty(collectTileData.icon))
			{
				return null;
			}
			
			// The icon is stored without extension here, so ".png" is appended for the atlas
			// lookup; GenerateFirstMissionTileData strips ".png" instead.
			return Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(collectTileData.icon + ".png");
		}

		public List<string> GetChapterNames()
		{
			return this.chapterNames;
		}
		
		public AbstractMission GetLastActiveMission()
		{
			return this.GetMission(this.newActiveMissionIdToShow);
		}
		
		/// <summary>
		/// Falls back to the data controller, so missions outside the current map's active set can
		/// still be found.
		/// </summary>
		public AbstractMission GetMission(string missionId)
		{
			AbstractMission mission = this.GetCachedActiveMission(missionId);
			if (mission == null)
			{
				mission = this.missionsDataController.SelectMission(missionId);
			}

			return mission;
		}

		/// <summary>
		/// Looks in the current map's cached characters first, then asks the data controller.
		/// </summary>
		public CharacterMission GetCharacter(string chapterName, string characterName)
		{
			CharacterMission character = this.GetCachedCharacter(chapterName, characterName);
			if (character == null)
			{
				character = this.missionsDataController.SelectCharacter(chapterName, characterName);
			}

			return character;
		}
		
		/// <summary>
		/// Uses the current map as the chapter name.
		/// </summary>
		public CharacterMission GetCharacter(string characterName)
		{
			string chapterName = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
			return this.GetCharacter(chapterName, characterName);
		}
		
		/// <summary>
		/// Same two-step lookup, matching on characterId.
		/// </summary>
		public CharacterMission GetCharacterByCharacterId(string characterId)
		{
			CharacterMission character = this.GetCachedCharacterByCharacterId(characterId);
			if (character == null)
			{
				character = this.missionsDataController.SelectCharacterByCharacterId(characterId);
			}

			return character;
		}

		/// <summary>
		/// Does nothing when no character matches the album key in that chapter. The three
		/// UpdateCharacter calls here and below differ only in which of the last three booleans is
		/// true, and all pass -1 as the third argument, where SetMissionAsCollected passes XP.
		/// </summary>
		public void ActivateCharacterByAlbumKey(string chapterName, string characterAlbumKey)
		{
			CharacterMission characterMission = Singleton<DordaTo>.Instance.missionsManager.missionsDataController.SelectCharacterByAlbumKey(chapterName, characterAlbumKey);
			if (characterMission == null)
			{
				return;
			}

			this.missionsDataController.UpdateCharacter(chapterName, characterMission.characterName, -1, true, false, false);
		}
		
		public void SetCharacterAsShowedUnlockedInAlbum(string chapterName, string characterName)
		{
			this.missionsDataController.UpdateCharacter(chapterName, characterName, -1, false, true, false);
		}
		
		public void SetCharacterAsShowedLockedInAlbum(string chapterName, string characterName)
		{
			this.missionsDataController.UpdateCharacter(chapterName, characterName, -1, false, false, true);
		}

		/// <summary>
		/// One reward list per character level, in level order; null when the character cannot be
		/// found.
		/// </summary>
		public List<List<Reward>> GetRewardsPerLevelForCharacter(string characterName, string chapterName)
		{
			List<List<Reward>> rewardsPerLevel = new List<List<Reward>>();
			
			CharacterMission character = this.GetCharacter(chapterName, characterName);
			if (character == null)
			{
				return null;
			}

			List<CharacterLevel> characterLevels = character.characterLevels;
			for (int i = 0; i < characterLevels.Count; i++)
			{
				List<Reward> rewards = ConvertMissionRewardsToRewardsSystem(characterLevels[i].rewards, chapterName);
				rewardsPerLevel.Add(rewards);
			}

			return rewardsPerLevel;
		}
		
		/// <summary>
		/// Character-family rewards carry a character id in name, which is swapped for that
		/// character's album key. The family enum is stored by its name string, and every reward is
		/// tagged with chapterName.
		/// </summary>
		public List<Reward> ConvertMissionRewardsToRewardsSystem(List<MissionReward> missionRewards, string chapterName)
		{
			List<Reward> rewards = new List<Reward>();
			
			for (int i = 0; i < missionRewards.Count; i++)
			{
				MissionReward missionReward = missionRewards[i];

				string rewardName;
				if (missionReward.family == FamilyRewards.Character)
				{
					CharacterMission characterMission = Singleton<DordaTo>.Instance.missionsManager.GetCharacterByCharacterId(missionReward.name);
					rewardName = characterMission.albumCharacterKey;
				}
				else
				{
					rewardName = missionReward.name;
				}
				
				Reward reward = new Reward();
				reward.name = rewardName;
				reward.quantity = missionReward.quantity;
				reward.family = missionReward.family.ToString();
				reward.chapterName = chapterName;
				
				rewards.Add(reward);
			}

			return rewards;
		}

		/// <summary>
		/// Same query as GetCurrentCharacters except that CharacterAlbumState.DISABLED is passed as
		/// the second album-state argument.
		/// </summary>
		public List<CharacterMission> GetCharactersByChapterName(string chapterName)
		{
			return this.missionsDataController.SelectCharacters(
				null,
				chapterName,
				null,
				null,
				CharacterAlbumState.NONE,
				CharacterAlbumState.DISABLED,
				false);
		}
		
		/// <summary>
		/// Counts characters across all chapters matching UNLOCKED with the last flag set; 0 when
		/// the query returns null.
		/// </summary>
		public int GetCharacterNotSeenAsUnlockedCount()
		{
			int countNotSeen = 0;
			
			List<CharacterMission> characters = this.missionsDataController.SelectCharacters(
				null,
				null,
				null,
				null,
				CharacterAlbumState.UNLOCKED,
				CharacterAlbumState.NONE,
				true);
			
			if (characters == null)
			{
				countNotSeen = 0;
			}
			else
			{
				countNotSeen = characters.Count;
			}
			
			return countNotSeen;
		}

		/// <summary>
		/// Of UpdateMission's four booleans, this sets the fourth. The first marks collection
		/// (SetMissionAsCollected), and the second and third mark shown activation and completion
		/// (UpdateMapMissionsProcess); -1 leaves the progress argument unset.
		/// </summary>
		public void SetMissionAsAppearedInMissionsPopup(string missionId)
		{
			this.missionsDataController.UpdateMission(missionId, -1, false, false, false, true);
		}

		public void SetMissionAsCollected(string missionId)
		{
			if (string.IsNullOrEmpty(missionId))
			{
				return;
			}
			
			AbstractMission missionToCollect = this.GetMission(missionId);
			if (missionToCollect == null)
			{
				return;
			}

			// Read before any update below, so it reflects the mission as it stood when collection
			// began.
			bool levelUp = missionToCollect.GetLevelUp();
			
			AbstractMission mission = this.GetMission(missionId);
			// A mission already collected returns here, before any XP is added or events are
			// raised.
			if (mission == null || mission.GetIsCollected())
			{
				return;
			}
			
			this.missionsDataController.UpdateMission(missionId, -1, true, false, false, false);
			
			string characterName = missionToCollect.Character.characterName;
			string chapterName = missionToCollect.Character.Chapter.chapterName;
			int xpObtained = missionToCollect.XPObtained;
			
			// Adds the mission's XPObtained to its character through the third argument.
			this.missionsDataController.UpdateCharacter(chapterName, characterName, xpObtained, false, false, false);
			
			if (OnCollectReward != null)
			{
				OnCollectReward(missionId);
			}

			if (levelUp)
			{
				if (OnCharacterLevelUp != null)
				{
					OnCharacterLevelUp(characterName, missionId);
				}

				// Checked after the XP update, and only when this collection caused a level up.
				if (missionToCollect.Character.GetIsInMaxLevel())
				{
					Singleton<DordaTo>.Instance.achievementController.LaunchNewAchievement(
						missionToCollect.Character.albumCharacterKey, AchievementController.AchievementsTypes.LevelMax);
				}
			}
		}
		
		/// <summary>
		/// Returns -1 when nothing was stored, so a stored level 0 can be told apart from no value.
		/// </summary>
		public int GetLastLevelNumberGoneByMissionId(string missionId)
		{
			int levelNumber = 0;
			if (!this.lastLevelNumberGoneByMissionId.TryGetValue(missionId, out levelNumber))
			{
				return -1;
			}

			return levelNumber;
		}
		
		public void SetLastLevelNumberGoneByMissionId(string missionId, int levelNumber)
		{
			if (this.lastLevelNumberGoneByMissionId.ContainsKey(missionId))
			{
				this.lastLevelNumberGoneByMissionId[missionId] = levelNumber;
			}
			else
			{
				this.lastLevelNumberGoneByMissionId.Add(missionId, levelNumber);
			}
		}
		#endregion

		#region MAP MISSIONS RELATED
        
		/// <summary>
		/// Order: recorded tile collection first, then the active and completed diff, then the
		/// character cache.
		/// </summary>
		public void UpdateMapMissionsData()
		{
			this.UpdateMapCollectTileMissionsData();
			this.UpdateMapMissionsStatusData();
			this.UpdateMapChaptersData();
		}

		/// <summary>
		/// Marks the shown activation and completion as processed in the data and clears both ids,
		/// so the next status update does not offer them again. The pulsating id is left untouched.
		/// </summary>
		public void UpdateMapMissionsProcess()
		{
			if (!string.IsNullOrEmpty(this.newActiveMissionIdToShow))
			{
				this.missionsDataController.UpdateMission(this.newActiveMissionIdToShow, -1, false, true, false, false);
				this.newActiveMissionIdToShow = null;
			}

			if (!string.IsNullOrEmpty(this.newCompletedMissionIdToShow))
			{
				this.missionsDataController.UpdateMission(this.newCompletedMissionIdToShow, -1, false, false, true, false);
				this.newCompletedMissionIdToShow = null;
			}

			this.newCollectTileMissionIdToShow = null;
		}

		/// <summary>
		/// True when the query returns null, or when every non-null mission of the chapter is
		/// FINISHED; the scan stops at the first one that is not.
		/// </summary>
		public bool IsChapterMissionsFinished(string chapterName)
		{
			List<AbstractMission> missions = this.missionsDataController.SelectMissions(
				null,
				chapterName, 
				null, 
				MissionType.NONE,
				MissionState.NONE, 
				false,
				false,
				-1,
				-1);

			if (missions == null)
			{
				return true;
			}

			bool allFinished = true;
			
			for (int i = 0; i < missions.Count; i++)
			{
				AbstractMission mission = missions[i];
				if (mission == null)
				{
					continue;
				}

				if (mission.GetState() != MissionState.FINISHED)
				{
					allFinished = false;
					break;
				}
			}

			return allFinished;
		}
		
		/// <summary>
		/// Runs the full map process before completing tiles, so completions from this call are
		/// only detected by a later status update.
		/// </summary>
		public void CheatMapMissions(bool completeCollectTileMissions, bool showProcess)
		{
			this.ExecuteMapMissionsProcess(true, true, showProcess);
			
			if (completeCollectTileMissions)
			{
				this.CompleteActiveMissionTiles();
			}
		}
		#endregion

		#region PRIVATE METHODS

		/// <summary>
		/// Builds the baselines for every chapter at startup. Without them, the first
		/// UpdateMapMissionsStatusData would compare against empty lists and report every active
		/// mission as new.
		/// </summary>
		private void InitData()
		{
			List<ChapterMission> chapters = this.missionsDataController.SelectChapters(null);
			if (chapters != null)
			{
				this.chapterNames = chapters.Select(chapter => chapter.chapterName).ToList();
			}
			
			this.activeMissionsByChapterName = new Dictionary<string, List<AbstractMission>>();
			this.completedMissionsByChapterName = new Dictionary<string, List<AbstractMission>>();
			
			for (int i = 0; i < this.chapterNames.Count; i++)
			{
				string chapterName = this.chapterNames[i];
				// Chapters with an empty name get no snapshot entry.
				if (string.IsNullOrEmpty(chapterName))
				{
					continue;
				}

				List<AbstractMission> activeMissions = this.GetActiveMissionsForChapter(chapterName);
				if (activeMissions == null)
				{
					continue;
				}
				
				this.activeMissionsByChapterName.Add(chapterName, activeMissions);

				List<AbstractMission> completedMissions = this.SelectMissionsInList(activeMissions, true);
				if (completedMissions == null)
				{
					continue;
				}

				this.completedMissionsByChapterName.Add(chapterName, completedMissions);
			}
		}

		private void CleanProcessMissionsData()
		{
			this.newCollectTileMissionIdToShow = null;
			this.newCollectTileSpriteNameToShow = null;
			this.newActiveMissionIdToShow = null;
			this.newCompletedMissionIdToShow = null;
			this.newPulsatingMissionIdToShow = null;
		}

		/// <summary>
		/// Acts only when CollectTiles recorded something during a level. It moves that record into
		/// the to-show fields and raises OnCollectedTilesInMap.
		/// </summary>
		private void UpdateMapCollectTileMissionsData()
		{
			if (!string.IsNullOrEmpty(this.lastTilesColletedMissionId))
			{
				this.newCollectTileMissionIdToShow = null;
				this.newCollectTileSpriteNameToShow = null;

				if (OnCollectedTilesInMap != null)
				{
					OnCollectedTilesInMap(this.lastTilesColletedMissionId, this.lastTilesColletedSpriteName);
				}

				this.newCollectTileMissionIdToShow = this.lastTilesColletedMissionId;
				this.newCollectTileSpriteNameToShow = this.lastTilesColletedSpriteName;
				
				this.lastTilesColletedMissionId = null;
			}
		}

		/// <summary>
		/// The diff uses baselines filtered to missions already processed, so unprocessed missions
		/// keep showing up as new until UpdateMapMissionsProcess marks them. For example, fresh
		/// active {A, B, C} against a baseline {A, B} where B is unprocessed filters to {A}, giving
		/// new {B, C}. Membership uses List.Contains, that is, AbstractMission's Equals.
		/// </summary>
		private void UpdateMapMissionsStatusData()
		{
			this.newActiveMissionIdToShow = null;
			
			string chapterName = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
			if (string.IsNullOrEmpty(chapterName))
			{
				return;
			}

			List<AbstractMission> activeMissions = this.GetActiveMissionsForChapter(chapterName);
			List<AbstractMission> completedMissions = this.SelectMissionsInList(activeMissions, true);

			List<AbstractMission> cachedActiveMissions = null;
			if (!this.activeMissionsByChapterName.TryGetValue(chapterName, out cachedActiveMissions))
			{
				cachedActiveMissions = new List<AbstractMission>();
			}
			else
			{
				cachedActiveMissions = this.SelectMissionsInList(cachedActiveMissions, false, true);
			}

			List<AbstractMission> cachedCompletedMissions = null;
			if (!this.completedMissionsByChapterName.TryGetValue(chapterName, out cachedCompletedMissions))
			{
				cachedCompletedMissions = new List<AbstractMission>();
			}
			else
			{
				cachedCompletedMissions = this.SelectMissionsInList(cachedCompletedMissions, false, false, true);
			}
			
			List<AbstractMission> missionsWithNewActivation = this.GetDifferenceOfMissions(
				activeMissions, 
				cachedActiveMissions);
			
			List<AbstractMission> missionsWithNewCompletion = this.GetDifferenceOfMissions(
				completedMissions,
				cachedCompletedMissions);
			
			if (missionsWithNewActivation != null && missionsWithNewActivation.Count > 0)
			{
				AbstractMission missionWithActivationToShow = null;
				
				// Scans from the end and keeps the last mission that is not completed, has an
				// activation dialog and is not yet processed. If none qualifies, the id stays null
				// from the reset above.
				for (int i = missionsWithNewActivation.Count - 1; i >= 0; i--)
				{
					if (missionsWithNewActivation[i] != null && 
					    !missionsWithNewActivation[i].GetIsCompleted() &&
					    missionsWithNewActivation[i].GetHasActivationDialog() &&
					    !missionsWithNewActivation[i].GetProcessedActivation())
					{
						missionWithActivationToShow = missionsWithNewActivation[i];
						break;
					}
				}

				if (missionWithActivationToShow != null)
				{
					if (!missionWithActivationToShow.GetProcessedActivation())
					{
						this.newActiveMissionIdToShow = missionWithActivationToShow.id;
					}
					else
					{
						this.newActiveMissionIdToShow = null;
					}
				}

				if (OnActivateMission != null)
				{
					OnActivateMission(this.GetMissionsIds(missionsWithNewActivation));
				}
			}
			
			// The baseline is replaced with the fresh list only after the diff, whether or not
			// anything new was found.
			this.activeMissionsByChapterName[chapterName] = activeMissions;

			if (missionsWithNewCompletion != null && missionsWithNewCompletion.Count > 0)
			{
				// Only the last new completion is shown; earlier unprocessed ones are marked
				// processed now so they never display. For example, new [X, Y, Z] with Z
				// unprocessed marks X and Y and shows Z. This id is not reset at the top of the
				// method, so with no new completions an earlier value stays.
				AbstractMission lastmissionWithNewCompletion = missionsWithNewCompletion.Last();
				if (lastmissionWithNewCompletion != null)
				{
					if (!lastmissionWithNewCompletion.GetProcessedCompletion())
					{
						for (int i = 0; i < missionsWithNewCompletion.Count; i++)
						{
							AbstractMission mission = missionsWithNewCompletion[i];
							if (mission == lastmissionWithNewCompletion)
							{
								break;
							}
					
							if (!mission.GetProcessedCompletion())
							{
								this.missionsDataController.UpdateMission(missionsWithNewCompletion[i].id, -1, false, false, true, false);
							}
						}

						this.newCompletedMissionIdToShow = lastmissionWithNewCompletion.id;
					}
					else
					{
						this.newCompletedMissionIdToShow = null;
					}
				}

				if (OnCompletedMission != null)
				{
					OnCompletedMission(this.GetMissionsIds(missionsWithNewCompletion));
				}
			}
			
			this.completedMissionsByChapterName[chapterName] = completedMissions;
			
			// Updated last, so GetMission and the collect-tile queries read the fresh list from
			// here on.
			this.currentMapActiveMissions = activeMissions;
		}

		private void UpdateMapChaptersData()
		{
			string mapId = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
			if (string.IsNullOrEmpty(mapId))
			{
				return;
			}

			this.currentMapCharacters = this.missionsDataController.SelectCharacters(
				null,
				mapId,
				null,
				null,
				CharacterAlbumState.NONE,
				CharacterAlbumState.NONE,
				false);
		}

		/// <summary>
		/// Never returns null. Lists are appended in the fixed order PROGRESS, COLLECT_TILES,
		/// PROGRESS_EVENT, MASTER, and that order decides which mission counts as last in the
		/// status diff. PROGRESS_EVENT is queried without a chapter name, so those missions join
		/// every chapter's list.
		/// </summary>
		private List<AbstractMission> GetActiveMissionsForChapter(string chapterName)
		{
			List<AbstractMission> missions = new List<AbstractMission>();
			
			// MissionType.PROGRESS
			List<AbstractMission> missionsProgress = this.missionsDataController.SelectMissions(
				null,
				chapterName, 
				null, 
				MissionType.PROGRESS,
				MissionState.ACTIVE, 
				false,
				false,
				-1,
				-1);

			if (missionsProgress != null && missionsProgress.Count > 0)
			{
				missions.AddRange(missionsProgress);
			}

			// MissionType.COLLECT_TILES
			List<AbstractMission> missionsCollectTiles = this.missionsDataController.SelectMissions(
				null,
				chapterName,
				null,
				MissionType.COLLECT_TILES,
				MissionState.ACTIVE,
				false,
				false,
				1,
				2);
            
			if (missionsCollectTiles != null && missionsCollectTiles.Count > 0)
			{
				missions.AddRange(missionsCollectTiles);
			}

			// MissionType.PROGRESS_EVENT
			List<AbstractMission> missionsProgressEvent = this.missionsDataController.SelectMissions(
				null,
				null,
				null,
				MissionType.PROGRESS_EVENT,
				MissionState.ACTIVE,
				false,
				false,
				-1,
				-1);

			if (missionsProgressEvent != null && missionsProgressEvent.Count > 0)
			{
				missions.AddRange(missionsProgressEvent);
			}

			// MissionType.MASTER
			List<AbstractMission> missionsMaster = this.missionsDataController.SelectMissions(
				null,
				chapterName,
				null,
				MissionType.MASTER,
				MissionState.ACTIVE,
				false,
				false,
				1,
				2);
            
			if (missionsMaster != null && missionsMaster.Count > 0)
			{
				missions.AddRange(missionsMaster);
			}
			
			return missions;
		}

		/// <summary>
		/// Runs on Match3Logic's pre-load event and needs BlackBoard for the level number. A new
		/// spawner GameObject is created each time a loading level has an active collect-tile
		/// mission.
		/// </summary>
		private void CheckCollectTilesInLevel()
		{
			if (Singleton<BlackBoard>.IsInstanceValid == false)
			{
				return;
			}

			string chapterName = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
			int levelNumber = Singleton<BlackBoard>.Instance.LevelNumber;
			
			List<MissionCollectTiles> activeCollectTileMissions = this.GetActiveCollectTileMissionsForLevel(
				chapterName, 
				levelNumber);

			if (activeCollectTileMissions == null || activeCollectTileMissions.Count == 0)
			{
				return;
			}

			MissionTileData missionTileData = this.GenerateFirstMissionTileData(activeCollectTileMissions);
			if (missionTileData == null)
			{
				return;
			}

			this.activeCollectTileMissionDatas = activeCollectTileMissions;
			
			GameObject goMissionSpawner = new GameObject(GO_NAME_MISSION_SPAWNER);
			this.missionSpawnerController = goMissionSpawner.AddComponent<MissionSpawnerController>();
			this.missionSpawnerController.InitData(missionTileData);

			this.lastCollectTileMissonId = this.activeCollectTileMissionDatas[0].id;

			if (OnActivateMissionTileCollecting != null)
			{
				OnActivateMissionTileCollecting(activeCollectTileMissions[0].id);
			}
		}

		/// <summary>
		/// Uses only the first mission's first tile type and its first collected entry. For
		/// example, a target count of 20 with a collected entry of 7 gives MissionTileData(type, 7,
		/// 20, color, sprite), with ".png" removed from the icon name.
		/// </summary>
		private MissionTileData GenerateFirstMissionTileData(List<MissionCollectTiles> missionsDatas)
		{
			if (missionsDatas == null || missionsDatas.Count == 0)
			{
				return null;
			}

			MissionCollectTiles mission = missionsDatas[0];
			if (mission == null)
			{
				return null;
			}
			
			List<CollectTileData> tileTypes = mission.tileTypesToCollect;
			if (tileTypes == null || tileTypes.Count == 0)
			{
				return null;
			}
			
			CollectTileData tileType = tileTypes[0];
			
			int tileTypesToCount = tileType.count;
			int tileTypeToCollect = tileType.tileType;
			int tileColorToCollect = tileType.color;
			
			string tileSprite = null;
			if (!string.IsNullOrEmpty(tileType.icon))
			{
				tileSprite = tileType.icon.Replace(".png", string.Empty);
			}

			int tilesCollected = 0;
			
			List<CollectTileData> tileTypesCollected = mission.GetTileTypesCollected();
			if (tileTypesCollected != null && tileTypesCollected.Count > 0)
			{
				CollectTileData tileTypeCollected = tileTypesCollected[0];
				tilesCollected = tileTypeCollected.count;
			}

			MissionTileData missionTileData = new MissionTileData(
				tileTypeToCollect, tilesCollected, tileTypesToCount, tileColorToCollect, tileSprite);
			
			return missionTileData;
		}

		/// <summary>
		/// First cached active mission with that id; null when the cache has not been built.
		/// </summary>
		private AbstractMission GetCachedActiveMission(string missionId)
		{
			if (this.currentMapActiveMissions == null)
			{
				return null;
			}

			AbstractMission activeMission = this.currentMapActiveMissions.Where(data => data.id == missionId).FirstOrDefault();
			return activeMission;
		}

		/// <summary>
		/// Returns null only when the cache has not been built, otherwise a new, possibly empty,
		/// list.
		/// </summary>
		private List<AbstractMission> GetCachedActiveMissionsByType(MissionType missionType)
		{
			if (this.currentMapActiveMissions == null)
			{
				return null;
			}

			List<AbstractMission> activeMissions = this.currentMapActiveMissions.Where(data => data.GetMissionType() == missionType).ToList();
			return activeMissions;
		}

		/// <summary>
		/// Both chapter and character name must match.
		/// </summary>
		private CharacterMission GetCachedCharacter(string chapterName, string characterName)
		{
			if (this.currentMapCharacters == null)
			{
				return null;
			}

			CharacterMission character = this.currentMapCharacters.Where(data => data.Chapter.chapterName == chapterName && data.characterName == characterName).FirstOrDefault();
			return character;
		}
		
		private CharacterMission GetCachedCharacterByCharacterId(string characterId)
		{
			if (this.currentMapCharacters == null)
			{
				return null;
			}

			CharacterMission character = this.currentMapCharacters.Where(data => data.characterId == characterId).FirstOrDefault();
			return character;
		}
		
		/// <summary>
		/// Removes itself before building the data so InitData runs once per subscription.
		/// </summary>
		private void HandleOnDordaToReady()
		{
			DordaTo.OnDordaToReady -= this.HandleOnDordaToReady;
			
			this.InitData();
		}

		private void HandleOnPreLevelLoaded()
		{
			this.CheckCollectTilesInLevel();
		}

		private void HandleOnStartMapMissionsProcess()
		{
			if (OnStartMapMissionsProcess != null)
			{
				OnStartMapMissionsProcess();
			}
		}
		
		private void HandleOnFinishMapMissionsProcess()
		{
			// Marking processed first means listeners of the finish event already see the shown
			// ids cleared.
			this.UpdateMapMissionsProcess();
			
			if (OnFinishMapMissionsProcess != null)
			{
				OnFinishMapMissionsProcess();
			}
		}
		
		private void HandleOnStartCollectRewardProcess()
		{
			if (OnStartCollectRewardProcess != null)
			{
				OnStartCollectRewardProcess();
			}
		}
		
		private void HandleOnFinishCollectRewardProcess(string characterName)
		{
			if (OnFinishCollectRewardProcess != null)
			{
				OnFinishCollectRewardProcess(characterName);
			}
		}
		
		private void HandleOnCharacterRewardShowed(string missionId)
		{
			if (OnCharacterRewardShowed != null)
			{
				OnCharacterRewardShowed(missionId);
			}
		}
		
		/// <summary>
		/// Saves the mission's current percentage as UpdateMission's progress argument; an unknown
		/// id is logged and nothing is saved.
		/// </summary>
		private void HandleOnMissionButtonNeedsAnimationProgressSave(string _missionId)
		{
			AbstractMission mission = this.GetMission(_missionId);
			if (mission == null)
			{
				Debug.LogError("Failed to save MissionButton animation progress, missionId: " + _missionId);
				return;
			}
			
			this.missionsDataController.UpdateMission(_missionId, mission.GetPercentageCompleted(), false, false, false, false);
		}

		/// <summary>
		/// Drops missions with a null or empty id; null input gives null.
		/// </summary>
		private List<string> GetMissionsIds(List<AbstractMission> missions)
		{
			if (missions == null)
			{
				return null;
			}

			List<string> missionIds = missions.Where(mission => !string.IsNullOrEmpty(mission.id)).Select(mission => mission.id).ToList();
			return missionIds;
		}

		/// <summary>
		/// Missions in missions1 that are not in missions2, keeping missions1's order. For example,
		/// {A, B, C} minus {A} is {B, C}. Null if either list is null.
		/// </summary>
		private List<AbstractMission> GetDifferenceOfMissions(List<AbstractMission> missions1, List<AbstractMission> missions2)
		{
			if (missions1 == null || missions2 == null)
			{
				return null;
			}

			List<AbstractMission> differenceMissions = missions1.Where(mission => !missions2.Contains(mission)).ToList();
			return differenceMissions;
		}

		/// <summary>
		/// Active flags are combined with AND. With all flags false it returns a new list holding
		/// every mission; onlyCompleted alone keeps the completed ones.
		/// </summary>
		private List<AbstractMission> SelectMissionsInList(List<AbstractMission> missions, bool onlyCompleted = false, 
			bool onlyProcessedActivation = false, bool onlyProcessedCompletion = false)
		{
			if (missions == null)
			{
				return null;
			}

			List<AbstractMission> completedMissions = missions.Where(mission =>
				(!onlyCompleted || mission.GetIsCompleted()) && 
				(!onlyProcessedActivation || mission.GetProcessedActivation()) &&
				(!onlyProcessedCompletion || mission.GetProcessedCompletion())).ToList();
			
			return completedMissions;
		}
		
		/// <summary>
		/// Missions whose activation is not yet processed; null in gives null out.
		/// </summary>
		private List<AbstractMission> GetNotProcessedActivationMissions(List<AbstractMission> missions)
		{
			if (missions == null)
			{
				return null;
			}
			
			List<AbstractMission> resultMissions = missions.Where(mission =>
				!mission.GetProcessedActivation()).ToList();
			
			return resultMissions;
		}
		
		/// <summary>
		/// Missions whose completion is not yet processed; null in gives null out.
		/// </summary>
		private List<AbstractMission> GetNotProcessedCompletionMissions(List<AbstractMission> missions)
		{
			if (missions == null)
			{
				return null;
			}
			
			List<AbstractMission> resultMissions = missions.Where(mission =>
				!mission.GetProcessedCompletion()).ToList();
			
			return resultMissions;
		}

		/// <summary>
		/// Queries active collect-tile missions across all chapters, with the seventh argument
		/// true. It passes each mission's own target list, tileTypesToCollect, as the collected
		/// tile data.
		/// </summary>
		private void CompleteActiveMissionTiles()
		{
			List<AbstractMission> activeMissions = this.missionsDataController.SelectMissions(
				null,
				null,
				null,
				MissionType.COLLECT_TILES,
				MissionState.ACTIVE,
				false,
				true,
				-1,
				-1);

			if (activeMissions == null || activeMissions.Count == 0)
			{
				return;
			}
			
			for (int i = 0; i < activeMissions.Count; i++)
			{
				MissionCollectTiles missionTiles = activeMissions[i] as MissionCollectTiles;
				if (missionTiles == null)
				{
					continue;
				}
				
				this.missionsDataController.UpdateMissionCollectTile(missionTiles.id, missionTiles.tileTypesToCollect);
			}
		}
		#endregion
	}
}
