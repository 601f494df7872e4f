/*
 * One board of a level: background, characters, per-difficulty objectives, dynamic difficulty
 * settings and tutorials. The Objectives property picks the objective dictionary for the
 * difficulty stored on the BlackBoard singleton by going through GetObjectivesByDifficulty. When
 * that singleton is not valid, it logs an error and uses the normal set.
 */
using System.Collections.Generic;
using Core.Json.Levels.CharactersSerializer;
using Core.Json.Levels.WinConditionsSerializer;
using JsonFx.Json;

namespace Core.Json.Levels
{
	[System.Serializable]
	public class BoardData : System.ICloneable
	{
		public string boardBackground;
		public string boardColor;
		public List<AbstractCharacterSerializer> characters;
		public List<string> charactersV2;
		public Dictionary<string, AbstractWinConditionSerializer> objectives;
		public Dictionary<string, AbstractWinConditionSerializer> objectivesExpert;
		public Dictionary<string, AbstractWinConditionSerializer> objectivesMaster;
		public bool dynamicDifficultyNormalEnabled;
		public bool dynamicDifficultyExpertEnabled;
		public bool dynamicDifficultyMasterEnabled;
		public DynamicDifficultyConfiguration dynamicDifficultyConfigurationNormal;
		public DynamicDifficultyConfiguration dynamicDifficultyConfigurationExpert;
		public DynamicDifficultyConfiguration dynamicDifficultyConfigurationMaster;
		public List<LevelTutorialData> tutorials;

		/// <summary>
		/// Excluded from JSON, so it is filled at runtime; the constructor still creates an empty
		/// list so it is never null after construction.
		/// </summary>
		[JsonIgnore]
		public List<CharacterTemplate> charactersTemplate; //Charatcher V2

		public BoardData()
		{
			this.boardBackground = string.Empty;
			this.boardColor = string.Empty;
			this.characters = new List<AbstractCharacterSerializer>();
			this.objectives = new Dictionary<string, AbstractWinConditionSerializer>();
			this.objectivesExpert = new Dictionary<string, AbstractWinConditionSerializer>();
			this.objectivesMaster = new Dictionary<string, AbstractWinConditionSerializer>();
			this.tutorials = new List<LevelTutorialData>();
			this.charactersV2 = new List<string>();
			this.charactersTemplate = new List<CharacterTemplate>();
		}

		public object Clone()
		{
			// Shallow copy: the objective dictionaries, character lists and tutorials stay shared
			// with the original board.
			return MemberwiseClone();
		}

		public Dictionary<string, AbstractWinConditionSerializer> Objectives
		{
			get
			{
				
				// Checked first so Objectives reads Instance only once the BlackBoard reports
				// itself valid.
				if (false == ElmeNex.Core.Utils.Singleton<ObnoNex.blackBoard.BlackBoard>.IsInstanceValid) {
                    Debug.LogError("[LevelsJson] Blackboard not instanced. Retrieving objectives normal difficulty.");
					return this.objectives;
				}

				return GetObjectivesByDifficulty(ElmeNex.Core.Utils.Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.Difficulty);
			}
		}

		public Dictionary<string, AbstractWinConditionSerializer> GetObjectivesByDifficulty(ObnoNex.blackBoard.BlackBoard.DifficultEnum difficulty) {
			switch (difficulty){
				case ObnoNex.blackBoard.BlackBoard.DifficultEnum.Normal:
					return this.objectives;
				
				case ObnoNex.blackBoard.BlackBoard.DifficultEnum.Expert:
					return this.objectivesExpert;
				
				case ObnoNex.blackBoard.BlackBoard.DifficultEnum.Master:
					return this.objectivesMaster;
			}

            // Reached for any enum value other than Normal, Expert and Master; the normal
            // objectives are returned instead of null.
            Debug.LogError("[LevelsJson] Difficulty not defined");
			return this.objectives;
		}
	
	}
}
