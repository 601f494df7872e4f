using System;
using System.Collections.Generic;

using ElmeNex.Core.Utils;

using ObnoNex.AppManager;
using ObnoNex.Utils;

namespace Core.Json.Missions
{
	/// <summary>
	/// Represents a instance of a mission
	/// A mission is a task that you can ask for the player to do and then you can reward it when the objetive has been filfull
	/// </summary>
	[Serializable]
	public abstract class AbstractMission
	{
		/// <summary>
		/// Name of class that implements AbstractMission to be used for deserialization
		/// </summary>
		public string assembly;
		/// <summary>
		/// Unique identifier, a simple name
		/// </summary>
		public string id;
		/// <summary>
		/// Number to have a missions in the same order as specified in the configuration file
		/// </summary>
		public int orderId;
		/// <summary>
		/// Description that users can reads in the mission screen
		/// </summary>
		public string description;
		/// <summary>
		/// Dialogs to be show when its activation happen (show some animation)
		/// </summary>
		public List<MissionDialogConfig> activationDialog;
		/// <summary>
		/// key to be read when dialog ends
		/// </summary>
		public string keyVOWhenFinishDialogs;
		/// <summary>
		/// Reach the mission when this level is reached
		/// if there is not a level set the reward never can be reached
		/// </summary>
		public int activationLevelNumber;
		/// <summary>
		/// An amount of XPs extra that is possible to obtain when completed
		/// </summary>
		public int XPObtained;
		/// <summary>
		/// When all objetives are completed, there is not need to press to collect the final reward
		/// </summary>
		public bool isAutoCollectedWhenCompleted;
		/// <summary>
		/// Show or not an extra motivator when completed
		/// </summary>
		public bool showCompletedMotivator;
		/// <summary>
		/// Dialogs to be show when its completed
		/// </summary>
		public List<MissionDialogConfig> completedDialog;
		/// <summary>
		/// key to be read when dialog ends
		/// </summary>
		public string keyVOWhenFinishCompletedDialogs;
		/// <summary>
		/// Character id that this mission belongs to
		/// </summary>
		public string characterId;

		[NonSerialized]
		private CharacterMission character;

		//---------- Methods override classes implemented -------------

		/// <summary>
		/// Method to be overrided to read the aditional information the mission needs, when it is read from configuration
		/// </summary>
		/// <param name="missionDict">Mission dictionary.</param>
		public abstract AbstractMission Deserialize(Dictionary<string, object> missionDict);

		/// <summary>
		/// since this class is abstract should be created an implementation, and the method to add components to the implementation should be overrite in InitComponentCustom
		/// </summary>
		public AbstractMission()
		{
			// The base constructor calls InitComponent, which calls the abstract
			// InitComponentCustom, so an override runs before the subclass's own constructor body
			// and field initializers have taken effect.
			InitComponent();
		}

		/// <summary>
		/// This method should be override to add custom atributes that the mission needs
		/// </summary>
		public abstract void InitComponentCustom();

		/// <summary>
		/// Gets the percentages of the mission completed
		/// </summary>
		/// <returns>The percentage completed.</returns>
		public abstract float GetPercentageCompleted();

		/// <summary>
		/// Gets the level numbers where it is possible to reach the mission goal
		/// </summary>
		/// <returns>The level numbers to go in map.</returns>
		public abstract List<int> GetLevelNumbersToGoInMap();

		/// <summary>
		/// Gets the type of the mission.
		/// </summary>
		/// <returns>The mission type.</returns>
		public abstract MissionType GetMissionType();

		/// <summary>
		/// Create an instance for MissioSaveGame
		/// </summary>
		/// <returns></returns>
		protected abstract AbstractMissionSaveGame CreateMissionSaveGame();

		/// <summary>
		/// Gets the character that this mission belongs to
		/// </summary>
		/// <value>The character.</value>
		public CharacterMission Character
		{
			get
			{
				// The lookup is cached only once it returns a non-null character; with an empty
				// characterId it is never tried, and callers such as GetState and GetLevelUp then
				// dereference null.
				if (character == null && !string.IsNullOrEmpty(characterId))
				{
					character = MissionConfigurationDAO.GetCharacterMission(characterId);
				}
				return character;
			}
		}
		//---------- Methods -------------

