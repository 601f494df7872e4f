using System.Collections.Generic;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps.Bases;
using ObnoNex.Maps.Bases.Abstract;
using UnityEngine;

namespace ObnoNex.Maps
{
    /// <summary>
    /// The path of a planet chapter. Levels open one after the other as they are won, up to the
    /// farthest level won plus one; a heroic level (a level marked blocked in the level data) is a
    /// gate that holds the way until it is opened with memory discs or gems. Level numbers here are
    /// one-based, like the buttons' names.
    /// </summary>
    public class PathDrawerPlanet : AbstractPathDrawer
    {
        #region MEMBERS
        private readonly List<int> heroicLevelIndexes = new List<int>();
        private int farthestLevelFinished = -1;
        #endregion

        #region PROPERTIES
        public override int FarthestLevelFinished
        {
            get { return farthestLevelFinished; }
        }

        /// <summary>
        /// The number of the map's last level.
        /// </summary>
        public int LastLevel
        {
            get
            {
                object gameLevels = Singleton<DordaTo>.Instance.gameLevels;
                return gameLevels == null ? LevelCount : Mathf.Max(LevelCount, LevelDataController.GetCoreLevelsCount(gameLevels, name));
            }
        }

        /// <summary>
        /// The number of the highest open level (0 when none is).
        /// </summary>
        public int MaxUnlockedLevel
        {
            get
            {
                int max = 0;
                foreach (AbstractLevelButton button in levelButtons)
                {
                    if (button.IsUnlocked && button.levelNumber > max)
                    {
                        max = button.levelNumber;
                    }
                }
                return max;
            }
        }

        /// <summary>
        /// The number of the first heroic level not won yet (0 when every gate is behind).
        /// </summary>
        public int NextHeroicLevel
        {
            get
            {
                foreach (int index in heroicLevelIndexes)
                {
                    if (index > farthestLevelFinished)
                    {
                        return index + 1;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// The number of the map's last heroic level (0 when it has none).
        /// </summary>
        public int LastHeroicLevel
        {
            get { return heroicLevelIndexes.Count > 0 ? heroicLevelIndexes[heroicLevelIndexes.Count - 1] + 1 : 0; }
        }

        public HeroicLevelButton NextHeroicLevelButton
        {
            get
            {
                int next = NextHeroicLevel;
                return next > 0 ? GetAbstractLevelButtonFromLevelIndex(next - 1) as HeroicLevelButton : null;
            }
        }

        #endregion

        #region PUBLIC methods
        /// <summary>
        /// The index of the last heroic level before levelIndex, or -1 when there is none.
        /// </summary>
        public int GetPreviousHeroicIndex(int levelIndex)
        {
            int previous = -1;
            foreach (int index in heroicLevelIndexes)
            {
                if (index < levelIndex)
                {
                    previous = index;
                }
            }
            return previous;
        }

        public bool IsHeroicLevelIndex(int levelIndex)
        {
            return heroicLevelIndexes.Contains(levelIndex);
        }
        #endregion

        #region PROTECTED methods
        protected override void UpdateProgressionData()
        {
            DordaTo dordaTo = Singleton<DordaTo>.Instance;
            farthestLevelFinished = dordaTo.memoryCard.planetProgression.ExistProgression(name, "coreMemories")
                ? dordaTo.memoryCard.planetProgression.FarthestLevelFinished(name, "coreMemories")
                : -1;

            heroicLevelIndexes.Clear();
            int count = LastLevel;
            for (int i = 0; i < count; i++)
            {
                AbstractLevelButton button = GetAbstractLevelButtonFromLevelIndex(i);
                if (button is HeroicLevelButton || (dordaTo.gameLevels != null && LevelDataController.IsPlanetLevelBlocked(dordaTo.gameLevels, name, i)))
                {
                    heroicLevelIndexes.Add(i);
                }
            }
        }

        /// <summary>
        /// A heroic level the map shows with a plain level button still holds: not won and not
        /// bought, it stays closed.
        /// </summary>
        protected override void AfterButtonsConfigured()
        {
            foreach (int index in heroicLevelIndexes)
            {
                AbstractLevelButton button = GetAbstractLevelButtonFromLevelIndex(index);
                if (button == null || button is HeroicLevelButton || index <= farthestLevelFinished)
                {
                    continue;
                }
                if (button.IsUnlocked && !HeroicLevelButton.IsSoftGateOpened(name, index + 1))
                {
                    button.IsUnlocked = false;
                }
            }
        }

        /// <summary>
        /// The level after the farthest one won opens, unless it is a gate still closed.
        /// </summary>
        protected override void PrepareLineAnimation()
        {
            farthestLevelFinished = Singleton<DordaTo>.Instance.memoryCard.planetProgression.FarthestLevelFinished(name, "coreMemories");
            AbstractLevelButton next = GetAbstractLevelButtonFromLevelIndex(farthestLevelFinished + 1);
            if (next == null || next.IsUnlocked)
            {
                return;
            }
            if (IsHeroicLevelIndex(farthestLevelFinished + 1) && !HeroicLevelButton.IsSoftGateOpened(name, farthestLevelFinished + 2))
            {
                return;
            }
            next.IsVisible = true;
            next.IsUnlocked = true;
        }
        #endregion
    }
}
