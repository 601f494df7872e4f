/*
 * Keeps, inside the shared save slot, per-chapter lists of named progressions, each with a lock
 * flag, per-level stars and score, and gate timestamps. The constructor fills the slot from a
 * parsed JSON dictionary through Deserialize. Later calls find an entry by chapter key and name
 * with a linear scan; writes and IsLockedProgression create missing entries first. Level, star and
 * gate helpers dereference the looked-up entry, so the entry must already exist. Gate timers
 * compare stored times against UnbiasedTime's current time, and the static OnUpdatedProgression
 * event is raised after successful level writes.
 */
using System.Collections.Generic;
using SaveGame.Slots.V_1_1;
using System;
using System.Linq;
using Core.Json.Levels;
using ObnoNex.Utils;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;

namespace SaveGame.Areas.V_1_1
{
    public class Progression
    {
        /// <summary>
        /// All state lives in slot.progression, a dictionary from chapter key to a list of
        /// ProgressionSlot; this class keeps nothing else.
        /// </summary>
        private SWSlot_V_1_1 slot;

        /// <summary>
        /// Static, so updates from any instance notify the same subscribers; every raise checks for
        /// null first.
        /// </summary>
        public static Action OnUpdatedProgression;

        /// <summary>
        /// A null jsonDict loads nothing, but a non-null one must contain a "progression" key,
        /// since the Dictionary indexer throws KeyNotFoundException when the key is absent.
        /// </summary>
        public Progression(SWSlot_V_1_1 slot, Dictionary<string, object> jsonDict)
        {
            this.slot = slot;

            if (jsonDict == null || (jsonDict["progression"] as Dictionary<string, object>).Count == 0) { return; }

            Deserialize(jsonDict["progression"] as Dictionary<string, object>);
        }

        /// <summary>
        /// Builds the message by prefixing sender, so "GetLevelInfo" yields "GetLevelInfo:
        /// Progression is not ready".
        /// </summary>
        private void Error(string sender)
        {
            throw new ArgumentException(sender + ": Progression is not ready");
        }

        /// <summary>
        /// Expects each chapter key to map to an array of Dictionary&lt;string, object&gt;;
        /// slot.progression.Add throws ArgumentException if the chapter already exists, so this
        /// runs once per chapter on a fresh slot.
        /// </summary>
        public void Deserialize(Dictionary<string, object> planets)
        {
            ProgressionSlot progression;
            LevelSlot level;
            GateWithSkipSlot gate;
            string key;
            //desrealiza o array "planets"
            foreach (KeyValuePair<string, object> c in planets)
            {
                slot.progression.Add(c.Key, new List<ProgressionSlot>());
                //desserealiza cada (name, isLocked, levels)
                foreach (Dictionary<string, object> p in c.Value as Dictionary<string, object>[])
                {
                    key = p.TryGetValue<string>("name", string.Empty);
                    //se existir o campo name, adicione ele ao array de progressions
                    if (key != string.Empty)
                    {
                        progression = new ProgressionSlot(key);

                        // A missing isLocked defaults to locked.
                        progression.isLocked = p.TryGetValue<bool>("isLocked", true);

                        // Only an exact Dictionary<string, object>[] is read, and "levels" must be
                        // present because it is read with the indexer, unlike "gatesWithSkip",
                        // which is checked with ContainsKey first.
                        if (p["levels"].GetType() == typeof(Dictionary<string, Object>[]))
                        {
                            foreach (Dictionary<string, object> l in p["levels"] as Dictionary<string, object>[])
                            {
                                // Levels are appended in array order, so the list index is the
                                // level index used by every other method.
                                level = new LevelSlot();
                                level.score = l.TryGetValue<int>("score", 0);
                                level.stars = l.TryGetValue<int>("stars", 0);
                                progression.levels.Add(level);
                            }
                        }

                        if (p.ContainsKey("gatesWithSkip") && p["gatesWithSkip"].GetType() == typeof(Dictionary<string, Object>[]))
                        {
                            foreach (Dictionary<string, object> g in p["gatesWithSkip"] as Dictionary<string, object>[])
                            {
                                gate = new GateWithSkipSlot();
                                gate.levelIndex = g.TryGetValue<int>("levelIndex", 0);
                                // A gate without a stored time gets the current time, so its
                                // remaining wait in GetSecondsToRefillLives comes out at or near
                                // zero.
                                gate.time = g.TryGetValue<DateTime>("time", UnbiasedTime.Instance.Now());
                                progression.gatesWithSkip.Add(gate);
                            }
                        }

                        // Lookups take the first name match, so with duplicate names only the
                        // first entry in JSON order is reachable.
                        slot.progression[c.Key].Add(progression);
                    }
                }
            }
        }

