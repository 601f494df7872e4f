/*
 * Sets up one level button on a planet map from saved progression. The grandparent object's name
 * is the chapter, and levels are 1-based on the button but 0-based in the save. The "coreMemories"
 * track decides whether the level is unlocked or visible and how many stars it shows. Tapping an
 * unlocked button first writes the chosen level into the blackboard and then opens the level-info
 * window. After a game, the blackboard's win flags let the button tell a first completion from a
 * replay.
 */
using System;
using DG.Tweening;
using ElmeNex.Core.Utils;
using SaveGame.Slots;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ObnoNex.Maps.Bases
{
    public class PlanetLevelButton : Abstract.AbstractLevelButton, IPointerClickHandler
    {
        public bool isFirst { get; set; }

        public static event Action<int> OnOpenedLevelInfo;

        [Header("Heroic Lock Settings"), Space(5)]
        public bool isLockedUntilHeroic = false;
        public string heroicProgression;

        /// <summary>
        /// Zero-based index of the last finished level, cached by ConfigureBlackboard.
        /// </summary>
        private int farthestLevel;

        protected override void CheckTiers()
        {
            CheckLevelData();
        }

        protected override void GotoGame()
        {
            // Taps are ignored while a level is loading, so the blackboard is not overwritten
            // during the load.
            if (blackBoard.BlackBoard.isLoadingLevel)
            {
                return;
            }

            ConfigureBlackboard();

            OpenLevelInfo();
        }

        protected override void CheckLevelData()
        {
            var levelOnMemorycard = Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetLevelInfo(transform.parent.parent.name, "coreMemories", levelNumber - 1);
            // With no saved record, stars, difficulty and ribbons stay as they are.
            if (levelOnMemorycard == null)
            {
                return;

            }
            // When returning from a win on this level, the completion flag comes from the
            // blackboard, which ConfigureBlackboard filled before the game. Otherwise the level
            // counts as completed once its stars reach the chapter's top tier.
            if (Singleton<blackBoard.BlackBoard>.Instance.isWin && Singleton<blackBoard.BlackBoard>.Instance.wasAlreadyCompleted && Singleton<blackBoard.BlackBoard>.Instance.LevelNumber == levelNumber)
            {
                wasAlreadyCompleted = true;
            }
            else if (Singleton<blackBoard.BlackBoard>.Instance.isWin && !Singleton<blackBoard.BlackBoard>.Instance.wasAlreadyCompleted && Singleton<blackBoard.BlackBoard>.Instance.LevelNumber == levelNumber)
            {
                wasAlreadyCompleted = false;
            }
            else
            {
                wasAlreadyCompleted = levelOnMemorycard.stars == Core.Json.Levels.LevelDataController.GetChapterMaxTierInt(transform.parent.parent.name);
            }

            // Difficulty follows the star count, capped one below the top tier: with a top tier of
            // 3, 0 stars gives 0, 2 stars give 2, and 3 stars still give 2.
            levelDifficulty = Mathf.Clamp(levelOnMemorycard.stars, 0, Core.Json.Levels.LevelDataController.GetChapterMaxTierInt(transform.parent.parent.name) - 1);

            // Right after a first-time win on this level, the button shows one star fewer than the
            // save holds.
            if (Singleton<blackBoard.BlackBoard>.Instance.isWin && Singleton<blackBoard.BlackBoard>.Instance.LevelNumber == levelNumber && !wasAlreadyCompleted)
            {
                SetNumberOfStars(levelOnMemorycard.stars - 1, false);
            }
            else
            {
                SetNumberOfStars(levelOnMemorycard.stars, false);
            }
            ManageMissionTileActivation();
            ManageHardRibbonActivation();
        }

        public override void ConfigureButton()
        {
            if (!Singleton<DordaTo>.Instance.memoryCard.planetProgression.ExistProgression(transform.parent.parent.name, "coreMemories")) return;

            var pathDrawerPlanet = Singleton<MapController>.Instance.pathDrawer as PathDrawerPlanet;
            if (pathDrawerPlanet == null)
            {
                Debug.LogError("Path drawer is not PlanetPathDrawer or is null.");
                return;
            }
            // Compared as a 0-based index; -1 is handled as no finished level, which unlocks only
            // level 1.
            var farthestLevelFinished = Singleton<DordaTo>.Instance.memoryCard.planetProgression.FarthestLevelFinished(transform.parent.parent.name, "coreMemories");    

            if (farthestLevelFinished == -1 && levelNumber == 1)
            {
                isFirst = true;
                IsUnlocked = true;
                IsActive = true;
            }
            else if (levelNumber - 1 < farthestLevelFinished)
            {
                // Levels up to and including the farthest finished one are unlocked and read their
                // stars.
                IsUnlocked = true;
                CheckTiers();
            }
            else if (levelNumber - 1 == farthestLevelFinished)
            {
                IsUnlocked = true;
                CheckTiers();
            }
            else
            {
                try
                {
                    // Only the level right after the farthest finished one can open: with index 4
                    // finished, level 6 (index 5) qualifies and level 7 stays locked.
                    if (levelNumber - 1 == farthestLevelFinished + 1)
                    {
                        // Coming back from a won game, the next level is set through IsUnlocked
                        // when the farthest level has more than one star and the popup is not the
                        // simple one. If not, it is unlocked without animation, unless the
                        // blackboard marks the played level as the farthest, in which case it is
                        // left as it is. In every other case it is unlocked without animation.
                        if (Singleton<blackBoard.BlackBoard>.Instance.cameFromGame && Singleton<blackBoard.BlackBoard>.Instance.isWin)
                        {
                            if (Singleton<blackBoard.BlackBoard>.Instance.isWin)
                            {
                                if (Singleton<DordaTo>.Instance.memoryCard.planetProgression.GetLevelInfo(transform.parent.parent.name, "coreMemories", farthestLevelFinished).stars > 1 && windowIdPopup != WindowId.LevelInfoPopup_simple)
                                {
                                    IsUnlocked = true;
                                }
                                else if (!Singleton<blackBoard.BlackBoard>.Instance.isFarthestLevel)
                                {
                                    SetUnlockedWithoutAnimation();
                                }
                            }
                        }
                        else
                        {
                            SetUnlockedWithoutAnimation();
                        }
                    }
                    else
                    {
                        IsUnlocked = false;
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }

                // Levels past the next heroic level are hidden while the next playable index is
                // still below LastHeroicLevel.
                if (levelNumber > pathDrawerPlanet.NextHeroicLevel && farthestLevelFinished + 1 < pathDrawerPlanet.LastHeroicLevel)
                {
                    IsVisible = false;
                }
            }
        }

        public override void ConfigureBlackboard()
        {
            farthestLevel = Singleton<DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(transform.parent.parent.name, "coreMemories");

            Singleton<blackBoard.BlackBoard>.Instance.chapterName = transform.parent.parent.name;

            Singleton<blackBoard.BlackBoard>.Instance.LevelNumber = levelNumber;

            Singleton<blackBoard.BlackBoard>.Instance.LevelNumberToStart = Singleton<MapController>.Instance.pathDrawer.nodeNumberToStart;

            // The stored difficulty int is cast straight to the blackboard enum, so both orderings
            // must match.
            Singleton<blackBoard.BlackBoard>.Instance.Difficulty = (blackBoard.BlackBoard.DifficultEnum)levelDifficulty;

            Singleton<blackBoard.BlackBoard>.Instance.wasAlreadyCompleted = wasAlreadyCompleted;

            // True when this level's index is one past the farthest finished, which makes it the
            // first unfinished level: with farthest 4, level 6 gives 6 - 2 == 4.
            Singleton<blackBoard.BlackBoard>.Instance.isFarthestLevel = levelNumber - 2 == farthestLevel;

            Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum(string.Format("Loading core level from LevelDatacontroller: {0}", levelNumber));
            Singleton<blackBoard.BlackBoard>.Instance.Level = Core.Json.Levels.LevelDataController.GetAbstractLevel(Singleton<DordaTo>.Instance.gameLevels, transform.parent.parent.name, levelNumber - 1);
        }

        private void OpenLevelInfo()
        {
            if (isUnlocked)
            {
                // The window receives an empty string, the level number and the difficulty, in
                // that order.
                WindowViewConfiguration config = new WindowViewConfiguration(new System.Collections.Generic.List<object>() {string.Empty,levelNumber,levelDifficulty});

                Singleton<WindowManager>.Instance.NavigateTo(windowIdPopup, config);

                // Listeners are told only after navigation has been requested, and only for
                // unlocked buttons.
                if (OnOpenedLevelInfo != null) OnOpenedLevelInfo(levelNumber);
            }
        }

        protected override void Activate()
        {

            var levelOnMemorycard = Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetLevelInfo(transform.parent.parent.name, "coreMemories", levelNumber - 1);

            // Levels with at least one saved star activate directly; all others go through the
            // renderer's Activate.
            if (levelOnMemorycard != null && levelOnMemorycard.stars > 0)
            {
                abtractLevelButtonRenderer.DirectActivate();
            }
            else
            {
                abtractLevelButtonRenderer.Activate();
            }

            ManageHardRibbonActivation();
            ManageMissionTileActivation();
        }
    }
}
