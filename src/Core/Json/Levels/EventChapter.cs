/*
 * Time-limited event chapter in which dateAndLevels lists date intervals, each unlocking a range
 * of levels and choosing a variation and levels set. The date queries give the current level
 * range, the time until an interval starts or ends, and whether a date is inside the whole event
 * span from the first interval's start to the last one's end; several of them assume the list is
 * in date order. The checkpoint queries read level counts and checkpoint flags through
 * LevelDataController on DordaTo's gameLevels. The pass methods read and write the chapter's saved
 * event progression under "coreMemories".
 */
using Core.Json.Levels.CharactersSerializer;
using JsonFx.Json;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Core.Json.Levels
{
	[Serializable]
	public class EventChapter : AbstractChapter
	{
		public List<string> bundles;
		public List<string> sfxMap;
		public List<string> sfxGame;
		public int variation;
		public bool eventPass;
		public TimeSpan passTime;
		public int passKeysCost;
		public int passGemsCost;
		public List<DateTimeLevelInterval> dateAndLevels;
		public TimeSpan startTeaser;
		public List<List<Reward>> rewards;
		public List<Reward> infiniteReward;
		public int maxTimesCompletable;
		public int hoursToNextShowInfo;
		public int minBootsToShowInfo;
		public List<DroidBayElement> droidBayTeaserElements;
		public List<MapElement> mapTeaserElements;
		public List<DroidBayElement> droidBayElements;
		public List<MapElement> mapElements;
		public string albumPlayButtonPlanetName;
		public int albumPlayButtonMinLevel;
		[NonSerialized] public string name;

		public EventChapter() : base()
		{
			this.bundles = new List<string>();
			this.sfxMap = new List<string>();
			this.sfxGame = new List<string>();
			this.rewards = new List<List<Reward>>();
			this.dateAndLevels = new List<DateTimeLevelInterval>();
			this.infiniteReward = new List<Reward>();
			this.droidBayElements = new List<DroidBayElement>();
			this.mapElements = new List<MapElement>();
			this.droidBayTeaserElements = new List<DroidBayElement>();
			this.mapTeaserElements = new List<MapElement>();

			// Events default to NORMAL as their highest tier, while planet chapters use MASTER.
			maxTier = ChapterMaxTierType.NORMAL;
		}

		/// <summary>
		/// Collects each level index flagged as a checkpoint, in ascending order because the loop
		/// counts up from 0.
		/// </summary>
		private List<int> GetCheckpointsLevels(string chapter)
		{
			List<int> levels = new List<int>();
			int levelCount = LevelDataController.GetCoreLevelsCount(ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.gameLevels, chapter);

			for (int i = 0; i < levelCount; ++i)
			{
				if (LevelDataController.IsEventLevelCheckPoint(ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.gameLevels, chapter, i))
				{
					levels.Add(i);
				}
			}

			return levels;
		}

		public int GetLastCheckPointCompleted(string chapter, int currentLevelIndex)
		{
			int lastCheckpointIndex = -1;

			// Clamped to [0, levelCount]; the upper bound is one past the last index, so a fully
			// finished chapter can still count a checkpoint on its last level.
			currentLevelIndex = Mathf.Clamp(currentLevelIndex, 0, LevelDataController.GetCoreLevelsCount(ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.gameLevels, chapter));

			List<int> checkpoints = GetCheckpointsLevels(chapter);

			for (int i = 0, leni = checkpoints.Count; i < leni; ++i)
			{
				// The strict > means a checkpoint counts as completed only once the current index
				// is past it. Example: with checkpoints 4 and 9, current 9 gives 4 and current 10
				// gives 9.
				if (currentLevelIndex > checkpoints[i])
				{
					lastCheckpointIndex = checkpoints[i];
				}
			}

			return lastCheckpointIndex;
		}

		public List<int> GetCurrentCheckpointSegment(string chapter, int currentLevelIndex)
		{
			currentLevelIndex = Mathf.Clamp(currentLevelIndex, 0, LevelDataController.GetCoreLevelsCount(ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.gameLevels, chapter) - 1);

			List<int> checkPointsIndexes = GetCheckpointsLevels(chapter);
			List<int> checkPointSegment = new List<int>();

			// Boundaries start as the first and last level index; checkpoints are merged in
			// without duplicates and then sorted, so consecutive pairs form segments.
			var fullLevelRange = new List<int>()
				{
					0,
					LevelDataController.GetCoreLevelsCount(ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.gameLevels, chapter) - 1
				};

			for (int i = 0, leni = checkPointsIndexes.Count; i < leni; ++i)
			{
				if (!fullLevelRange.Contains(checkPointsIndexes[i]))
				{
					fullLevelRange.Add(checkPointsIndexes[i]);
				}
			}

			fullLevelRange.Sort();

			for (int i = 1, leni = fullLevelRange.Count; i < leni; ++i)
			{
				int offset = 0;

				// Each segment after the first starts one past the previous boundary, because that
				// checkpoint belongs to the earlier segment. Example: 20 levels with checkpoints 4
				// and 9 give boundaries 0, 4, 9, 19; current 4 returns [0,4] and current 6 returns
				// [5,9].
				if (i != 1)
				{
					offset = 1;
				}

				if (fullLevelRange[i - 1] <= currentLevelIndex && fullLevelRange[i] >= currentLevelIndex)
				{
					checkPointSegment = new List<int>()
						{
							(fullLevelRange[i - 1] + offset),
							fullLevelRange[i]
						};

					return checkPointSegment;
				}
			}

			Debug.LogError("Current segment not found.");

			return null;
		}

		/// <summary>
		/// Returns zero-based [start, end] level indexes for a date; the intervals' startLevel and
		/// endLevel are one-based, hence the -1.
		/// </summary>
		public List<int> GetCurrentLevelRangeByDate(DateTime dateTime)
		{
			if (IsInWholeEventDateRange(dateTime))
			{
				foreach (var interval in dateAndLevels)
				{
					if (interval.dateTimeInterval.IsInRange(dateTime))
					{
						return new List<int>()
						{
							interval.startLevel - 1,
							interval.endLevel - 1
						};
					}
				}

				// In a gap between intervals, returns the range of the interval just before the
				// first one starting after the date, which relies on date order.
				for (int i = 0; i < dateAndLevels.Count; ++i)
				{
					var value = dateAndLevels[i];

					if (dateTime < value.dateTimeInterval.startDateTime)
					{
						return new List<int>()
						{
							dateAndLevels[i - 1].startLevel - 1,
							dateAndLevels[i - 1].endLevel - 1
						};
					}
				}


			}
			else
			{
				// Outside the whole span, the nearest end of the schedule is used; Last and First
				// read the list ends, so this branch expects dateAndLevels to be non-empty.
				if (dateTime > dateAndLevels.Last().dateTimeInterval.endDateTime)
				{
					Debug.Log("Outside event range, date is greater than event end. Returning whole level range.");

					return new List<int>()
						{
							dateAndLevels.Last().startLevel - 1,
							dateAndLevels.Last().endLevel - 1
						};
				}
				else if (dateTime < dateAndLevels.First().dateTimeInterval.startDateTime)
				{
					Debug.Log("Outside event range, date is smaller than event start. Returning first level range.");

					return new List<int>()
						{
							dateAndLevels.First().startLevel - 1,
							dateAndLevels.First().endLevel - 1
						};
				}
			}

			Debug.LogError("Level range by date not found.");
			return null;
		}

		/// <summary>
		/// Returns true if passed in date is in any of the specified date ranges for this chapter.
		/// </summary>
		/// <returns><c>true</c>, if the date is in any active event date range, <c>false</c> otherwise.</returns>
		/// <param name="dateTime">Date time.</param>
		public bool IsInAnyActiveEventDateRange(DateTime dateTime)
		{
			foreach (var interval in dateAndLevels)
			{
				if (interval.dateTimeInterval.IsInRange(dateTime))
				{
					return true;
				}
			}

			return false;
		}

		public bool HasReachedIntervalEnd(int farthestLevelFinished, string chapter)
		{
			var eventProgression = ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.memoryCard.eventProgression.GetEventProgression(chapter, "coreMemories");

			// True only when the farthest finished index equals the end index of the range active
			// at the current unbiased time.
			List<int> levelRange = GetCurrentLevelRangeByDate(UnbiasedTime.Instance.Now());

			if (farthestLevelFinished == levelRange[1])
			{
				return true;
			}

			return false;
		}

		public bool IsInWholeEventDateRange(DateTime dateTime)
		{
			if (dateAndLevels == null || dateAndLevels.Count == 0)
			{
				return false;
			}

			// Runs from the first interval's start to the last interval's end, so gaps between
			// intervals still count as inside the event.
			var wholeDateRange = new DateTimeInterval(dateAndLevels[0].dateTimeInterval.startDateTime, dateAndLevels.Last().dateTimeInterval.endDateTime);

			if (wholeDateRange.IsInRange(dateTime))
			{
				return true;
			}

			return false;
		}

		public TimeSpan? GetTimeUntilNextIntervalActivation(DateTime dateTime)
		{
			if (IsInWholeEventDateRange(dateTime))
			{
				if (dateAndLevels == null || dateAndLevels.Count == 0)
				{
					return null;
				}

				// Scanning from the start, this returns the earliest interval that starts after the
				// date. It relies on the intervals being in date order.
				for (int i = 0; i < dateAndLevels.Count; ++i)
				{
					var value = dateAndLevels[i];

					if (dateTime < value.dateTimeInterval.startDateTime)
					{
						return dateAndLevels[i].dateTimeInterval.startDateTime - dateTime;
					}
				}

				// Null when no interval starts after the date, for example during the last
				// interval.
				return null;
			}
			else
			{
				return null;
			}
		}

		public TimeSpan? GetTimeUntilCurrentIntervalDeactivation(DateTime dateTime)
		{
			if (IsInWholeEventDateRange(dateTime))
			{
				if (dateAndLevels == null || dateAndLevels.Count == 0)
				{
					return null;
				}

				// The first interval that contains the date wins; in a gap between intervals none
				// matches and null is returned.
				foreach (var interval in dateAndLevels)
				{
					if (interval.dateTimeInterval.IsInRange(dateTime))
					{
						return interval.dateTimeInterval.endDateTime - dateTime;
					}
				}

				return null;
			}
			else
			{
				return null;
			}
		}

		public TimeSpan? GetTimeUntilEventActivation(DateTime dateTime)
		{
			if (dateAndLevels == null || dateAndLevels.Count == 0)
			{
				return null;
			}

			// Only a date before the first interval gives a value; once the event has started this
			// returns null.
			if (dateTime < dateAndLevels[0].dateTimeInterval.startDateTime)
			{
				return dateAndLevels[0].dateTimeInterval.startDateTime - dateTime;
			}

			return null;
		}


		public bool HasReachedEventEnd(int farthestLevelFinished, string chapter)
		{
			// farthestLevelFinished is a zero-based index, so with 30 levels, finishing index 29
			// ends the event.
			return farthestLevelFinished + 1 == LevelDataController.GetCoreLevelsCount(ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.gameLevels, chapter);
		}

		public bool IsPassValid(string chapter, DateTime dateTime)
		{
			if (eventPass)
			{
				var eventProgression = ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.memoryCard.eventProgression.GetEventProgression(chapter, "coreMemories");
				// The pass stays valid up to and including its expiration instant.
				if (eventProgression.passExpirationDate >= dateTime)
				{
					return true;
				}

				return false;
			}
			else
			{
				Debug.LogError("Event not configured as pass enabled.");
				// Chapters without a pass are treated as always valid.
				return true;
			}
		}

		public bool HasToPurchasePass(string chapter)
		{
			if (eventPass)
			{
				var eventProgression = ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.memoryCard.eventProgression.GetEventProgression(chapter, "coreMemories");
				// A pass is needed only after the event has been completed at least once.
				return eventProgression.timesCompleted >= 1;
			}
			else
			{
				Debug.LogError("Event not configured as pass enabled.");
				return false;
			}

		}

		public void PurchaseEventPass(string chapter, DateTime dateTime)
		{
			var eventProgression = ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.memoryCard.eventProgression.GetEventProgression(chapter, "coreMemories");
			// Replaces any earlier expiry with dateTime plus passTime, then saves the game at
			// once.
			eventProgression.passExpirationDate = dateTime + passTime;

			ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.SaveGame();
		}

		public TimeSpan? GetTimeUntilPassExpires(string chapter, DateTime dateTime)
		{
			if (eventPass)
			{
				var eventProgression = ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.memoryCard.eventProgression.GetEventProgression(chapter, "coreMemories");
				// Null once the pass has expired, so callers get a zero or positive remaining
				// time, or nothing.
				if (IsPassValid(chapter, dateTime))
				{
					return eventProgression.passExpirationDate - dateTime;
				}

				return null;
			}
			else
			{
				Debug.LogError("Event not configured as pass enabled.");
				return null;
			}
		}

		public void SetCurrentConfiguration(DateTime now)
		{
			// Applies the variation and levels set of the first interval that contains now; in
			// gaps or outside the event, both fields keep their previous values.
			if (IsInWholeEventDateRange(now))
			{
				foreach (var dateAndLevel in dateAndLevels)
				{
					if (dateAndLevel.dateTimeInterval.IsInRange(now))
					{
						variation = dateAndLevel.variation;
						activeLevelsSet = dateAndLevel.levelsSet;
						break;
					}
				}
			}
		}

	}
}
