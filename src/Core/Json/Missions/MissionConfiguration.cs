using System;
using System.Collections.Generic;

using ElmeNex.Core.Utils;

using JsonFx.Json;

using ObnoNex.AppManager;
using ObnoNex.Utils;

namespace Core.Json.Missions
{
	/// <summary>
	/// Root of the mission configuration. It always starts with an empty chapter list, so a
	/// configuration with no chapters gives an empty list, not null.
	/// </summary>
	[Serializable]
	public class MissionConfiguration
	{
		/// <summary>
		/// Collection of chapters that contains character missions
		/// </summary>
		public List<ChapterMission> chapterMissions;

		public MissionConfiguration()
		{
			chapterMissions = new List<ChapterMission>();
		}
	}

	/// <summary>
	/// Data about a chapter that contains character missions
	/// </summary>
	[Serializable]
	public class ChapterMission
	{
		/// <summary>
		/// Unique identifier for the chapter
		/// </summary>
		public string chapterId;
		/// <summary>
		/// Name of the chapter
		/// </summary>
		public string chapterName;
		/// <summary>
		/// List of character missions available for the chapter
		/// </summary>
		public List<CharacterMission> characterMissions;
	}

	/// <summary>
	/// Data about a character
	/// </summary>
	[Serializable]
	public class CharacterMission
	{
		/// <summary>
		/// Unique identifier for the character
		/// </summary>
		public string characterId;
		/// <summary>
		/// Name o the character
		/// </summary>
		public string characterName;
		/// <summary>
		/// Name of the character image on the chapter album
		/// </summary>
		public string albumCharacterKey;
		/// <summary>
		/// Used calculated status of the album
		/// </summary>
		public CharacterAlbumState forcedStatus;
		/// <summary>
		/// Defines if the character and his missions should disable when he reach the max level
		/// </summary>
		public bool hideWhenReachMaxLevel;
		/// <summary>
		/// Defines if the character and his missions should hide until its activation
		/// </summary>
		public bool hideUntilActivation;

		/// <summary>
		/// Defines if the album item should show if character is not active but was started (can be played) 
		/// </summary>
		public bool showIfNotActiveAndStarted;

		/// <summary>
		/// Defines the character sprite used in the missions when is showed the xps buble and the different levels of karma
		/// </summary>
		public string coinIcon;
		/// <summary>
		/// bundle name to instantiate the xp progress popup
		/// </summary>
		public string bundleForProgressPopup;
		/// <summary>
		/// prefab to be instantate when the player earn xps
		/// </summary>
		public string prefabForProgressPopup;
		/// <summary>
		/// Define how the character is started/accumulated
		/// </summary>
		public CharacterActivationType activationType;
		/// <summary>
		/// Text to show for this character when it is not activated
		/// </summary>
		public string activationText;
		/// <summary>
		/// Details about each level of the character
		/// </summary>
		public List<CharacterLevel> characterLevels;
		/// <summary>
		/// The character missions available
		/// </summary>
		public List<AbstractMission> missions;
		/// <summary>
		/// Identifier of the chapter the character belongs too
		/// </summary>
		public string chapterId;

		[NonSerialized]
		private ChapterMission chapter;
		/// <summary>
		/// Not marked NonSerialized like chapter, so a serializer that honours the attribute will
		/// write this cached save entry along with the configuration.
		/// </summary>
		private CharacterMissionSaveGame characterSaveGame;

