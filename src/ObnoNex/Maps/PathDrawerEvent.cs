using System;
using System.Collections.Generic;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps.Bases.Abstract;
using UnityEngine;

namespace ObnoNex.Maps
{
    /// <summary>
    /// The path of an event chapter. Levels open one after the other as they are won, but only as
    /// far as the event's current date period allows (the levels of later periods wait); the
    /// progression itself (its resets to the last checkpoint or after the pass expires) belongs to
    /// the save game's event progression.
    /// </summary>
    public class PathDrawerEvent : AbstractPathDrawer
    {
        #region MEMBERS
        private int farthestLevelFinished = -1;
        private int levelRangeEnd = int.MaxValue;
        #endregion

        #region PROPERTIES
        public override int FarthestLevelFinished
        {
            get { return farthestLevelFinished; }
        }

        /// <summary>
        /// The zero-based index of the last level open in the current date period.
        /// </summary>
        public int LevelRangeEnd
        {
            get { return Mathf.Min(levelRangeEnd, Mathf.Max(0, LevelCount - 1)); }
        }

        /// <summary>
        /// The number of the last level the player can reach now.
        /// </summary>
        public int LastLevel
        {
            get { return LevelRangeEnd + 1; }
        }

        public EventChapter Chapter
        {
            get { return LevelDataController.GetAbstractChapter(name) as EventChapter; }
        }
        #endregion

        #region PROTECTED methods
        protected override WindowId GetPopupId(AbstractLevelButton button)
        {
            return WindowId.EventLevelInfoPopup;
        }

        protected override void UpdateProgressionData()
        {
            DordaTo dordaTo = Singleton<DordaTo>.Instance;
            farthestLevelFinished = dordaTo.memoryCard.eventProgression.ExistProgression(name, "coreMemories")
                ? dordaTo.memoryCard.eventProgression.FarthestLevelFinished(name, "coreMemories")
                : -1;

            levelRangeEnd = int.MaxValue;
            EventChapter chapter = Chapter;
            if (chapter != null && chapter.dateAndLevels != null && chapter.dateAndLevels.Count > 0)
            {
                List<int> range = chapter.GetCurrentLevelRangeByDate(UnbiasedTime.Instance.Now());
                if (range != null && range.Count > 1)
                {
                    levelRangeEnd = range[1];
                }
            }
        }

        protected override void PrepareLineAnimation()
        {
            farthestLevelFinished = Singleton<DordaTo>.Instance.memoryCard.eventProgression.FarthestLevelFinished(name, "coreMemories");
            int nextIndex = farthestLevelFinished + 1;
            AbstractLevelButton next = GetAbstractLevelButtonFromLevelIndex(nextIndex);
            if (next != null && !next.IsUnlocked && nextIndex <= LevelRangeEnd)
            {
                next.IsUnlocked = true;
            }
        }
        #endregion
    }
}
