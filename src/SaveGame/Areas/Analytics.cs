/*
 * Wraps the analytics section of a save slot: the constructor loads it from a parsed JSON
 * dictionary, and the members then read and write slot.analytics directly. Level tier, step timing
 * and first-time-user button records are stored in lists keyed by strings built from chapter,
 * progression, level and sometimes difficulty or an object name. Setters update a matching entry
 * in place or append a new one, while getters scan linearly and fall back to 0 or false when
 * nothing matches.
 */
using System.Collections.Generic;
using SaveGame.Slots;

namespace SaveGame.Areas
{
	public class Analytics
	{

		private SWSlot 	slot;

		/// <summary>
		/// With a null dictionary nothing is loaded and slot.analytics keeps whatever values it
		/// already holds; otherwise the "analytics" key must be present or the indexer throws.
		/// </summary>
		public Analytics(SWSlot slot, Dictionary<string, object> jsonDict)
		{
			this.slot = slot;

			if (jsonDict == null)
				return;

			Deserialize(jsonDict ["analytics"] as Dictionary<string, object>);
		}

		void Deserialize(Dictionary<string, object> analytics)
		{
			// Each scalar key must exist and hold exactly the boxed type being unboxed; for
			// example a value boxed as long throws InvalidCastException on the int cast.
			slot.analytics.lastLevelPlaying 					= (int)analytics ["lastLevelPlaying"];	
			slot.analytics.maxLevelPlaying 						= (int)analytics ["maxLevelPlaying"];	
			slot.analytics.overallTierTally 					= (int)analytics ["overallTierTally"];	
			slot.analytics.consecutiveFailCount 				= (int)analytics ["consecutiveFailCount"];	
			// The "as" casts yield null when the value is not exactly the expected array type, and
			// the helpers below turn null into an empty list instead of throwing.
			slot.analytics.levelPlayingTierSlots 				= DeserializeLevelTierSlots (analytics ["levelPlayingTierSlots"] as Dictionary<string, object>[]);
			slot.analytics.levelWinTierSlots 					= DeserializeLevelTierSlots (analytics ["levelWinTierSlots"] as Dictionary<string, object>[]);
			slot.analytics.levelsStepTiming 					= DeserializeStringList (analytics ["levelsStepTiming"] as string[]);
			slot.analytics.ftueFinished 						= (bool)analytics ["ftueFinished"];
			slot.analytics.ftueLevelButtonsTimes 				= DeserializeActionTimesSlot (analytics ["ftueLevelButtonsTimes"] as Dictionary<string, object>[]);
			slot.analytics.ftuePlayButtonsTimes 				= DeserializeActionTimesSlot (analytics ["ftuePlayButtonsTimes"] as Dictionary<string, object>[]);
			slot.analytics.ftueNextStep 						= (int)analytics ["ftueNextStep"];
		}

		List<LevelTierSlot> DeserializeLevelTierSlots(Dictionary<string, object>[] levelPlayingTierSlots)
		{
			if (levelPlayingTierSlots == null)
				return new List<LevelTierSlot> ();

			List<LevelTierSlot> levelTierSlots = new List<LevelTierSlot>();
			LevelTierSlot levelTierSlot;
			foreach (Dictionary<string, object> slot in levelPlayingTierSlots)
			{
				// Each entry needs a string "levelTierKey" and an int "difficulty"; a missing key
				// or another boxed type throws.
				levelTierSlot = new LevelTierSlot((string)slot["levelTierKey"], (int)slot["difficulty"]);
				levelTierSlots.Add (levelTierSlot);
			}

			return levelTierSlots;
		}

		List<string> DeserializeStringList(string[] stringArray)
		{
			if (stringArray == null)
				return new List<string> ();

			// The list copies the array, so later changes to it do not touch the parsed JSON.
			return new List<string>(stringArray);
		}

		List<ActionTimesSlot> DeserializeActionTimesSlot(Dictionary<string, object>[] actionTimes)
		{
			if (actionTimes == null)
				return new List<ActionTimesSlot> ();

			List<ActionTimesSlot> actionTimesSlots = new List<ActionTimesSlot>();
			ActionTimesSlot actionTimesSlot;
			foreach (Dictionary<string, object> slot in actionTimes)
			{
				actionTimesSlot = new ActionTimesSlot((string)slot["actionKey"], (int)slot["times"]);
				actionTimesSlots.Add (actionTimesSlot);
			}

			return actionTimesSlots;
		}

		public int LastLevelPlaying
		{
			get { return slot.analytics.lastLevelPlaying; }
			set { slot.analytics.lastLevelPlaying = value; }
		}

