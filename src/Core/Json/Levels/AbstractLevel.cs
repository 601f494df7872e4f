/*
 * Base level record with board puzzles, move counts and tutorials, plus a MusicKey property that
 * picks the track to play. MusicKey reads musicKey and, when the override flag is set, treats it
 * as a JSON string array and picks one entry at random. It then falls back to a numbered default
 * track when the sound manager reports the key as not loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Core.Json.Levels.CharactersSerializer;
using JsonFx.Json;
using ObnoNex.RewardsSystem;
using Core.Json.Levels.WinConditionsSerializer;

namespace Core.Json.Levels
{
	[Serializable]
	public abstract class AbstractLevel : ICloneable
	{
		public int index;
		public bool inProgress;
		public int difficulty;
		public string description;
		public string descriptionText;
		public string layoutPrefab;
		public int movesToComplete;
		public int movesOffsetEasy;
		public int movesOffsetMedium;
		public int movesOffsetMaster;
		public bool isHorizontalInOut;
		public string musicKey;
		public bool musicKeyOverrided;
		public int musicQuantity;
		public bool stableBoardOverrided;
		public string stableBoardOverrideKey;
		public List<BoardData> puzzle;
		public List<MapTutorialData> beforeLevelMapTutorials;
		public List<MapTutorialData> afterLevelWonMapTutorials;

		[NonSerialized] public bool isSelected;

		private string notFoundMusicKey = "Jakku_Board_Music_[X]";

		public AbstractLevel()
		{
			this.inProgress = true;
			this.musicKey = string.Empty;
			this.layoutPrefab = string.Empty;
			this.description = string.Empty;
			this.descriptionText = string.Empty;
			this.index = -1;
			this.movesToComplete = 1;
			this.movesOffsetEasy = -999;
			this.movesOffsetMedium = -999;
			this.movesOffsetMaster = -999;
			this.puzzle = new List<BoardData>();
			// Every new level starts with one empty board, so puzzle[0] exists from construction.
			this.puzzle.Add(new BoardData());
			this.beforeLevelMapTutorials = new List<MapTutorialData>();
			this.afterLevelWonMapTutorials = new List<MapTutorialData>();
		}

		public string MusicKey
		{
			get
			{
				string valueToReturn = this.musicKey;

				if(this.musicKeyOverrided)
				{
					try
					{
						// When overridden, musicKey holds a JSON array of keys such as ["a","b"];
						// a parse failure is swallowed and the raw musicKey is kept.
						string[] dataToReturn = JsonFx.Json.JsonReader.Deserialize<string[]>(this.musicKey);
						
						if(dataToReturn != null && dataToReturn.Length > 0)
						{
							// The integer overload of Range excludes its max, so any index from 0
							// to Length-1 can be picked.
							int numRandom = UnityEngine.Random.Range(0, dataToReturn.Length);
							
							valueToReturn = dataToReturn[numRandom];
						}
					}
					catch(Exception)
					{}
				}

				bool isloaded = false;
				// Falls back if the lookup fails or reports the asset as not loaded; this also
				// replaces keys chosen from the override list.
				if (!ElmeNex.Core.Utils.Singleton<MasterSoundManager>.Instance.IsAssetLoaded(valueToReturn, out isloaded) || false == isloaded)
				{
					valueToReturn = GetDefaultRandomMusic();
				}

				return valueToReturn;
			}
		}

		private string GetDefaultRandomMusic()
		{
			// Integer Range(1, 3) yields 1 or 2, so the placeholder becomes _1 or _2.
			return notFoundMusicKey.Replace("[X]", UnityEngine.Random.Range(1, 3).ToString());
		}
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
