/*
 * Loads the "analytics" section into the slot and tracks several kinds of data there: per-level
 * play and win tiers, executed step timings, and button counts for first-time-user steps, each
 * kept as a list of keyed records. Each lookup builds a string key from its arguments, then scans
 * the matching list from the start. Setters update the first record with that key or append a new
 * one. The scalar properties read and write the slot directly, so every value here is state of the
 * shared slot.
 */
using System.Collections.Generic;
using SaveGame.Slots.V_1_1;

namespace SaveGame.Areas.V_1_1 {

	public class Analytics {
		
		private SWSlot_V_1_1 slot;
		
		public Analytics(SWSlot_V_1_1 slot, Dictionary<string, object> jsonDict) {
			this.slot = slot;
			
			if (jsonDict == null) return;
			
			Deserialize(jsonDict["analytics"] as Dictionary<string, object>);
		}
		
		private void Deserialize(Dictionary<string, object> analytics) {
			// Direct casts mean every listed key must be present and must hold a value of exactly
			// that boxed type. A missing key, or a boxed long for example, throws instead of
			// falling back.
			slot.analytics.lastLevelPlaying = (int)analytics["lastLevelPlaying"];
			slot.analytics.maxLevelPlaying = (int)analytics["maxLevelPlaying"];
			slot.analytics.overallTierTally = (int)analytics["overallTierTally"];
			slot.analytics.consecutiveFailCount = (int)analytics["consecutiveFailCount"];
			// Unlike the scalars, the list values tolerate null or another type and turn it into
			// an empty list.
			slot.analytics.levelPlayingTierSlots = DeserializeLevelTierSlots(analytics["levelPlayingTierSlots"] as Dictionary<string, object>[]);
			slot.analytics.levelWinTierSlots = DeserializeLevelTierSlots(analytics["levelWinTierSlots"] as Dictionary<string, object>[]);
			slot.analytics.levelsStepTiming = DeserializeStringList(analytics["levelsStepTiming"] as string[]);
			slot.analytics.ftueFinished = (bool)analytics["ftueFinished"];
			slot.analytics.ftueLevelButtonsTimes = DeserializeActionTimesSlot(analytics["ftueLevelButtonsTimes"] as Dictionary<string, object>[]);
			slot.analytics.ftuePlayButtonsTimes = DeserializeActionTimesSlot(analytics["ftuePlayButtonsTimes"] as Dictionary<string, object>[]);
			slot.analytics.ftueNextStep = (int)analytics["ftueNextStep"];
		}

		/// <summary>
		/// Rebuilds each record from its "levelTierKey" and "difficulty" entries, keeping input
		/// order, so the first of any duplicate keys is the one that lookups find.
		/// </summary>
		private List<LevelTierSlot> DeserializeLevelTierSlots(Dictionary<string, object>[] levelPlayingTierSlots) {
			if(levelPlayingTierSlots == null) return new List<LevelTierSlot>();
			List<LevelTierSlot> tiers = new List<LevelTierSlot>();
			LevelTierSlot newTier;
			foreach(Dictionary<string, object> tier in levelPlayingTierSlots) {
				newTier = new LevelTierSlot((string)tier["levelTierKey"], (int)tier["difficulty"]);
				tiers.Add(newTier);
			}
			return tiers;
		}

		private List<string> DeserializeStringList(string[] stringArray) {
			if (stringArray == null) return new List<string>();
			return new List<string>(stringArray);
		}

		/// <summary>
		/// Follows the same pattern as the tier list, reading "actionKey" and "times" for each
		/// record.
		/// </summary>
		private List<ActionTimesSlot> DeserializeActionTimesSlot(Dictionary<string, object>[] actionTimes) {
			if (actionTimes == null) return new List<ActionTimesSlot>();
			List<ActionTimesSlot> newActionTimes = new List<ActionTimesSlot>();
			ActionTimesSlot newActionTime;
			foreach(Dictionary<string, object> actionTime in actionTimes) {
				newActionTime = new ActionTimesSlot((string)actionTime["actionKey"], (int)actionTime["times"]);
				newActionTimes.Add(newActionTime);
			}
			return newActionTimes;
		}

		
		public int LastLevelPlaying {
			get {
				return slot.analytics.lastLevelPlaying;
			}
			set {
				slot.analytics.lastLevelPlaying = value;
			}
		}

