/*
 * Keeps the per-chapter level progress of a save slot: each chapter key in the slot's progression
 * dictionary maps to a list of named progression entries, and each entry holds a lock flag and an
 * index-ordered list of level results (stars, score, retries). The constructor fills the
 * dictionary from parsed JSON through Deserialize. The lookup helpers ExistProgression and
 * GetProgression back every query and update. Updates create a missing entry on demand and only
 * append or overwrite levels at indices that keep the list contiguous. Successful level updates
 * raise the static OnUpdatedProgression event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ObnoNex.AppManager;
using SaveGame.Slots;
using Core.Json.Levels;
using ObnoNex.Utils;
using Core.Json;

namespace SaveGame.Areas
{
	public class PlanetProgression : AbstractProgression {

		SWSlot slot;

		/// <summary>
		/// Static, so one subscriber list is shared by every instance.
		/// </summary>
		public static Action OnUpdatedProgression;

		public PlanetProgression (SWSlot slot, Dictionary<string, object> jsonDict) {
			this.slot = slot;

			// A null dictionary or an empty "progression" object leaves the slot as it is.
			if(jsonDict == null || (jsonDict["progression"] as Dictionary<string, object>).Count == 0) {
				return;
			}

			Deserialize (jsonDict["progression"] as Dictionary<string, object>);
		}

		void Error (string sender)
		{
			throw new ArgumentException(sender + ": Progression is not ready");
		}

		public override void Deserialize(Dictionary<string, object> planets) {
			foreach (KeyValuePair<string, object> planetPair in planets) {
				// Dictionary.Add throws if the slot already holds this chapter key, so Deserialize
				// expects a slot with no chapters loaded yet.
				slot.progression.Add(planetPair.Key, new List<PlanetProgressionSlot>());
				foreach (Dictionary<string, object> progression in planetPair.Value as Dictionary<string, object>[]) {
					string progressionKey = StarWarsUtils.TryGetValue (progression, "name", string.Empty);
					// Entries without a "name" are skipped, so they are dropped from the loaded
					// save.
					if (progressionKey != string.Empty) {
						// This local slot is the new entry and hides the field, which is why the
						// append below uses this.slot.
						PlanetProgressionSlot slot = new PlanetProgressionSlot (progressionKey);
						slot.isLocked = StarWarsUtils.TryGetValue(progression, "isLocked", true);
						// Levels are read only when "levels" is an array of dictionaries; any
						// other shape leaves the entry with no levels.
						if (progression ["levels"].GetType ().Equals(typeof(Dictionary<string, object>[]))) {
							foreach (Dictionary<string, object> levelItem in progression["levels"] as Dictionary<string, object>[]) {
								LevelSlot levelSlot = new LevelSlot ();
								levelSlot.score = StarWarsUtils.TryGetValue (levelItem, "score", 0);
								levelSlot.stars = StarWarsUtils.TryGetValue (levelItem, "stars", 0);
								levelSlot.retries = StarWarsUtils.TryGetValue (levelItem, "retries", 0);
								slot.levels.Add(levelSlot);
							}
						}
						this.slot.progression [planetPair.Key].Add (slot);
					}
				}
			}
		}

		public string[] GetProgressionNames() {
			// These are the chapter keys of the progression dictionary, not the progression entry
			// names.
			return slot.progression.Keys.ToArray ();
		}

		public bool LockProgression(string chapter, string progressionKey, bool isLocked) {
			// A missing entry is created and first locked through the shared memory-card instance,
			// then set to the requested isLocked below; the method returns true on every path that
			// does not throw.
			if (!ExistProgression(chapter, progressionKey)) {
				AddProgression(chapter, progressionKey);
                DordaTo.Instance.memoryCard.planetProgression.LockProgression(chapter, progressionKey, true);
			}
			PlanetProgressionSlot slot = GetProgression (chapter, progressionKey);
			if (slot != null) {
				slot.isLocked = isLocked;
			} else {
				Debug.LogError("EventProgressionSlot not found.");
			}

			return true;
		}

		public bool IsLockedProgression(string chapter, string progressionKey) {
			// Querying an unknown entry creates it in the locked state, so this read also changes
			// the save.
			if (!ExistProgression(chapter, progressionKey)) {
				AddProgression(chapter, progressionKey);
				DordaTo.Instance.memoryCard.planetProgression.LockProgression(chapter, progressionKey, true);
			}
			PlanetProgressionSlot slot = GetProgression (chapter, progressionKey);
			if (slot != null) {
				return slot.isLocked;
			} else {
				Debug.LogError("EventProgressionSlot not found.");
				return false;
			}
		}

		public override int FarthestLevelFinished(string chapter, string progressionKey = "coreMemories") {
			// Returns -1 when the chapter has no such entry; callers treat -1 as "nothing finished
			// yet".
			if (ExistProgression (chapter, progressionKey))
				return GetProgression(chapter, progressionKey).farthestLevelFinished;
			return -1;
		}

		public bool AddProgression(string chapter, string progressionKey) {
			if (!slot.progression.ContainsKey(chapter))
				slot.progression.Add(chapter, new List<PlanetProgressionSlot>());

			// Returns true when a new entry is appended; when the entry already exists it raises
			// OnUpdatedProgression and returns false.
			if (!ExistProgression(chapter, progressionKey)) {
				slot.progression [chapter].Add(new PlanetProgressionSlot(progressionKey));
				return true;
			}
            
			if (OnUpdatedProgression != null)
				OnUpdatedProgression ();

			return false;
		}

		public override bool ExistProgression(string chapter, string progressionKey) {
			if (!slot.progression.ContainsKey (chapter))
				return false;

			for (int i = 0; i < slot.progression [chapter].Count; i++) {
				if (slot.progression [chapter] [i].name == progressionKey) {
					return true;
				}
			}
			return false;
		}

		PlanetProgressionSlot GetProgression (string chapter, string progressionKey) {
			if (slot.progression.ContainsKey (chapter)) {
				for (int i = 0; i < slot.progression [chapter].Count; i++) {
					if (slot.progression [chapter] [i].name == progressionKey) {
						return slot.progression [chapter] [i];
					}
				}
			}
			return null;
		}

		int GetIndexGateFromOrder(string[] gates, int order) {
			for (int i = 0; i < gates.Length; i++) {
				// Reads only the first character of each gate string as a digit, so int.Parse
				// throws if it is not one. Example: gates {"1a","3b"} with order 2 give 1, and
				// order 3 gives -1.
				if (int.Parse(gates[i][0].ToString()) > order) {
					return i;
				}
			}
			return -1;
		}

		int GetLastIndexGate(string[] gates) {
			int index = 0;
			int maxOrder = -1;
			for (int i = 0; i < gates.Length; i++) {
				// The strict > keeps the first gate among equal highest digits. Example:
				// {"2x","5y","5z"} gives 1; an empty array gives 0.
				if (int.Parse(gates[i][0].ToString()) > maxOrder)
				{
					maxOrder = int.Parse(gates[i][0].ToString());
					index = i;
				}
			}
			return index;
		}

		public override int GetNextLevelFromChapter(string chapter)
		{
			LevelsJSONDataController levelData = DordaTo.Instance.gameLevels;

			// It means that the player is on first chapter and it's in its first game, so first level.
			int farthestLevelFinished = FarthestLevelFinished (chapter, "coreMemories");
			if (farthestLevelFinished == -1) {
				return 0;
			}

			// It means that there is no level next
			int currentlevelCount = DordaTo.Instance.configuration.progression.GetNodeCount(chapter);
			// At the last level the finished index itself is returned. Example: with 10 nodes,
			// farthest 9 returns 9, and farthest 4 returns 5.
			if (farthestLevelFinished + 1 >= currentlevelCount) {
				return farthestLevelFinished;
			}

			int nextLevel = farthestLevelFinished + 1;
			return nextLevel;
		}

		public bool IsNextLevelHeroic(string chapter)
		{
			bool nextLevelHeroic = false;

			LevelsJSONDataController levelData = DordaTo.Instance.gameLevels;

			// It means that the player is on first chapter and it's in its first game, so first level.
			int farthestLevelFinished = FarthestLevelFinished (chapter, "coreMemories");
			if (farthestLevelFinished == -1)
				return false;

			// It means that there is no level next
			int currentlevelCount = DordaTo.Instance.configuration.progression.GetNodeCount(chapter);
			// With no level after the farthest one, the answer stays false and the lookup is not
			// called.
			if (farthestLevelFinished + 1 < currentlevelCount)
			{
				// Heroic level
				nextLevelHeroic = LevelDataController.IsPlanetLevelBlocked(levelData, chapter, (farthestLevelFinished + 1));
			}

			return nextLevelHeroic;
		}

		public int GetFirstExpertLevel(string chapter, int maxlevelIndex)
		{
			for (int i = 0; i < maxlevelIndex; i++) 
			{
				// Matches a level with exactly one star. GetLevelInfo returns null for an index
				// with no saved level, so every scanned index before a match needs saved data.
				if (GetLevelInfo (chapter, "coreMemories", i).stars == 1) 
				{
					return i;
				}
			}
			return maxlevelIndex;
		}

		public int GetStarsAchievedUntilFarthestLevel (string chapter, string progression)
		{
			// The farthest index comes from the given progression, but the stars are always summed
			// from "coreMemories"; a value of -1 makes the sum 0.
			int farthestLevelFinished = DordaTo.Instance.memoryCard.planetProgression.FarthestLevelFinished(chapter, progression);
			int totalSum = GetStarsAchievedUntilLevel (chapter, "coreMemories", farthestLevelFinished);

			return totalSum;
		}

		public int GetStarsAchievedUntilLevel (string chapter, string progressionKey, int farthestLevelIndex)
		{
			int totalSum = 0;
			// The bound is inclusive and unsaved levels add nothing. Example: saved stars 3 and 2
			// with index 2 unsaved, and farthestLevelIndex 2, give 5.
			for (int i = 0; i <= farthestLevelIndex; i++) {
				LevelSlot levelSlot = GetLevelInfo (chapter, progressionKey, i) as LevelSlot;
				if (levelSlot != null)
					totalSum += levelSlot.stars;
			}
			
			return totalSum;
		}

		/// <summary>
		/// Get the level info from specific level index, with format LevelSlot
		/// </summary>
		/// <returns>The level info.</returns>
		/// <param name="chapter">Chapter.</param>
		/// <param name="progressionKey">Progression key.</param>
		/// <param name="levelIndex">Level index.</param>
		public override AbstractLevelSlot GetLevelInfo (string chapter, string progressionKey, int levelIndex) {
			PlanetProgressionSlot progressionSlot = GetProgression (chapter, progressionKey);

			// It means that there isn't saved level info for that chapter and progression
			if (progressionSlot != null) {
				// An index past the saved levels returns null without a breadcrumb; only a missing
				// entry sends one, with a 1-based level number.
				if (progressionSlot.levels.Count > levelIndex) {
					return progressionSlot.levels[levelIndex] as LevelSlot;
				} else {
					return null;
				}
			} else {
				DordaTo.Instance.apteligentController.SendBreadCrum(string.Format("Saved Planet Level info " + (levelIndex + 1) + "  is null in " + chapter));
				return null;
			}
		}

		public override void ClearAllLevels(string chapter, string progressionKey) {

		}

		public override bool AddOrUpdateProgression(string chapter, string progressionKey, int levelIndex, int stars, int score)
		{
			if (!ExistProgression (chapter, progressionKey)) {
				AddProgression (chapter, progressionKey);
			}
			PlanetProgressionSlot progressionSlot = GetProgression (chapter, progressionKey);
			// Levels must stay contiguous: index equal to Count appends, a lower index overwrites
			// and resets retries, and a higher index returns false with no level change. Example:
			// with 3 saved levels, index 3 appends and index 5 fails.
			if (progressionSlot.levels.Count == levelIndex) 
			{
				progressionSlot.levels.Add (new LevelSlot () {
					stars = stars,
					score = score
				});
			} else if (progressionSlot.levels.Count > levelIndex) 
			{
				progressionSlot.levels [levelIndex].stars = stars;
				progressionSlot.levels [levelIndex].score = score;
				progressionSlot.levels [levelIndex].retries = 0;
			} else {
				return false;
			}
			if (OnUpdatedProgression != null)
				OnUpdatedProgression ();
			return true;
		}

		public override void UpdateLevelRetryCounter(string chapter, string progressionKey, int levelIndex)
		{
			if (!ExistProgression (chapter, progressionKey)) {
				AddProgression (chapter, progressionKey);
			}

			PlanetProgressionSlot progressionSlot = GetProgression (chapter, progressionKey);
			// Same contiguity rule as AddOrUpdateProgression; a first attempt creates the level
			// with one retry, and a gap is only logged.
			if (progressionSlot.levels.Count == levelIndex) 
			{
				progressionSlot.levels.Add (new LevelSlot () {
					stars = 0,
					score = 0,
					retries = 1
				});
			} else if (progressionSlot.levels.Count > levelIndex) {
				progressionSlot.levels [levelIndex].retries++;
			} else {
				Debug.LogError(string.Format("There is a discontinuity in progression savegame for chapter {0} and level index {1}", chapter, levelIndex));
			}
		}

		public int GetSecondsToRefillLives(DateTime time)
		{
			var difference = time - UnbiasedTime.Instance.Now();
			double valueDouble = difference.TotalSeconds;	

			// A wait too long for an int is reported as a full 30 minutes.
			if(valueDouble > Int32.MaxValue)
				return 30 * 60; // seconds in 30 minutes

			if(valueDouble <= 0D)
				return 0;

			// Convert.ToInt32 rounds halves to even: 90.5 seconds gives 90, and 91.5 gives 92.
			return Convert.ToInt32(valueDouble);
		}
	}
}
