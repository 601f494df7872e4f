/*
 * Keeps event progress in the save slot as a dictionary from chapter name to a list of named
 * progress entries. Each entry holds a variation, the farthest finished level, a completion count,
 * a pass expiry date and per-level score, stars and retries. The constructor fills that dictionary
 * from the saved JSON tree through Deserialize, and later calls find entries by chapter and name
 * with a linear scan. Writers create a missing chapter or entry before changing it. The reset
 * methods take the variation from the current event chapter and then save the game.
 */
using System;
using System.Collections.Generic;
using Core.Json;
using Core.Json.Levels;
using ObnoNex.AppManager;
using SaveGame.Slots;
using System.Linq;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

namespace SaveGame.Areas
{
	public class EventProgression : AbstractProgression
	{
		/// <summary>
		/// All reads and writes go to this slot's eventProgression dictionary; this class keeps no
		/// progress of its own.
		/// </summary>
		private SWSlot slot;
		/// <summary>
		/// Static, so it is shared by every instance. It is raised after a successful
		/// AddOrUpdateProgression, and by AddProgression only when the entry already existed.
		/// </summary>
		public static Action OnUpdatedProgression;

		public EventProgression(SWSlot slot, Dictionary<string, object> jsonDict)
		{
			this.slot = slot;

			// A null tree or a missing key leaves the slot dictionary as it is.
			if (jsonDict != null && jsonDict.ContainsKey("eventProgression"))
			{
				// An empty dictionary skips Deserialize. A value of any other type makes the cast
				// null, and reading Count then throws.
				if ((jsonDict["eventProgression"] as Dictionary<string, object>).Count == 0)
					return;

				Deserialize(jsonDict["eventProgression"] as Dictionary<string, object>);
			}
		}

		void Error(string sender)
		{
			throw new ArgumentException(sender + ": Event Progression is not ready");
		}