		public int MaxLevelPlaying {
			get {
				return slot.analytics.maxLevelPlaying;
			}
			set {
				slot.analytics.maxLevelPlaying = value;
			}
		}

		public int OverallTierTally {
			get {
				return slot.analytics.overallTierTally;
			}
			set {
				slot.analytics.overallTierTally = value;
			}
		}

		public int ConsecutiveFailCount {
			get {
				return slot.analytics.consecutiveFailCount;
			}
			set {
				slot.analytics.consecutiveFailCount = value;
			}
		}

		public bool FtueFinished {
			get {
				return slot.analytics.ftueFinished;
			}
			set {
				slot.analytics.ftueFinished = value;
			}
		}

		public int FtueNextStep {
			get {
				return slot.analytics.ftueNextStep;
			}
			set {
				slot.analytics.ftueNextStep = value;
			}
		}

		#region Tiers

		/// <summary>
		/// Updates the existing record for the key with the new difficulty, or appends one if none
		/// exists. For example, chapter "c1", progression "p" and level 3 target the key
		/// "c1_p_level_3".
		/// </summary>
		public void SetLevelPlayingTier(string chapter, string progression, int level, int difficulty) {
			string key = GetLevelTierParam(chapter, progression, level);
			LevelTierSlot tier = GetLevelPlayingTierSlot(key);
			if (tier != null) {
				tier.difficulty = difficulty;
			}
			else {
				slot.analytics.levelPlayingTierSlots.Add(new LevelTierSlot(key, difficulty));
			}
		}

		/// <summary>
		/// Returns 0 when no tier was recorded, so callers cannot tell an unset level from one
		/// stored with difficulty 0.
		/// </summary>
		public int GetLevelPlayingTier(string chapter, string progression, int level) {
			string key = GetLevelTierParam(chapter, progression, level);
			LevelTierSlot tier = GetLevelPlayingTierSlot(key);
			if (tier == null)
				return 0;
			return tier.difficulty;
		}

		/// <summary>
		/// Returns the first record whose key matches, or null when the list is null or has no
		/// match.
		/// </summary>
		private LevelTierSlot GetLevelPlayingTierSlot(string key) {
			if (slot.analytics.levelPlayingTierSlots == null)
				return null;
			LevelTierSlot tier;
			for (int i = 0; i < slot.analytics.levelPlayingTierSlots.Count; i++)
			{
				tier = slot.analytics.levelPlayingTierSlots[i];
				if(tier.levelTierKey == key)
				{
					return tier;
				}
			}
			return null;
		}

		/// <summary>
		/// Play and win tiers share this key format but live in separate lists, so the same level
		/// can hold a different difficulty in each.
		/// </summary>
		private string GetLevelTierParam(string chapter, string progression, int level) {
			return chapter + "_" + progression + "_level_" + level;
		}

		/// <summary>
		/// Mirrors SetLevelPlayingTier, but works on the win list.
		/// </summary>
		public void SetLevelWinTier(string chapter, string progression, int level, int difficulty) {
			string key = GetLevelTierParam(chapter, progression, level);
			LevelTierSlot tier = GetLevelWinTierSlot(key);
			if (tier != null) {
				tier.difficulty = difficulty;
			}
			else {
				slot.analytics.levelWinTierSlots.Add(new LevelTierSlot(key, difficulty));
			}
		}

		public int GetLevelWinTier(string chapter, string progression, int level) {
			string key = GetLevelTierParam(chapter, progression, level);
			LevelTierSlot tier = GetLevelWinTierSlot(key);
			if (tier == null)
				return 0;
			return tier.difficulty;
		}

		private LevelTierSlot GetLevelWinTierSlot(string key) {
			if (slot.analytics.levelWinTierSlots == null)
				return null;
			LevelTierSlot tier;
			for (int i = 0; i < slot.analytics.levelWinTierSlots.Count; i++)
			{
				tier = slot.analytics.levelWinTierSlots[i];
				if(tier.levelTierKey == key)
				{
					return tier;
				}
			}
			return null;
		}
		#endregion

		#region StepTiming

		/// <summary>
		/// Appends the key on every call without checking for it first, so repeated calls leave
		/// repeated entries; IsExecutedStepTiming only tests whether the key is present. With
		/// difficulty 2, the earlier example key becomes "c1_p_level_3_tier_2".
		/// </summary>
		public void SetExecutedStepTiming(string chapter, string progression, int level, int difficulty) {
			string key = GetStepTimingParam(chapter, progression, level, difficulty);
			slot.analytics.levelsStepTiming.Add(key);
		}