		/// <summary>
		/// Method to init component of mission directly from code
		/// </summary>
		public void InitComponent()
		{
			assembly = GetType().AssemblyQualifiedName;
			//----
			id = string.Empty;
			// Every construction asks the configuration for its highest order id, so a new mission
			// sorts after those already loaded; BaseDeserialize then overwrites it with the
			// configured value.
			orderId = MissionConfigurationDAO.GetMaxMissionOrderId() + 1;
			description = string.Empty;
			activationDialog = new List<MissionDialogConfig>();
			completedDialog = new List<MissionDialogConfig>();
			keyVOWhenFinishDialogs = string.Empty;
			keyVOWhenFinishCompletedDialogs = string.Empty;
			// -1 makes ReachActivation return false, so a mission built in code never activates
			// until a level number is set.
			activationLevelNumber = -1;
			XPObtained = 0;
			InitComponentCustom();
		}

		/// <summary>
		/// Method to obtain the correct description of the mission
		/// </summary>
		/// <returns>The description.</returns>
		public string GetDescription()
		{
			if (string.IsNullOrEmpty(description)){
				return null;
			}
			return Singleton<DordaTo>.Instance.localization.Get(description);
		}

		/// <summary>
		/// Gets the mission state
		/// </summary>
		/// <returns>The state.</returns>
		public MissionState GetState()
		{
			MissionState state = MissionState.NONE;
			// Collection is checked first, so a collected mission reports FINISHED even if its
			// character is no longer active.
			if (GetIsCollected())
			{
				state = MissionState.FINISHED;
			}
			else if (Character.GetActivation() && ReachActivation())
			{
				state = MissionState.ACTIVE;
			}
			else
			{
				state = MissionState.NOT_ACTIVE;
			}
			return state;
		}

		/// <summary>
		/// Gets whether the promotional popup has been shown
		/// </summary>
		/// <returns></returns>
		public bool GetAppearedInMissionPopup()
		{
			return GetMissionSaveGame().appearedInMissionsPopup;
		}

		/// <summary>
		/// Marks the promotion popup has been shown
		/// </summary>
		/// <param name="value">if set to <c>true</c> mark as shown</param>
		public void SetAppearedInMissionPopup(bool value)
		{
			// The setter only ever raises the flag; passing false leaves the saved value
			// unchanged. The other Set methods here follow the same one-way rule.
			if(value)
			{
				GetMissionSaveGame().appearedInMissionsPopup = true;
			}
		}

		/// <summary>
		/// Gets the previous percentage completed
		/// </summary>
		/// <returns>The previous percentage.</returns>
		public float GetPercentagePrevious()
		{
			return GetMissionSaveGame().previousPercentage;
		}