		/// <summary>
		/// Each top-level key is a chapter, and its value must be an array of dictionaries, one per
		/// progress entry.
		/// </summary>
		public override void Deserialize(Dictionary<string, object> planets)
		{
			string progressionKey;
			EventProgressionSlot p;
			EventLevelSlot levelSlot;

			foreach (var plantas in planets)
			{
				// Dictionary.Add throws if the slot already holds this chapter, so this expects a
				// slot with no saved chapters yet.
				slot.eventProgression.Add(plantas.Key, new List<EventProgressionSlot>());

				foreach (var planet in plantas.Value as Dictionary<string, object>[])
				{
					progressionKey = RenneZoUtils.TryGetValue<string>(planet, "name", string.Empty);
					// Entries with no name fall back to the empty default and are dropped.
					if (progressionKey != string.Empty)
					{
						p = new EventProgressionSlot(progressionKey);
						p.variation = RenneZoUtils.TryGetValue<int>(planet, "variation", 0);
						p.farthestLevelFinished = RenneZoUtils.TryGetValue<int>(planet, "farthestLevelFinished", 0);
						p.timesCompleted = RenneZoUtils.TryGetValue<int>(planet, "timesCompleted", 0);
						// Missing fields fall back to 0, or to DateTime.MinValue for the pass
						// expiry.
						p.passExpirationDate = RenneZoUtils.TryGetValue<DateTime>(planet, "passExpirationDate", DateTime.MinValue);

						// The "levels" key must exist, or the indexer throws. If it holds anything
						// but a dictionary array, the entry is kept with no levels.
						if (planet["levels"].GetType() == typeof(Dictionary<string, object>[]))
						{
							foreach (var level in planet["levels"] as Dictionary<string, object>[])
							{
								levelSlot = new EventLevelSlot();
								levelSlot.score = RenneZoUtils.TryGetValue<int>(level, "score", 0);
								levelSlot.stars = RenneZoUtils.TryGetValue<int>(level, "stars", 0);
								levelSlot.retries = RenneZoUtils.TryGetValue<int>(level, "retries", 0);
								// Levels are appended in array order, so a list position equals
								// the level index.
								p.levels.Add(levelSlot);
							}
						}
						slot.eventProgression[plantas.Key].Add(p);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first entry in the chapter whose name matches, or null if the chapter or the
		/// name is absent.
		/// </summary>
		EventProgressionSlot GetProgression(string chapter, string progressionKey)
		{
			if (this.slot.eventProgression.ContainsKey(chapter))
			{
				for (int k = 0; k < this.slot.eventProgression[chapter].Count; k++)
				{
					if (this.slot.eventProgression[chapter][k].name == progressionKey)
					{
						return this.slot.eventProgression[chapter][k];
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Uses the same scan as GetProgression but only reports whether a match exists.
		/// </summary>
		public override bool ExistProgression(string chapter, string progressionKey)
		{
			if (this.slot.eventProgression.ContainsKey(chapter))
			{
				for (int k = 0; k < this.slot.eventProgression[chapter].Count; k++)
				{
					if (this.slot.eventProgression[chapter][k].name == progressionKey)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Saved progress is returned only if the chapter also resolves to an EventChapter.
		/// Otherwise it logs and returns null even when an entry exists.
		/// </summary>
		public EventProgressionSlot GetEventProgression(string chapter, string progressionKey = "coreMemories")
		{
			EventChapter eventChapter = LevelDataController.GetAbstractChapter(chapter) as EventChapter;

			if (eventChapter != null)
			{
				if (ExistProgression(chapter, progressionKey))
				{
					EventProgressionSlot planet = GetProgression(chapter, progressionKey);

					if (planet != null)
						return planet;
					else
						Debug.LogError("Event progression slot is null. Invalid casting?");
				}
				else
				{
					Debug.Log("There is no progression for event chapter: " + chapter);
				}
			}
			else
			{
				Debug.Log("Can't get current event chapter.");
			}

			return null;
		}

		/// <summary>
		/// -1 means either that no entry exists or that the entry was reset by one of the reset
		/// methods.
		/// </summary>
		public override int FarthestLevelFinished(string chapter, string progressionKey = "coreMemories")
		{
			if (ExistProgression(chapter, progressionKey))
			{
				EventProgressionSlot planet = GetProgression(chapter, progressionKey);

				if (planet != null)
					return planet.farthestLevelFinished;
				else
					Debug.LogError("EventProgressionSlot not found.");
			}
			return -1;
		}

		/// <summary>
		/// Returns true only when a new entry is added. If the entry already exists it returns
		/// false and raises OnUpdatedProgression, but adding a new entry raises nothing.
		/// </summary>
		public bool AddProgression(string chapter, string progressionKey)
		{
			if (!this.slot.eventProgression.ContainsKey(chapter))
			{
				this.slot.eventProgression.Add(chapter, new List<EventProgressionSlot>());
			}
			if (!ExistProgression(chapter, progressionKey))
			{
				this.slot.eventProgression[chapter].Add(new EventProgressionSlot(progressionKey));
				return true;
			}
			OnUpdatedProgression?.Invoke();
			return false;

		}

		/// <summary>
		/// -1 maps to level 0. Example: for farthest 9 in a chapter of 10 nodes, if the fetched
		/// level has index 9 then 9+1 &gt;= 10 and 9 is returned. The player stays on the last node
		/// instead of going past it.
		/// </summary>
		public override int GetNextLevelFromChapter(string chapter)
		{
			object allLevels = Singleton<DordaTo>.Instance.gameLevels;
			int count = FarthestLevelFinished(chapter, "coreMemories");
			if (count == -1)
			{
				return 0;
			}
			AbstractLevel abstractLevel = LevelDataController.GetAbstractLevel(allLevels, chapter, count);
			int nodeCount = Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(chapter);
			if (abstractLevel.index + 1 >= nodeCount)
			{
				return count;
			}
			AbstractLevel abstractLevel2 = LevelDataController.GetAbstractLevel(allLevels, chapter, abstractLevel.index + 1);
			return abstractLevel2.index;
		}

		/// <summary>
		/// Returns null in two cases. An index past the stored levels returns null quietly. A
		/// missing entry sends a breadcrumb with the 1-based level number.
		/// </summary>
		public override AbstractLevelSlot GetLevelInfo(string chapter, string progressionKey,
			int levelIndex)
		{
			EventProgressionSlot planet = GetProgression(chapter, progressionKey);
			if (planet != null)
			{
				if (planet.levels.Count > levelIndex)
				{
					return planet.levels[levelIndex];
				}
				return null;
			}
			Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum(string.Format("Saved Event Level info " + (levelIndex + 1).ToString() + "  is null in " + chapter, new object[0]));
			return null;
		}

		public override void ClearAllLevels(string chapter, string progressionKey)
		{
		}

		/// <summary>
		/// Farthest level and variation are written before the index check, so they stay changed
		/// even when the method returns false.
		/// </summary>
		public override bool AddOrUpdateProgression(string chapter, string progressionKey,
			int levelIndex, int stars, int score)
		{
			// The variation comes from the current event chapter, not from the chapter argument.
			// If that name does not resolve to an EventChapter, reading variation throws.
			EventChapter eventChapter = LevelDataController.GetAbstractChapter(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName) as EventChapter;
			if (!ExistProgression(chapter, progressionKey))
			{
				AddProgression(chapter, progressionKey);
			}

			EventProgressionSlot planet = GetProgression(chapter, progressionKey);
			planet.farthestLevelFinished = levelIndex;

			planet.variation = eventChapter.variation;

			// Levels can only grow one at a time. With 3 stored levels, index 3 appends, index 1
			// overwrites and clears retries, and index 5 returns false.
			if (planet.levels.Count == levelIndex)
			{
				planet.levels.Add(new EventLevelSlot
				{
					stars = stars,
					score = score
				});
			}
			else if (planet.levels.Count > levelIndex)
			{
				planet.levels[levelIndex].stars = stars;
				planet.levels[levelIndex].score = score;
				planet.levels[levelIndex].retries = 0;
			}
			else
			{
				return false;
			}
			OnUpdatedProgression?.Invoke();
			return true;
		}

		/// <summary>
		/// Creates the entry if needed, then counts a retry for the level.
		/// </summary>
		public override void UpdateLevelRetryCounter(string chapter, string progressionKey, int levelIndex)
		{
			if (!ExistProgression(chapter, progressionKey))
			{
				AddProgression(chapter, progressionKey);
			}
			EventProgressionSlot planet = GetProgression(chapter, progressionKey);
			// An index equal to the level count appends a new level with one retry. An index past
			// the count is ignored.
			if (planet.levels.Count == levelIndex)
			{
				planet.levels.Add(new LevelSlot
				{
					stars = 0,
					score = 0,
					retries = 1
				});
			}
			else if (planet.levels.Count > levelIndex)
			{
				planet.levels[levelIndex].retries++;
			}
		}

		/// <summary>
		/// Both the entry and the current event chapter must resolve, since a null from either
		/// throws below.
		/// </summary>
		public void ResetProgressionToLastCheckpoint(string chapter, string progressionKey)
		{
			EventProgressionSlot planet = GetEventProgression(chapter, progressionKey);
			EventChapter eventChapter = LevelDataController.GetAbstractChapter(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName) as EventChapter;

			// Adding 1 to the farthest finished level gives the next level to play. The current
			// event chapter maps that to the last completed checkpoint.
			planet.farthestLevelFinished = (eventChapter.GetLastCheckPointCompleted(chapter, Singleton<DordaTo>.Instance.memoryCard.eventProgression.FarthestLevelFinished(chapter, progressionKey) + 1));
			planet.variation = eventChapter.variation;

			Singleton<DordaTo>.Instance.SaveGame();
		}

		/// <summary>
		/// Sets farthest to -1, so GetNextLevelFromChapter returns level 0 again. The completion
		/// count keeps growing across runs.
		/// </summary>
		public void EventCompletedAndResetProgressionToFirstLevel(string chapter, string progressionKey)
		{
			// Set times completed to better manage event pass. 
			EventProgressionSlot planet = GetEventProgression(chapter, progressionKey);
			EventChapter eventChapter = LevelDataController.GetAbstractChapter(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName) as EventChapter;

			planet.timesCompleted++;
			planet.farthestLevelFinished = -1;
			planet.variation = eventChapter.variation;

			Singleton<DordaTo>.Instance.SaveGame();
		}

		/// <summary>
		/// Performs the same reset as the completion path but leaves timesCompleted unchanged.
		/// </summary>
		public void ResetProgressionByPassExpired(string chapter, string progressionKey = "coreMemories")
		{
			// Reset Progression if expired without resetting times completed
			EventProgressionSlot planet = GetEventProgression(chapter, progressionKey);
			EventChapter eventChapter = LevelDataController.GetAbstractChapter(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName) as EventChapter;

			planet.farthestLevelFinished = -1;
			planet.variation = eventChapter.variation;

			Singleton<DordaTo>.Instance.SaveGame();
		}

		/// <summary>
		/// Sets farthest to -1 and stores the current chapter's variation, so progress made under
		/// an older variation starts over.
		/// </summary>
		public void ResetEventProgressionToNewVariation(string chapter, string progressionKey = "coreMemories")
		{
			// Reset Progression if Variation changes
			EventProgressionSlot planet = GetEventProgression(chapter, progressionKey);
			EventChapter eventChapter = LevelDataController.GetAbstractChapter(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName) as EventChapter;

			planet.farthestLevelFinished = -1;
			planet.variation = eventChapter.variation;

			Singleton<DordaTo>.Instance.SaveGame();
		}

		/// <summary>
		/// Returns 0 when no entry exists. It sends the breadcrumb only if the singleton and its
		/// controller are available.
		/// </summary>
		public int GetTimesCompleted(string chapter, string progressionKey)
		{
			EventProgressionSlot eventProgressionSlot = GetEventProgression(chapter, progressionKey);

			if (eventProgressionSlot == null)
			{
				if (Singleton<DordaTo>.IsInstanceValid && Singleton<DordaTo>.Instance.apteligentController != null)
				{
					Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum(
						$"EventProgression GetTimesCompleted: eventProgressionSlot is null for chapter: {chapter ?? "null"} and progressionKey: {progressionKey ?? "null"}");
				}
				return 0;
			}

			return eventProgressionSlot.timesCompleted;
		}

		/// <summary>
		/// The null and empty checks run only when the breadcrumb controller exists. Without it,
		/// the code goes straight to the lookup below.
		/// </summary>
		public int GetVariation(string chapter, string progressionKey = "coreMemories")
		{
			if (Singleton<DordaTo>.Instance.apteligentController != null)
			{
				Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum(
					$"[EventProgression.GetVariation] Get variation for chapter {chapter ?? "null"} and progressionKey: {progressionKey ?? "null"}");

				if (Singleton<DordaTo>.Instance.memoryCard == null)
				{
					Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum("[EventProgression.GetVariation] MemoryCard null");
					return 0;
				}

				if (Singleton<DordaTo>.Instance.memoryCard.eventProgression == null)
				{
					Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum("[EventProgression.GetVariation] EventProgression null");
					return 0;
				}

				if (String.IsNullOrEmpty(chapter))
				{
					Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum("[EventProgression.GetVariation] chapter null or empty");
					return 0;
				}

				if (String.IsNullOrEmpty(progressionKey))
				{
					Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum("[EventProgression.GetVariation] progressionKey null or empty");
					return 0;
				}
			}

			// A missing entry is created and saved at once, so asking for a variation also
			// registers the entry.
			if (!Singleton<DordaTo>.Instance.memoryCard.eventProgression.ExistProgression(chapter, progressionKey))
			{
				Singleton<DordaTo>.Instance.memoryCard.eventProgression.AddProgression(chapter, progressionKey);
				Singleton<DordaTo>.Instance.SaveGame();
			}

			EventProgressionSlot eventProgressionSlot = GetEventProgression(chapter, progressionKey);
			if (eventProgressionSlot == null)
			{
				if (Singleton<DordaTo>.Instance.apteligentController != null)
				{
					Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum(
						$"Event progression slot null for chapter {chapter ?? "null"} and progressionKey: {progressionKey ?? "null"}");
				}
				UnityEngine.Debug.LogWarning($"EventProgression GetVariation -> eventProgressionSlot is null from GetEventProgression({chapter}, {progressionKey})");
			}
			// Returns 0 when GetEventProgression yields null, for example when the chapter is not
			// an EventChapter.
			return eventProgressionSlot != null ? eventProgressionSlot.variation : 0;
		}
	}
}
