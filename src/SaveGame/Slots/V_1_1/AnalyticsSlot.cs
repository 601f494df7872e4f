/*
 * Serializable container of level progress counters, tier and timing lists, and first-run step
 * data. The constructor starts every counter at zero, the flag at false and every list empty, so a
 * new save carries no null collections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace SaveGame.Slots.V_1_1
{
	[System.Serializable]
	public class AnalyticsSlot
	{
		public int lastLevelPlaying;
		public int maxLevelPlaying;
		public int overallTierTally;
		public int consecutiveFailCount;
		/// <summary>
		/// Playing and win tiers are kept in separate lists of the same element type.
		/// </summary>
		public List<LevelTierSlot> levelPlayingTierSlots;
		public List<LevelTierSlot> levelWinTierSlots;
		public List<string> levelsStepTiming;

		public bool ftueFinished;
		public List<ActionTimesSlot> ftueLevelButtonsTimes;
		public List<ActionTimesSlot> ftuePlayButtonsTimes;
		public int ftueNextStep;
		
		public AnalyticsSlot()
		{
			this.lastLevelPlaying = 0;
			this.maxLevelPlaying = 0;
			this.overallTierTally = 0;
			this.consecutiveFailCount = 0;
			this.levelPlayingTierSlots = new List<LevelTierSlot>();
			this.levelWinTierSlots = new List<LevelTierSlot>();
			this.levelsStepTiming = new List<string>();

			this.ftueFinished = false;
			this.ftueLevelButtonsTimes = new List<ActionTimesSlot>();
			this.ftuePlayButtonsTimes = new List<ActionTimesSlot>();
			// Starting at zero.
			this.ftueNextStep = 0;
		}
	}
}
