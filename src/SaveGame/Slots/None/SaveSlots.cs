/*
 * Plain serializable records for saved game state: a user's age and adult flag, named progressions
 * that hold level records, reward inboxes tagged with a location string, and analytics counters
 * with tier, timing and first-run button lists. The parameterless constructors create every list,
 * and the string-taking constructors chain to them, so a newly built instance starts with empty
 * lists rather than null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ObnoNex.RewardsSystem;

namespace SaveGame.Slots.None
{
    [System.Serializable]
    public class UserSlot
    {
        public int age;
        public bool isAdult;
        
        public UserSlot()
        {
            age = 0;
            isAdult = false;
        }
    }
    
    [System.Serializable]
    public class ProgressionSlot
    {
        public string name;
        public bool isLocked;
        public List<LevelSlot> levels;
        
        public ProgressionSlot()
        {
            levels = new List<LevelSlot>();
        }

        /// <summary>
        /// Chaining to this() creates the levels list before the name is set.
        /// </summary>
        public ProgressionSlot(string name) : this()
        {
            this.name = name;
        }

        /// <summary>
        /// Gives the index of the last entry in levels: three entries give 2, and an empty list
        /// gives -1.
        /// </summary>
        public int farthestLevelFinished
        {
            get
            {
                return levels.Count - 1;
            }
        }
    }

    [System.Serializable]
    public class InboxSlot
    {
        public string location;
        public List<Reward> rewards;

        public InboxSlot()
        {
            rewards = new List<Reward>();
        }

        /// <summary>
        /// Chains to this() so rewards exists before location is assigned.
        /// </summary>
        public InboxSlot(string location) : this()
        {
            this.location = location;
        }
    }

    [System.Serializable]
    public class AnalyticsSlot
    {
        public int lastLevelPlaying;
        public int maxLevelPlaying;

        public int overallTierTally;
        public int consecutiveFailCount;
        
        public List<LevelTierSlot> levelPlayingTierSlots;
        public List<LevelTierSlot> levelWinTierSlots;
        public List<string> levelsStepTiming;

        public bool ftueFinished;
        public List<ActionTimesSlot> ftueLevelButtonsTimes;
        public List<ActionTimesSlot> ftuePlayButtonsTimes;

        public int ftueNextStep;
        
        /// <summary>
        /// Every counter and ftueNextStep start at zero and every list starts empty.
        /// </summary>
        public AnalyticsSlot()
        {
            lastLevelPlaying = 0;
            maxLevelPlaying = 0;
            overallTierTally = 0;
            consecutiveFailCount = 0;

            levelPlayingTierSlots = new List<LevelTierSlot>();
            levelWinTierSlots = new List<LevelTierSlot>();
            levelsStepTiming = new List<string>();
            ftueFinished = false;
            ftueLevelButtonsTimes = new List<ActionTimesSlot>();
            ftuePlayButtonsTimes = new List<ActionTimesSlot>();
            ftueNextStep = 0;
        }
    }
}
