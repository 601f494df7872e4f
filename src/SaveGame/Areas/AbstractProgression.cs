/*
 * Declares the contract for level-progression save data, keyed by chapter and progression key.
 * Implementations load it from a planets dictionary, then answer queries and record per-level
 * stars, score and retries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SaveGame.Areas {
    abstract public class AbstractProgression {

        abstract public void Deserialize(Dictionary<string, object> planets);
        abstract public bool ExistProgression(string chapter, string progressionKey);
        /// <summary>
        /// When progressionKey is omitted, callers passing only a chapter query the "coreMemories"
        /// key.
        /// </summary>
        abstract public int FarthestLevelFinished(string chapter, string progressionKey = "coreMemories");
        abstract public bool AddOrUpdateProgression(string chapter, string progressionKey, int levelIndex, int stars, int score);
        abstract public void UpdateLevelRetryCounter(string chapter, string progressionKey, int levelIndex);
        abstract public void ClearAllLevels(string chapter, string progressionKey);
        abstract public int GetNextLevelFromChapter(string chapter);
        abstract public SaveGame.Slots.AbstractLevelSlot GetLevelInfo(string chapter, string progressionKey, int levelIndex);

    }


}