		/// <summary>
		/// Sets the previous percentage completed
		/// </summary>
		/// <param name="value">Value.</param>
		public void SetPercentagePrevious(float value)
		{
			GetMissionSaveGame().previousPercentage = value;
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="AbstractMission"/> is collected
		/// </summary>
		/// <returns><c>true</c> if this is collected; otherwise, <c>false</c>.</returns>
		public bool GetIsCollected()
		{
			return GetMissionSaveGame().isCollected;
		}
		/// <summary>
		/// Sets a value indicating whether this <see cref="AbstractMission"/> is collected
		/// </summary>
		/// <param name="value">if set to <c>true</c> [value].</param>
		public void SetIsCollected(bool value)
		{
			if(value)
			{
				GetMissionSaveGame().isCollected = value;
			}
		}

		/// <summary>
		/// Gets where if the mission reward generates a levelup
		/// </summary>
		/// <returns><c>true</c> if mission rewards increment character level<c>false</c>.</returns>
		public bool GetLevelUp()
		{
			// Compares the XP inside the current level, not the total, against that level's span.
			// Example: levels completing at 100 and 250, total 120, level 2 spans 150 and holds
			// 20, so a reward of 130 or more levels up.
			return XPObtained + Character.GetCurrentLevelXP() >= Character.GetCurrentLevelTargetXP();
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="AbstractMission"/> has processed activation
		/// </summary>
		/// <returns><c>true</c> if has processed activation; otherwise, <c>false</c>.</returns>
		public bool GetProcessedActivation()
		{
			return GetMissionSaveGame().processedActivation;
		}
		/// <summary>
		/// Sets the mission as processed activation
		/// </summary>
		/// <param name="value">if set to <c>true</c> [value].</param>
		public void SetProcessedActivation(bool value)
		{
			if(value)
			{
				GetMissionSaveGame().processedActivation = true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="AbstractMission"/> has processed completion
		/// </summary>
		/// <returns><c>true</c> if has processed completion; otherwise, <c>false</c>.</returns>
		public bool GetProcessedCompletion()
		{
			return GetMissionSaveGame().processedCompletion;
		}
		/// <summary>
		/// Sets the mission as processed completion
		/// </summary>
		/// <param name="value">if set to <c>true</c> [value].</param>
		public void SetProcessedCompletion(bool value)
		{
			if(value)
			{
				GetMissionSaveGame().processedCompletion = true;
			}
		}

		public bool GetIsCompleted()
		{
			// Subclasses report completion as a fraction, so 1 means done; values above 1 also
			// count.
			return GetPercentageCompleted() >= 1;
		}

		public bool GetHasActivationDialog(){
			if (activationDialog == null || activationDialog.Count == 0){
				return false;
			}
			MissionDialogConfig dia;
			bool hasDialogValid = false;
			for (int i = 0; i < activationDialog.Count; i++){
				dia = activationDialog[i];
				if (dia == null){
					continue;
				}
				// A dialog counts only if it has both text and a prefab name; entries with only
				// one of them, or null entries, are skipped.
				if (!string.IsNullOrEmpty(dia.text) && !string.IsNullOrEmpty(dia.prefabName)){
					hasDialogValid = true;
					break;
				}
			}
			return hasDialogValid;
		}

		public bool GetHasCompletedDialog(){
			if (completedDialog == null || completedDialog.Count == 0){
				return false;
			}
			MissionDialogConfig dia;
			bool hasDialogValid = false;
			for (int i = 0; i < completedDialog.Count; i++){
				dia = completedDialog[i];
				if (dia == null){
					continue;
				}
				if (!string.IsNullOrEmpty(dia.text) && !string.IsNullOrEmpty(dia.prefabName)){
					hasDialogValid = true;
					break;
				}
			}
			return hasDialogValid;
		}

		/// <summary>
		/// Indicates if the mission has reached the character level required
		/// </summary>
		/// <returns><c>true</c>, if the mission has reached the level required, <c>false</c> otherwise.</returns>
		public virtual bool ReachActivation()
		{
			// Any negative level number means the mission can never activate.
			if(activationLevelNumber < 0)
			{
				return false;
			}

			// Activation requires the chapter's "coreMemories" progression to exist and not be
			// locked. The lock check reads planetProgression while the other calls read
			// GetProgression.
			if (!Singleton<DordaTo>.Instance.memoryCard.GetProgression.ExistProgression(Character.chapterId, "coreMemories") || Singleton<DordaTo>.Instance.memoryCard.planetProgression.IsLockedProgression(Character.chapterId, "coreMemories"))
			{
				return false;
			}

			// The farthest finished level plus one is the level the player can play next. Example:
			// with level 4 finished, a mission with activationLevelNumber 5 activates.
			int farthestLevel =
				Singleton<DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(Character.chapterId, "coreMemories") + 1;

			return farthestLevel >= activationLevelNumber;
		}

		/// <summary>
		/// Function to deserialize a base mission not need to specify every property and then do not need to override the generic function
		/// </summary>
		/// <param name="mission"></param>
		/// <param name="missionDict"></param>
		protected AbstractMission BaseDeserialize(AbstractMission mission, Dictionary<string, object> missionDict)
		{
			mission.assembly = missionDict.TryGetValue<string>("assembly", string.Empty);
			mission.id = missionDict.TryGetValue<string>("id", string.Empty);
			mission.orderId = missionDict.TryGetValue<int>("orderId", 1);
			mission.description = missionDict.TryGetValue<string>("description", string.Empty);
			// Only an array of JSON objects is accepted; any other shape keeps the empty list from
			// InitComponent.
			if (missionDict.ContainsKey("activationDialog") && missionDict["activationDialog"] is Dictionary<string, object>[])
			{
				var activationDialog = missionDict["activationDialog"] as Dictionary<string, object>[];
				if(activationDialog != null)
				{
					mission.activationDialog = DeserializeCollectTileDataList(activationDialog);
				}
			}
			mission.keyVOWhenFinishDialogs = missionDict.TryGetValue<string>("keyVOWhenFinishDialogs", string.Empty);

			if (missionDict.ContainsKey("completedDialog") && missionDict["completedDialog"] is Dictionary<string, object>[])
			{
				var completedDialog = missionDict["completedDialog"] as Dictionary<string, object>[];
				if(completedDialog != null)
				{
					mission.completedDialog = DeserializeCollectTileDataList(completedDialog);
				}
			}
			mission.keyVOWhenFinishCompletedDialogs = missionDict.TryGetValue<string>("keyVOWhenFinishCompletedDialogs", string.Empty);
			// A missing key defaults to -1, as in InitComponent, so a configured mission without
			// this key never activates.
			mission.activationLevelNumber = missionDict.TryGetValue<int>("activationLevelNumber", -1);
			mission.XPObtained = missionDict.TryGetValue<int>("XPObtained", 0);
			mission.isAutoCollectedWhenCompleted = missionDict.TryGetValue<bool>("isAutoCollectedWhenCompleted", false);
			mission.showCompletedMotivator = missionDict.TryGetValue<bool>("showCompletedMotivator", false);
			mission.characterId = missionDict.TryGetValue<string>("characterId", string.Empty);
			return mission;
		}

		/// <summary>
		/// Entity to save in memory fields common to each mission as collected
		/// </summary>
		/// <value>The mission save game.</value>
		private AbstractMissionSaveGame missionSaveGame;

		protected AbstractMissionSaveGame GetMissionSaveGame()
		{
			if (missionSaveGame == null)
			{
				// The saved entry is looked up by id and cached on first use, so id must be set
				// before any state accessor runs; changing id afterwards keeps the old entry.
				missionSaveGame = Singleton<DordaTo>.Instance.memoryCard.missions.GetMission(id);
				if (missionSaveGame == null)
				{
					// When there is no saved entry, one is created and registered in the save game
					// immediately, so a mere read adds an entry.
					missionSaveGame = CreateMissionSaveGame();
					Singleton<DordaTo>.Instance.memoryCard.missions.AddMission(missionSaveGame);
				}
			}
			return missionSaveGame;
		}


		/// <summary>
		/// Deserialize internal activationDialog property to add every key
		/// </summary>
		/// <returns>The collect tile data list.</returns>
		/// <param name="activationDialogArray">Dialog data array.</param>
		private List<MissionDialogConfig> DeserializeCollectTileDataList(Dictionary<string, object>[] activationDialogArray)
		{
			// Returns null only for a null array; an empty array gives an empty list.
			List<MissionDialogConfig> missionDialogConfigList = null;
			if (activationDialogArray != null)
			{
				missionDialogConfigList = new List<MissionDialogConfig>();
				for (int i = 0; i < activationDialogArray.Length; i++)
				{
					Dictionary<string, object> missionDialogConfigDictionary = activationDialogArray[i];
					MissionDialogConfig missionDialogConfig = new MissionDialogConfig();
					// Missing dialog keys stay null, which the dialog validity checks treat as
					// absent.
					missionDialogConfig.bundle = missionDialogConfigDictionary.TryGetValue<string>("bundle", null);
					missionDialogConfig.prefabName = missionDialogConfigDictionary.TryGetValue<string>("prefabName", null);
					missionDialogConfig.text = missionDialogConfigDictionary.TryGetValue<string>("text", null);
					missionDialogConfig.keyVO = missionDialogConfigDictionary.TryGetValue<string>("keyVO", null);
					missionDialogConfigList.Add(missionDialogConfig);
				}
			}
			return missionDialogConfigList;
		}
	}
}