		/// <summary>
		/// Initializes a new instance of <see cref="CharacterMission"/>
		/// </summary>
		public CharacterMission()
		{
			characterLevels = new List<CharacterLevel>();
			missions = new List<AbstractMission>();
			coinIcon = string.Empty;
			bundleForProgressPopup = string.Empty;
			prefabForProgressPopup = string.Empty;
			chapterId = string.Empty;
			chapter = null;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="CharacterMission"/>
		/// </summary>
		/// <param name="name">Identifier</param>
		public CharacterMission(string name) : this()
		{
			characterId = name;
			characterName = name;
			albumCharacterKey = name;
		}

		/// <summary>
		/// Gets the character's chapter
		/// </summary>
		/// <value>The chapter.</value>
		public ChapterMission Chapter
		{
			get
			{
				if (chapter == null && !string.IsNullOrEmpty(chapterId))
				{
					chapter = MissionConfigurationDAO.GetChapterMission(chapterId);
				}
				return chapter;
			}
		}

		/// <summary>
		/// Gets the text generated when he is not activated
		/// </summary>
		/// <returns>The text for activate.</returns>
		public string GetTextForActivate()
		{
			if (string.IsNullOrEmpty(activationText))
			{
				return null;
			}
			return Singleton<DordaTo>.Instance.localization.Get(activationText);
		}

		/// <summary>
		/// Gets the current level xp.
		/// </summary>
		/// <returns>The current level xp.</returns>
		public int GetCurrentLevelXP()
		{
			int characterAccumulatedXP = GetCharacterSaveGame().accumulatedXp;
			int levelIndex = GetLevel() - 1;
			int levelLessIndex = levelIndex - 1;

			// At level 1 there is no earlier threshold, so the total XP is already the XP within
			// the level.
			if (levelLessIndex < 0)
			{
				return characterAccumulatedXP;
			}

			// Example: thresholds 100 and 250, total 180: level 2, and 180 - 100 = 80 within the
			// level.
			int levelLessXpToBeCompleted = characterLevels[levelLessIndex].XPToBeCompleted;

			return characterAccumulatedXP - levelLessXpToBeCompleted;
		}
		/// <summary>
		/// Adds the XP.
		/// </summary>
		/// <param name="xp">Xp.</param>
		public void AddXP(int xp)
		{
			// No upper clamp is applied; XP beyond the last threshold keeps adding up, and
			// GetIsInMaxLevel then returns true.
			GetCharacterSaveGame().accumulatedXp += xp;
		}

		/// <summary>
		/// Gets the current level target xp.
		/// </summary>
		/// <returns>The current level target xp.</returns>
		public int GetCurrentLevelTargetXP()
		{
			int currentLevel = GetLevel();
			return GetLevelTargetXP(currentLevel);
		}

		/// <summary>
		/// Indicates if the mission is activated
		/// </summary>
		/// <returns><c>true</c>, if the mission is activated, <c>false</c> otherwise</returns>
		public bool GetActivation()
		{
			if (forcedStatus == CharacterAlbumState.DISABLED) {
				return false;
			}
			// Event chapters are active only while the events controller reports this same chapter
			// as the current event.
			bool isEventMission = (Core.Json.Levels.LevelDataController.GetAbstractChapter(chapterId) as Json.Levels.EventChapter) != null;
			if (isEventMission) {
				if (string.IsNullOrEmpty(ObnoNex.AppManager.DordaTo.Instance.eventsController.CurrentEventChapterName) || ObnoNex.AppManager.DordaTo.Instance.eventsController.CurrentEventChapterName != chapterId) {
					return false;
				}
			}
			// if is started show them
			if (GetIsStarted())
			{
				return true;
			}

			// REWARD characters are never started from here by mission progress; something else
			// has to set them as started.
			if(activationType == CharacterActivationType.REWARD)
			{
				return false;
			}

			// if is not started check if is ready to be shown
			bool shouldBeStarted = false;
			for(int i = 0; i < missions.Count; i++)
			{
				if(missions[i].ReachActivation())
				{
					shouldBeStarted = true;
					break;
				}
			}

			if(shouldBeStarted)
			{
				// The first check that finds a reachable mission saves the started flag as a side
				// effect.
				SetIsStarted(true);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Indicates if the character has been started
		/// </summary>
		/// <returns><c>true</c>, if the character has been started, <c>false</c> otherwise</returns>
		public bool GetIsStarted()
		{
			return GetCharacterSaveGame().isActive;
		}

		public void SetIsStarted(bool value)
		{
			if(value)
			{
				GetCharacterSaveGame().isActive = true;
			}
		}

		/// <summary>
		/// Indicates the states of the character
		/// </summary>
		/// <returns>The state of the character</returns>
		public CharacterAlbumState GetAlbumState()
		{
			CharacterAlbumState state = CharacterAlbumState.NONE;

			// The order of these branches sets priority: the max-level hide beats everything, then
			// started-but-inactive, then hideUntilActivation, then forcedStatus.
			if (hideWhenReachMaxLevel && GetIsInMaxLevel())
			{
				state = CharacterAlbumState.DISABLED;
			}
			// not activated, but started showed only for the last chapter with two activations (last mission has activation and last rewards no activation)
			else if (!GetActivation() && GetIsStarted())
			{
				if (showIfNotActiveAndStarted)
				{
					state = CharacterAlbumState.UNLOCKED;
				}
				else
				{
					state = CharacterAlbumState.DISABLED;
				}
			}
			else if (hideUntilActivation && !GetActivation())
			{
				state = CharacterAlbumState.DISABLED;
			}
			else if (forcedStatus != CharacterAlbumState.NONE)
			{
				// for character without missions or rewards -> albumState can be forced, for example Locked
				state = forcedStatus;
			}
			else if (GetActivation())
			{
				state = CharacterAlbumState.UNLOCKED;
			}
			else
			{
				state = CharacterAlbumState.LOCKED;
			}
			return state;
		}

		/// <summary>
		/// Gets the level.
		/// </summary>
		/// <returns>The level.</returns>
		public int GetLevel()
		{
			int characterAccumulatedXP = GetCharacterSaveGame().accumulatedXp;
			CharacterLevel characterLevel;
			int level = -1;
			for (int i = 0; i < characterLevels.Count; i++)
			{
				level ++;
				characterLevel = characterLevels[i];
				// Each threshold is a cumulative total. Example: thresholds 100, 250, 400 with a
				// total of 180: the loop stops at 250 with level 1, so it returns 2. With a total
				// of 400 or more it runs through and returns 4, one past the list.
				if (characterLevel.XPToBeCompleted > characterAccumulatedXP)
				{
					break;
				}
			}
			return level + 1;
		}

		/// <summary>
		/// Gets the max level
		/// </summary>
		/// <returns>The max level.</returns>
		public int GetMaxLevel()
		{
			// There is one more level than threshold entries, because the level after the last
			// threshold is the final, open level.
			return characterLevels.Count + 1;
		}

		/// <summary>
		/// Gets whether the album character initial state has been shown
		/// </summary>
		/// <returns></returns>
		public bool GetShowedUnlockedInAlbum()
		{
			return GetCharacterSaveGame().showedUnlockedInAlbum;
		}

		/// <summary>
		/// Marks showed the album character state unlocked
		/// </summary>
		/// <param name="value">if set to <c>true</c> [value].</param>
		public void SetShowedUnlockedInAlbum(bool value)
		{
			if(value)
			{
				GetCharacterSaveGame().showedUnlockedInAlbum = true;
			}
		}

		/// <summary>
		/// Gets whether the album character state locked has been shown
		/// </summary>
		/// <returns></returns>
		public bool GetShowedLockedInAlbum()
		{
			return GetCharacterSaveGame().showedLockedInAlbum;
		}

		/// <summary>
		/// Marks showed the album character state locked
		/// </summary>
		/// <param name="value">if set to <c>true</c> [value].</param>
		public void SetShowedLockedInAlbum(bool value)
		{
			if(value)
			{
				GetCharacterSaveGame().showedLockedInAlbum = true;
			}
		}

		/// <summary>
		/// Gets all rewards of the current level
		/// </summary>
		/// <returns>The current level rewards.</returns>
		public List<MissionReward> GetCurrentLevelRewards()
		{
			int level = GetLevel() - 1;
			// At max level GetLevel equals Count + 1, so this index is past the end and throws.
			CharacterLevel characterLevel = characterLevels[level];
			return characterLevel.rewards;
		}

		/// <summary>
		/// Gets the next level target xp.
		/// </summary>
		/// <returns>The next level target xp.</returns>
		public int GetNextLevelTargetXP()
		{
			if (GetIsInLastLevel())
			{
				// At the last level it reports the span of level Count, the final real threshold,
				// instead of a level past the list.
				return GetLevelTargetXP(GetMaxLevel() - 1);
			}
			return GetLevelTargetXP(GetLevel() + 1);
		}

		/// <summary>
		/// Gets whether the character is in the last level
		/// </summary>
		/// <returns></returns>
		public bool GetIsInLastLevel()
		{
			// Example: with 3 thresholds the max level is 4, so this returns true from level 3 on.
			int lastLevel = GetMaxLevel() - 2;
			int currentLevel = GetLevel();
			if (currentLevel > lastLevel)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets whether the character is in the max level
		/// </summary>
		/// <returns></returns>
		public bool GetIsInMaxLevel()
		{
			int maxXP = 0;
			if (characterLevels.Count > 0)
			{
				// With no levels the max XP is 0, so every character counts as max level.
				maxXP = characterLevels[characterLevels.Count - 1].XPToBeCompleted;
			}
			int currentXP = GetCharacterSaveGame().accumulatedXp;
			if (currentXP >= maxXP)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Determines if the XP progress bar must be shown when the player obtains some XP
		/// </summary>
		/// <returns><c>true</c> if the XP progress bar must be shown; otherwise, <c>false</c>.</returns>
		public bool ShowProgressXP()
		{
			if (string.IsNullOrEmpty(bundleForProgressPopup) || string.IsNullOrEmpty(prefabForProgressPopup))
			{
				return false;
			}
			return true;
		}

		//---------- Instance methods

		private CharacterMissionSaveGame GetCharacterSaveGame()
		{
			if (characterSaveGame == null)
			{
				// The save entry is keyed by characterId and created on first access, so
				// characterId must be set beforehand.
				characterSaveGame = Singleton<DordaTo>.Instance.memoryCard.missions.GetCharacter(characterId);
				if (characterSaveGame == null)
				{
					characterSaveGame = new CharacterMissionSaveGame(characterId);
					Singleton<DordaTo>.Instance.memoryCard.missions.AddCharacter(characterSaveGame);
				}
			}
			return characterSaveGame;
		}

		public int GetLevelTargetXP(int level){
			int levelIndex = level - 1;
			int previousLevelAccumulatedXP = 0;
			// Level 1 has no previous threshold, so it starts from 0.
			if (levelIndex > 0)
			{
				previousLevelAccumulatedXP = characterLevels[levelIndex - 1].XPToBeCompleted;
			}

			int currentLevelAccumulatedXP = 0;
			// Out of range levels read 0 here, so past the last level the span can come out
			// negative. Example: thresholds 100, 250 at level 3 give 0 - 250 = -250.
			if (levelIndex >= 0 && levelIndex < characterLevels.Count)
			{
				currentLevelAccumulatedXP = characterLevels[levelIndex].XPToBeCompleted;
			}

			int currentLevelxp = currentLevelAccumulatedXP - previousLevelAccumulatedXP;

			return currentLevelxp;
		}
	}

	/// <summary>
	/// Mission information to be save in saveGame
	/// </summary>
	[Serializable]
	public class CharacterMissionSaveGame
	{
		/// <summary>
		/// Character identifier
		/// </summary>
		public string id;
		/// <summary>
		/// Amount of accumulated xp from the previous levels and missions
		/// </summary>
		public int accumulatedXp;
		/// <summary>
		/// A flag for marking if the character is active
		/// This happens when a mission is activated
		/// </summary>
		public bool isActive;
		/// <summary>
		/// A flag indicating if the album character initial state has been shown
		/// </summary>
		public bool showedUnlockedInAlbum;
		/// <summary>
		/// A flag indicating if the album character state locked has been shown
		/// </summary>
		public bool showedLockedInAlbum;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Core.Json.Missions.CharacterMissionSaveGame"/> class.
		/// </summary>
		/// <param name="id">ID.</param>
		public CharacterMissionSaveGame(string id)
		{
			this.id = id;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Core.Json.Missions.CharacterMissionSaveGame"/> class.
		/// </summary>
		/// <param name="dict">Dict.</param>
		public CharacterMissionSaveGame(Dictionary<string, object> dict)
		{
			// Used when loading a saved game; missing keys fall back to zero and false.
			Deserialize(dict);
		}

		/// <summary>
		/// Ses the properties.
		/// </summary>
		/// <returns>The properties.</returns>
		/// <param name="dict">Dict.</param>
		public void Deserialize(Dictionary<string, object> dict)
		{
			id = dict.TryGetValue<string>("id", string.Empty);
			accumulatedXp = dict.TryGetValue<int>("accumulatedXp", 0);
			isActive = dict.TryGetValue<bool>("isActive", false);
			showedUnlockedInAlbum = dict.TryGetValue<bool>("showedUnlockedInAlbum", false);
			showedLockedInAlbum = dict.TryGetValue<bool>("showedLockedInAlbum", false);
		}
	}

	/// <summary>
	/// Settings fo each level of a mission
	/// The settings for each level are prepared to use it to increment and extend rewards
	/// </summary>
	[Serializable]
	public class CharacterLevel
	{
		/// <summary>
		/// Collection of rewards given once the goal of a level is met
		/// </summary>
		public List<MissionReward> rewards;
		/// <summary>
		/// The x.of the previous level
		/// </summary>
		public int XPToBeCompleted;
		/// <summary>
		/// Identifier of the character the level belongs too
		/// </summary>
		public string characterId;

		[NonSerialized]
		private CharacterMission character;

		public CharacterLevel()
		{
			rewards = new List<MissionReward>();
		}

		public CharacterMission GetCharacter()
		{
			if (character == null && !string.IsNullOrEmpty(characterId))
			{
				character = MissionConfigurationDAO.GetCharacterMission(characterId);
			}
			return character;
		}
	}

	/// <summary>
	/// Data for a reward
	/// </summary>
	[Serializable]
	public class MissionReward
	{
		/// <summary>
		/// The name of the reward without the _familyRewardName prefix
		/// </summary>
		[PossibleRewards]
		public string name;
		/// <summary>
		/// the amount of the reward
		/// </summary>
		public int quantity;
		/// <summary>
		/// the family of the reward
		/// </summary>
		public FamilyRewards family;
	}

	public static class MissionDerialize
	{
		/// <summary>
		/// Deserialize the specified text.
		/// </summary>
		/// <param name="text">Text.</param>
		public static MissionConfiguration Deserialize(string text)
		{
			MissionConfiguration missionConfiguration = new MissionConfiguration();

			Dictionary<string, object> rootDict = JsonReader.Deserialize<Dictionary<string, object>>(text);
			if (rootDict != null)
			{
				if (rootDict.ContainsKey("chapterMissions"))
				{
					object chapterMissionsObject = rootDict["chapterMissions"];
					if(chapterMissionsObject != null && chapterMissionsObject is Dictionary<string, object>[])
					{
						Dictionary<string, object>[] chapterMissionsArray = chapterMissionsObject as Dictionary<string, object>[];
						foreach(Dictionary<string, object> chapterMissionDict in chapterMissionsArray)
						{
							ChapterMission chapterMission = new ChapterMission();

							missionConfiguration.chapterMissions.Add(chapterMission);

							chapterMission.chapterId = chapterMissionDict.TryGetValue<string>("chapterId", string.Empty);
							chapterMission.chapterName = chapterMissionDict.TryGetValue<string>("chapterName", string.Empty);

							chapterMission.characterMissions = new List<CharacterMission>();
							Dictionary<string, object>[] characterMissions = chapterMissionDict.TryGetValue<Dictionary<string, object>[]>("characterMissions", null);
							if(characterMissions != null)
							{
								foreach(Dictionary<string, object> characterDict in characterMissions)
								{
									CharacterMission character = new CharacterMission();
									chapterMission.characterMissions.Add(character);
									DeserializeCharacter(character, characterDict);
								}
							}
						}
					}
				}
			}
			return missionConfiguration;
		}

		private static void DeserializeCharacter(CharacterMission character, Dictionary<string, object> characterDict)
		{
			character.characterId = characterDict.TryGetValue<string>("characterId", string.Empty);
			character.characterName = characterDict.TryGetValue<string>("characterName", string.Empty);
			character.albumCharacterKey = characterDict.TryGetValue<string>("albumCharacterKey", string.Empty);

			// Enum.Parse throws on a name that is not in the enum, and this is case sensitive, so
			// a typo fails the whole configuration load.
			string forcedStatus = characterDict.TryGetValue<string>("forcedStatus", CharacterAlbumState.NONE.ToString());
			character.forcedStatus = (CharacterAlbumState) System.Enum.Parse(typeof(CharacterAlbumState), forcedStatus);
			character.hideWhenReachMaxLevel = characterDict.TryGetValue<bool>("hideWhenReachMaxLevel", false);
			character.hideUntilActivation = characterDict.TryGetValue<bool>("hideUntilActivation", false);
			character.showIfNotActiveAndStarted = characterDict.TryGetValue<bool>("showIfNotActiveAndStarted", false);
			character.coinIcon = characterDict.TryGetValue<string>("coinIcon", string.Empty);
			character.bundleForProgressPopup = characterDict.TryGetValue<string>("bundleForProgressPopup", string.Empty);
			character.prefabForProgressPopup = characterDict.TryGetValue<string>("prefabForProgressPopup", string.Empty);

			string activatedType = characterDict.TryGetValue<string>("activationType", CharacterActivationType.NONE.ToString());
			character.activationType = (CharacterActivationType) System.Enum.Parse(typeof(CharacterActivationType), activatedType);
			character.activationText = characterDict.TryGetValue<string>("activationText", string.Empty);

			// This indexer throws KeyNotFoundException when "characterLevels" or "missions" is
			// absent, and a null value throws on GetType; unlike the other fields, these keys are
			// required.
			if (characterDict["characterLevels"].GetType() == typeof(Dictionary<string, object>[]))
			{
				foreach (Dictionary<string, object> characterLevelDict in characterDict["characterLevels"] as Dictionary<string, object>[])
				{
					CharacterLevel characterLevel = new CharacterLevel();
					// List order is level order, and GetLevel expects XPToBeCompleted to rise from
					// one entry to the next.
					character.characterLevels.Add(characterLevel);

					DeserializeCharacterLevel(characterLevel, characterLevelDict);
				}
			}

			if (characterDict["missions"].GetType() == typeof(Dictionary<string, object>[]))
			{
				foreach (Dictionary<string, object> missionDict in characterDict["missions"] as Dictionary<string, object>[])
				{
					character.missions.Add(DeserializeMission(missionDict));
				}
			}

			// chapterId is read from each character's own entry, not inherited from the enclosing
			// chapter.
			character.chapterId = characterDict.TryGetValue<string>("chapterId", string.Empty);
		}

		private static void DeserializeCharacterLevel(CharacterLevel characterLevel, Dictionary<string, object> levelDict)
		{
			characterLevel.XPToBeCompleted = levelDict.TryGetValue<int>("XPToBeCompleted", 0);
			if (levelDict["rewards"].GetType() == typeof(Dictionary<string, object>[]))
			{
				foreach (Dictionary<string, object> rewardDict in levelDict["rewards"] as Dictionary<string, object>[])
				{
					MissionReward reward = new MissionReward();
					characterLevel.rewards.Add(reward);
					reward.name = rewardDict.TryGetValue<string>("name", string.Empty);
					reward.quantity = rewardDict.TryGetValue<int>("quantity", 0);

					string sFamily = rewardDict.TryGetValue<string>("family", string.Empty);
					string[] arrayFamily = Enum.GetNames(typeof(FamilyRewards));
					// A family name that matches nothing leaves the enum's default value, with no
					// error.
					for (int i = 0; i < arrayFamily.Length; i++)
					{
						if (sFamily == arrayFamily[i])
						{
							reward.family = (FamilyRewards)i;
							break;
						}
					}
				}
			}
			characterLevel.characterId = levelDict.TryGetValue<string>("characterId", string.Empty);
		}

		private static AbstractMission DeserializeMission(Dictionary<string, object> missionDict)
		{
			if (missionDict.ContainsKey("assembly"))
			{
				var instanceName = missionDict.TryGetValue<string>("assembly", string.Empty);
				Type t = Type.GetType(instanceName);
				AbstractMission mission = (AbstractMission)Activator.CreateInstance(t);
				// Each mission subclass reads its own fields through its override. A mission
				// without an "assembly" key gives a null entry in the missions list.
				return mission.Deserialize(missionDict);
			}
			return null;
		}
	}
}