		public int MaxLevelPlaying
		{
			get { return slot.analytics.maxLevelPlaying; }
			set { slot.analytics.maxLevelPlaying = value; }
		}
		public int OverallTierTally
		{
			get { return slot.analytics.overallTierTally; }
			set { slot.analytics.overallTierTally = value; }
		}
		public int ConsecutiveFailCount
		{
			get { return slot.analytics.consecutiveFailCount; }
			set { slot.analytics.consecutiveFailCount = value; }
		}

		/// <summary>
		/// For ("Jakku", "main", 3, 2) the key is "Jakku_main_level_3"; an existing entry gets
		/// difficulty 2, otherwise a new entry is appended.
		/// </summary>
		public void SetLevelPlayingTier (string chapter, string progression, int level, int difficulty)
		{
			string key = GetLevelTierParam (chapter, progression, level);
			LevelTierSlot levelTierSlot = GetLevelPlayingTierSlot (key);
			if (levelTierSlot != null)
			{
				levelTierSlot.difficulty = difficulty;
			}
			else
			{
				slot.analytics.levelPlayingTierSlots.Add (new LevelTierSlot (key, difficulty));
			}
		}
		/// <summary>
		/// Returns 0 when the level has no recorded playing tier.
		/// </summary>
		public int GetLevelPlayingTier (string chapter, string progression, int level)
		{
			string key = GetLevelTierParam (chapter, progression, level);
			LevelTierSlot levelTierSlot = GetLevelPlayingTierSlot (key);
			if (levelTierSlot == null)
				return 0;

			return levelTierSlot.difficulty;
		}
		/// <summary>
		/// Returns the first entry whose key matches, or null when the list is missing or has no
		/// match.
		/// </summary>
		LevelTierSlot GetLevelPlayingTierSlot (string key)
		{
			if (slot.analytics.levelPlayingTierSlots == null)
				return null;

			LevelTierSlot levelTierSlot;
			for (int i = 0; i < slot.analytics.levelPlayingTierSlots.Count; i++)
			{
				levelTierSlot = slot.analytics.levelPlayingTierSlots [i];
				if (levelTierSlot.levelTierKey == key)
					return levelTierSlot;
			}

			return null;
		}

		/// <summary>
		/// Difficulty is not part of this key, so each level keeps one tier entry per list and a
		/// later set replaces the earlier difficulty.
		/// </summary>
		string GetLevelTierParam (string chapter, string progression, int level)
		{
			return chapter + "_" + progression + "_level_" + level;
		}

		/// <summary>
		/// Same upsert as the playing tier, but on the separate win list, so the same key can hold
		/// different values in the two lists.
		/// </summary>
		public void SetLevelWinTier (string chapter, string progression, int level, int difficulty)
		{
			string key = GetLevelTierParam (chapter, progression, level);
			LevelTierSlot levelTierSlot = GetLevelWinTierSlot (key);
			if (levelTierSlot != null)
			{
				levelTierSlot.difficulty = difficulty;
			}
			else
			{
				slot.analytics.levelWinTierSlots.Add (new LevelTierSlot (key, difficulty));
			}
		}
		public int GetLevelWinTier (string chapter, string progression, int level)
		{
			string key = GetLevelTierParam (chapter, progression, level);
			LevelTierSlot levelTierSlot = GetLevelWinTierSlot (key);
			if (levelTierSlot == null)
				return 0;

			return levelTierSlot.difficulty;
		}
		LevelTierSlot GetLevelWinTierSlot (string key)
		{
			if (slot.analytics.levelWinTierSlots == null)
				return null;

			LevelTierSlot levelTierSlot;
			for (int i = 0; i < slot.analytics.levelWinTierSlots.Count; i++)
			{
				levelTierSlot = slot.analytics.levelWinTierSlots [i];
				if (levelTierSlot.levelTierKey == key)
					return levelTierSlot;
			}

			return null;
		}