		/// <summary>
		/// Unlike the tier lookups, this compares plain strings in the list rather than records.
		/// </summary>
		public bool IsExecutedStepTiming(string chapter, string progression, int level, int difficulty) {
			if (slot.analytics.levelsStepTiming == null)
				return false;
			string key = GetStepTimingParam(chapter, progression, level, difficulty);
			for (int i = 0; i < slot.analytics.levelsStepTiming.Count; i++)
			{
				if(slot.analytics.levelsStepTiming[i] == key)
					return true;
			}
			return false;
		}

		private string GetStepTimingParam(string chapter, string progression, int level, int difficulty) {
			return chapter + "_" + progression + "_level_" + level + "_tier_" + difficulty;
		}

		#endregion

		#region FTUE

		/// <summary>
		/// Stores an absolute count, not an increment: to count one more press, a caller reads the
		/// value with the getter, adds one and sets the result.
		/// </summary>
		public void SetFTUELevelButtonTimes(string objectName, int levelNumber, int times) {
			string key = GetFTUELevelButtonParam(objectName, levelNumber);
			ActionTimesSlot actionTimes = GetFTUELevelButtonTimesSlot(key);
			if (actionTimes != null) {
				actionTimes.times = times;
			}
			else {
				slot.analytics.ftueLevelButtonsTimes.Add(new ActionTimesSlot(key, times));
			}
		}

		/// <summary>
		/// Returns 0 for a key that was never set.
		/// </summary>
		public int GetFTUELevelButtonTimes(string objectName, int levelNumber) {
			string key = GetFTUELevelButtonParam(objectName, levelNumber);
			ActionTimesSlot actionTimes = GetFTUELevelButtonTimesSlot(key);
			if (actionTimes != null)
				return actionTimes.times;
			return 0;
		}

		private ActionTimesSlot GetFTUELevelButtonTimesSlot(string key) {
			if (slot.analytics.ftueLevelButtonsTimes == null)
				return null;
			ActionTimesSlot actionTimes;
			for (int i = 0; i < slot.analytics.ftueLevelButtonsTimes.Count; i++)
			{
				actionTimes = slot.analytics.ftueLevelButtonsTimes[i];
				if(actionTimes.actionKey == key)
				{
					return actionTimes;
				}
			}
			return null;
		}

		/// <summary>
		/// The key is objectName, then "_level_", then the number; for example, objectName "play"
		/// and level 5 give "play_level_5".
		/// </summary>
		private string GetFTUELevelButtonParam(string objectName, int levelNumber) {
			return objectName + "_level_" + levelNumber.ToString();
		}

		public void SetFTUEPlayButtonTimes(string objectName, int levelNumber, int times) {
			string key = GetFTUEPlayButtonParam(objectName, levelNumber);
			ActionTimesSlot actionTimes = GetFTUEPlayButtonTimesSlot(key);
			if (actionTimes != null) {
				actionTimes.times = times;
			}
			else {
				slot.analytics.ftuePlayButtonsTimes.Add(new ActionTimesSlot(key, times));
			}
		}

		/// <summary>
		/// Returns 0 for a key that was never set.
		/// </summary>
		public int GetFTUEPlayButtonTimes(string objectName, int levelNumber) {
			string key = GetFTUEPlayButtonParam(objectName, levelNumber);
			ActionTimesSlot actionTimes = GetFTUEPlayButtonTimesSlot(key);
			if (actionTimes != null)
				return actionTimes.times;
			return 0;
		}

		private ActionTimesSlot GetFTUEPlayButtonTimesSlot(string key) {
			if (slot.analytics.ftuePlayButtonsTimes == null)
				return null;
			ActionTimesSlot actionTimes;
			for (int i = 0; i < slot.analytics.ftuePlayButtonsTimes.Count; i++)
			{
				actionTimes = slot.analytics.ftuePlayButtonsTimes[i];
				if(actionTimes.actionKey == key)
				{
					return actionTimes;
				}
			}
			return null;
		}

		/// <summary>
		/// Uses the same format as the level-button key; the two stay separate only because they
		/// are stored in different lists.
		/// </summary>
		private string GetFTUEPlayButtonParam(string objectName, int levelNumber) {
			return objectName + "_level_" + levelNumber.ToString();
		}

		#endregion

	}

}