        public string[] GetProgressionNames()
        {
            return slot.progression.Keys.ToArray();
        }

        /// <summary>
        /// Creates the entry when missing before setting the flag; the result is true on every
        /// path.
        /// </summary>
        public bool LockProgression(string chapter, string progressionKey, bool isLocked)
        { //updates the lock/unlock from a especific progression
            //check if exists progression, create a new one
            if (!ExistProgression(chapter, progressionKey))
            {
                AddProgression(chapter, progressionKey);
            }
            //update lock
            GetProgression(chapter, progressionKey).isLocked = isLocked;

            return true;
        }
        /// <summary>
        /// Reading has a side effect: a missing entry is created, and the lock state of that new
        /// ProgressionSlot is returned.
        /// </summary>
        public bool IsLockedProgression(string chapter, string progressionKey)
        {
            //check if exists progression, create a new one
            if (!ExistProgression(chapter, progressionKey))
            {
                AddProgression(chapter, progressionKey);
            }
            //return lock
            return GetProgression(chapter, progressionKey).isLocked;
        }
        /// <summary>
        /// Does not create anything; -1 tells callers the entry is absent.
        /// </summary>
        public int FarthestLevelFinished(string chapter, string progressionKey)
        {
            //returns -1 if progression doesn't exist
            if (ExistProgression(chapter, progressionKey))
            {
                return GetProgression(chapter, progressionKey).farthestLevelFinished;
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// Returns true only when a new entry is appended; OnUpdatedProgression is raised only on
        /// the path where the entry already existed and false is returned.
        /// </summary>
        public bool AddProgression(string chapter, string progressionKey)
        {
            //add chapter if no exists
            if (!slot.progression.ContainsKey(chapter))
            {
                slot.progression.Add(chapter, new List<ProgressionSlot>());
            }

            //add progression in chapter if no exists
            if (!ExistProgression(chapter, progressionKey))
            {
                slot.progression[chapter].Add(new ProgressionSlot(progressionKey));
                return true;
            }

            if (OnUpdatedProgression != null)
            {
                OnUpdatedProgression();
            }

            return false;
        }


        /// <summary>
        /// Name comparison uses string ==, which is ordinal and case-sensitive.
        /// </summary>
        public bool ExistProgression(string chapter, string progressionKey)
        {
            //returns false if not exist such chapter
            if (!slot.progression.ContainsKey(chapter))
            {
                return false;
            }

            //returns false in case of exist chapter and not exist progression
            for (int i = 0; i < slot.progression[chapter].Count; i++)
            {
                if (slot.progression[chapter][i].name == progressionKey)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null when the chapter or the name is missing.
        /// </summary>
        private ProgressionSlot GetProgression(string chapter, string progressionKey)
        {
            //returns null if not exist such chapter
            if (slot.progression.ContainsKey(chapter))
            {

                //returns null in case of exist chapter and not exist progression
                for (int i = 0; i < slot.progression[chapter].Count; i++)
                {
                    if (slot.progression[chapter][i].name == progressionKey)
                    {
                        return slot.progression[chapter][i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the leading digit of each gate string and returns the first index whose digit
        /// exceeds order, e.g. {"1a","3b","5c"} with order 2 gives 1; -1 if none. A non-digit first
        /// character makes int.Parse throw FormatException.
        /// </summary>
        private int GetIndexGateFromOrder(string[] gates, int order)
        {
            for (int i = 0; i < gates.Length; i++)
            {
                if (int.Parse(gates[i][0].ToString()) > order)
                {
                    return i;
                }
            }
        
            return -1;
        }

        /// <summary>
        /// Strict &gt; keeps the earliest gate on ties, so {"2x","5y","5z"} gives 1; an empty array
        /// gives 0.
        /// </summary>
        private int GetLastIndexGate(string[] gates)
        {
            int aux = 0;
            int level = -1;
            for (int i = 0; i < gates.Length; i++)
            {
                if (int.Parse(gates[i][0].ToString()) > level)
                {
                    level = int.Parse(gates[i][0].ToString());
                    aux = i;
                }
            }

            return aux;
        }

        /// <summary>
        /// Works from the "coreMemories" progression only; difficulty is always 0 on return, and 0
        /// is returned when that progression does not exist.
        /// </summary>
        public int GetNextLevelFromChapter(string chapter, out bool isHeroic, out int difficulty)
        {
            isHeroic = false;
            difficulty = 0;
            LevelsData levels = DordaTo.Instance.gameLevels;
            var farthestLevelFinished = FarthestLevelFinished(chapter, "coreMemories");

            if (farthestLevelFinished == -1)
            {
                return 0;
            }

            PlanetLevel planetLevel = LevelDataController.GetPlanetLevel(levels, chapter, farthestLevelFinished);
            // levelCount is the chapter's node count from configuration, while planetLevel maps
            // the stored farthest index through the level data.
            int levelCount = DordaTo.Instance.configuration.progression.GetNodeCount(chapter);

            // With levelCount 10 and a planetLevel index of 9, 9 + 1 >= 10, so the farthest
            // finished index is returned again.
            if (planetLevel.index + 1 >= levelCount)
            { //player already won all from this chapter normal levels, return farthest level index
                return farthestLevelFinished;
            }

            PlanetLevel nextPlanetLevel = LevelDataController.GetPlanetLevel(levels, chapter, planetLevel.index + 1);
            // The next level counts as heroic when the level data marks it blocked.
            if (nextPlanetLevel.isBlocked)
            {
                isHeroic = true;
            }

            return nextPlanetLevel.index;
        }

        /// <summary>
        /// Scans indexes below maxlevelIndex in "coreMemories" for the first level with exactly one
        /// star; with stars [3,2,1,3] and maxlevelIndex 4 the result is 2, and with no match
        /// maxlevelIndex itself is returned.
        /// </summary>
        public int GetFirstExpertLevel(string chapter, int maxlevelIndex)
        {
            for (int i = 0; i < maxlevelIndex; i++)
            {
                LevelSlot levelInfo = GetLevelInfo(chapter, "coreMemories", i);
                if (levelInfo.stars == 1)
                {
                    return i;
                }
            }

            return maxlevelIndex;
        }
        public int GetStarsAchievedUntilFarthestLevel(string chapter, string progression)
        {
            // The farthest index comes from the progression key passed in, read through
            // DordaTo.Instance.memoryCard.planetProgression, but stars are summed from
            // "coreMemories"; a result of -1 skips the loop and gives 0.
            var farthestLevelIndex = DordaTo.Instance.memoryCard.planetProgression.FarthestLevelFinished(chapter, progression);
            var stars = GetStarsAchievedUntilLevel(chapter, "coreMemories", farthestLevelIndex);
            return stars;
        }

        public int GetStarsAchievedUntilLevel(string chapter, string progressionKey, int farthestLevelIndex)
        {
            LevelSlot levelInfo;
            var stars = 0;

            // The bound is inclusive: stars [3,2,1] with index 1 sum to 5. Every index up to it
            // needs a stored LevelSlot.
            for (int i = 0; i <= farthestLevelIndex; i++)
            {
                levelInfo = GetLevelInfo(chapter, progressionKey, i);
                stars += levelInfo.stars;
            }

            return stars;
        }

        //get level infos from chapter (planet) and progression (level kind)
        public LevelSlot GetLevelInfo(string chapter, string progressionKey, int levelIndex)
        {
            // Returns null when levelIndex is at or past the stored count.
            var progression = GetProgression(chapter, progressionKey);

            if (progression.levels.Count > levelIndex)
            {
                return progression.levels[levelIndex];
            }

            return null;
        }

        public void ClearAllLevels(string chapter, string progressionKey)
        {

        }

        public bool AddOrUpdateProgression(string chapter, string progressionKey, int levelIndex, int stars, int score)
        {
            //check if exists progression, create a new one
            if (!ExistProgression(chapter, progressionKey))
            {
                AddProgression(chapter, progressionKey);
            }

            var progression = GetProgression(chapter, progressionKey);

            // Levels fill contiguously: with three stored levels, index 3 appends, index 1
            // overwrites regardless of the old values, and index 5 returns false without raising
            // the event.
            if (progression.levels.Count == levelIndex)
            {
                var level = new LevelSlot() { stars = stars, score = score };
                progression.levels.Add(level);
            }
            else if (progression.levels.Count > levelIndex)
            {
                progression.levels[levelIndex].stars = stars;
                progression.levels[levelIndex].score = score;
            }
            else
            {
                return false;
            }

            // Raised only after a successful append or overwrite.
            if (OnUpdatedProgression != null)
            {
                OnUpdatedProgression();
            }

            return true;
        }


        #region Time control
        public string PrintTimeSkip(string chapter, string progressionKey, int levelIndex)
        {
            DateTime time = UnbiasedTime.Instance.Now();

            // Returns empty when no gate exists at levelIndex; otherwise time holds that gate's
            // stored timestamp.
            if (!ExistTimeForAGate(chapter, progressionKey, levelIndex, out time)) { return string.Empty; }

            int secondsLeftToRefill = GetSecondsToRefillLives(time);

            string strLifeTime = string.Empty;
            secondsLeftToRefill = GetSecondsToRefillLives(time);

            // Formats the remaining wait as minutes and seconds, e.g. 125 seconds gives "02m 05s";
            // TimeSpan.Minutes drops whole hours, so 3725 seconds also shows "02m 05s".
            if (secondsLeftToRefill <= 0)
            {
                strLifeTime = "00m 00s";
            }
            else
            {
                TimeSpan ts = new TimeSpan(0, 0, secondsLeftToRefill);
                // The "00m" and "00s" custom formats pad to two digits and copy the letter as a
                // literal.
                strLifeTime = ts.Minutes.ToString("00m") + " " + ts.Seconds.ToString("00s");
            }

            return strLifeTime;
        }

        public int GetSecondsToRefillLives(DateTime time)
        {
            // Positive means the stored time is still ahead of now.
            double timeToWaitNextHeart = (time - UnbiasedTime.Instance.Now()).TotalSeconds;

            // A gap larger than int.MaxValue seconds is capped to 1800 so Convert.ToInt32 cannot
            // overflow.
            if (timeToWaitNextHeart > int.MaxValue) { return 1800; }

            if (timeToWaitNextHeart <= 0) { return 0; }

            // Convert.ToInt32 rounds to the nearest integer, so 90.6 seconds gives 91.
            return Convert.ToInt32(timeToWaitNextHeart);
        }

        public bool ExistTimeForAGate(string chapter, string progressionKey, int levelIndex, out DateTime time)
        {
            // When no gate matches, time is left at the current time.
            time = UnbiasedTime.Instance.Now();
            var progression = GetProgression(chapter, progressionKey);
            // The first gate with a matching levelIndex wins; the progression must exist.
            for (int counter = progression.gatesWithSkip.Count, k = 0; k < counter; k++)
            {
                if (progression.gatesWithSkip[k].levelIndex == levelIndex)
                {
                    time = progression.gatesWithSkip[k].time;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// False when the chapter or name is missing or the list of gates is empty.
        /// </summary>
        public bool HasGates(string chapter, string progressionKey)
        {
            //returns false if not exist such chapter
            if (slot.progression.ContainsKey(chapter))
            {
                ProgressionSlot progression = GetProgression(chapter, progressionKey);

                if (progression != null && progression.gatesWithSkip.Count > 0) { return true; }

                return false;
            }

            return false;
        }

        public void GetGatesFromChapter(string chapter, string progressionKey, ref List<GateWithSkipSlot> gates)
        {
            // Starts at null, which is kept when the chapter is missing; otherwise the
            // progression's own list is handed out, so changes to it edit the slot directly.
            gates = null;
            //gates stay null if not exist such chapter
            if (slot.progression.ContainsKey(chapter))
            {
                ProgressionSlot progression = GetProgression(chapter, progressionKey);
                gates = progression.gatesWithSkip;
            }
        }

        public void RemoveGate(string chapter, string progressionKey, int levelIndex)
        {
            ProgressionSlot progression = GetProgression(chapter, progressionKey);

            // counter is cached before the loop, so the break after RemoveAt is required;
            // otherwise the loop would index past the shortened list. Only the first gate with
            // that levelIndex is removed.
            for (int counter = progression.gatesWithSkip.Count, k = 0; k < counter; k++)
            {
                if (progression.gatesWithSkip[k].levelIndex == levelIndex)
                {
                    progression.gatesWithSkip.RemoveAt(k);
                    break;
                }
            }
        }
        #endregion
    }
}