		/// <summary>
		/// Appends without checking for the key first, so calling it twice stores
		/// "Jakku_main_level_3_tier_2" twice; the check below only tests presence.
		/// </summary>
		public void SetExecutedStepTiming (string chapter, string progression, int level, int difficulty)
		{
			string key = GetStepTimingParam (chapter, progression, level, difficulty);
			slot.analytics.levelsStepTiming.Add (key);
		}
		/// <summary>
		/// Returns false when the list is missing or no stored key equals the built key.
		/// </summary>
		public bool IsExecutedStepTiming (string chapter, string progression, int level, int difficulty)
		{
			if (slot.analytics.levelsStepTiming == null)
				return false;

			string key = GetStepTimingParam (chapter, progression, level, difficulty);
			for (int i = 0; i < slot.analytics.levelsStepTiming.Count; i++)
			{
				if (slot.analytics.levelsStepTiming[i] == key)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Unlike the tier key, difficulty is included, so each tier of a level is tracked
		/// separately.
		/// </summary>
		string GetStepTimingParam (string chapter, string progression, int level, int difficulty)
		{
			return chapter + "_" + progression + "_level_" + level + "_tier_" + difficulty;
		}

		public bool FtueFinished 
		{
			get { return slot.analytics.ftueFinished; }
			set { slot.analytics.ftueFinished = value; }
		}

		/// <summary>
		/// Overwrites the stored count rather than adding to it: setting 2 and then 5 for the same
		/// button and level leaves 5.
		/// </summary>
		public void SetFTUELevelButtonTimes (string objectName, int levelNumber, int times)
		{
			string key = GetFTUELevelButtonParam (objectName, levelNumber);
			ActionTimesSlot actionTimesSlot = GetFTUELevelButtonTimesSlot (key);
			if (actionTimesSlot != null)
			{
				actionTimesSlot.times = times;
			}
			else
			{
				slot.analytics.ftueLevelButtonsTimes.Add(new ActionTimesSlot(key, times));
			}
		}

		public int GetFTUELevelButtonTimes (string objectName, int levelNumber)
		{
			string key = GetFTUELevelButtonParam (objectName, levelNumber);
			ActionTimesSlot actionTimesSlot = GetFTUELevelButtonTimesSlot (key);
			if (actionTimesSlot != null)
			{
				return actionTimesSlot.times;
			}
			return 0;
		}

		ActionTimesSlot GetFTUELevelButtonTimesSlot (string key)
		{
			if (slot.analytics.ftueLevelButtonsTimes == null)
				return null;

			ActionTimesSlot actionTimesSlot;
			for (int i = 0; i < slot.analytics.ftueLevelButtonsTimes.Count; i++)
			{
				actionTimesSlot = slot.analytics.ftueLevelButtonsTimes [i];
				if (actionTimesSlot.actionKey == key)
					return actionTimesSlot;
			}

			return null;
		}

		/// <summary>
		/// A button "Start" on level 4 gives "Start_level_4"; the play-button key has the same
		/// format but lives in its own list, so the two never collide.
		/// </summary>
		string GetFTUELevelButtonParam (string objectName, int levelNumber)
		{
			return objectName + "_level_" + levelNumber.ToString();
		}

		/// <summary>
		/// Same overwrite-or-append rule as the level-button counts, applied to
		/// ftuePlayButtonsTimes.
		/// </summary>
		public void SetFTUEPlayButtonTimes (string objectName, int levelNumber, int times)
		{
			string key = GetFTUEPlayButtonParam (objectName, levelNumber);
			ActionTimesSlot actionTimesSlot = GetFTUEPlayButtonTimesSlot (key);
			if (actionTimesSlot != null)
			{
				actionTimesSlot.times = times;
			}
			else
			{
				slot.analytics.ftuePlayButtonsTimes.Add(new ActionTimesSlot(key, times));
			}
		}

		/// <summary>
		/// Returns 0 when no count has been stored for that button and level.
		/// </summary>
		public int GetFTUEPlayButtonTimes (string objectName, int levelNumber)
		{
			string key = GetFTUEPlayButtonParam (objectName, levelNumber);
			ActionTimesSlot actionTimesSlot = GetFTUEPlayButtonTimesSlot (key);
			if (actionTimesSlot != null)
			{
				return actionTimesSlot.times;
			}
			return 0;
		}

		ActionTimesSlot GetFTUEPlayButtonTimesSlot (string key)
		{
			if (slot.analytics.ftuePlayButtonsTimes == null)
				return null;

			ActionTimesSlot actionTimesSlot;
			for (int i = 0; i < slot.analytics.ftuePlayButtonsTimes.Count; i++)
			{
				actionTimesSlot = slot.analytics.ftuePlayButtonsTimes [i];
				if (actionTimesSlot.actionKey == key)
					return actionTimesSlot;
			}

			return null;
		}

		string GetFTUEPlayButtonParam (string objectName, int levelNumber)
		{
			return objectName + "_level_" + levelNumber.ToString();
		}
		public int FtueNextStep
		{
			get { return slot.analytics.ftueNextStep; }
			set { slot.analytics.ftueNextStep = value; }
		}
	}
}
