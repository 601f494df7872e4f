/*
 * Decides whether one event-map level node is open and what it shows, using the save's event
 * progression for the chapter named by the node's grandparent transform. ConfigureButton compares
 * the node's zero-based index with the farthest finished index and the path drawer's period end.
 * CheckLevelData then reads the level's slot to get its stars. On a tap, GotoGame fills the shared
 * blackboard through ConfigureBlackboard, opens the info popup and raises the static event.
 */
using System;
using System.Collections.Generic;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps.Bases.Abstract;
using SaveGame.Slots;
using UnityEngine;

namespace ObnoNex.Maps
{
    /// <summary>
    /// A level of an event map: open up to the level after the farthest one won, within the
    /// event's current date period; its star comes from the event progression.
    /// </summary>
    public class EventLevelButton : AbstractLevelButton
    {
        /// <summary>
        /// Static, so a single subscriber hears every event level; subclasses raise their own event
        /// by overriding RaiseOpenedLevelInfo.
        /// </summary>
        public static event Action<int> OnOpenedLevelInfo;

        private int farthestLevel;

        protected string ChapterName
        {
            // Relies on the hierarchy: the button must sit two levels below the object named after
            // the chapter.
            get { return transform.parent.parent.name; }
        }

        protected AbstractLevelSlot LevelSlot
        {
            // Slots are zero-based, so level 1 reads slot 0; callers treat a null slot as zero
            // stars.
            get { return Singleton<DordaTo>.Instance.memoryCard.eventProgression.GetLevelInfo(ChapterName, "coreMemories", levelNumber - 1); }
        }

        public override void ConfigureButton()
        {
            var progression = Singleton<DordaTo>.Instance.memoryCard.eventProgression;
            // -1 means nothing is finished yet, so index 0 falls into the next-level branch below.
            int farthestLevelFinished = progression.ExistProgression(ChapterName, "coreMemories") ? progression.FarthestLevelFinished(ChapterName, "coreMemories") : -1;
            PathDrawerEvent pathDrawerEvent = Singleton<MapController>.Instance.pathDrawer as PathDrawerEvent;
            // Without an event path drawer, no period limit applies.
            int rangeEnd = pathDrawerEvent != null ? pathDrawerEvent.LevelRangeEnd : int.MaxValue;
            int index = levelNumber - 1;

            // With the farthest index at 4, indices 0-4 open here, index 5 opens below if rangeEnd
            // is 5 or more, and index 6 onward stays locked.
            if (index <= farthestLevelFinished)
            {
                IsUnlocked = true;
                CheckTiers();
            }
            else if (index == farthestLevelFinished + 1 && index <= rangeEnd)
            {
                // After a win on the farthest level the line animation opens it.
                Maps.MapController mapController = Singleton<MapController>.Instance;
                // When returning from a win on the farthest level, the node is left locked for
                // PathDrawerEvent.PrepareLineAnimation to open. With no progression (-1), it opens
                // at once.
                bool animationExpected = mapController.cameFromGameBlackBoardCached && mapController.isWinBlackboardCached && mapController.isFarthestLevelBlackBoardCached;
                if (!animationExpected || farthestLevelFinished == -1)
                {
                    IsUnlocked = true;
                }
                CheckTiers();
            }
            else
            {
                IsUnlocked = false;
            }
        }

        public override void ConfigureBlackboard()
        {
            var progression = Singleton<DordaTo>.Instance.memoryCard.eventProgression;
            farthestLevel = progression.ExistProgression(ChapterName, "coreMemories") ? progression.FarthestLevelFinished(ChapterName, "coreMemories") : -1;

            blackBoard.BlackBoard board = Singleton<blackBoard.BlackBoard>.Instance;
            board.chapterName = ChapterName;
            board.LevelNumber = levelNumber;
            board.LevelNumberToStart = Singleton<MapController>.Instance.pathDrawer.nodeNumberToStart;
            board.Difficulty = (blackBoard.BlackBoard.DifficultEnum)levelDifficulty;
            board.wasAlreadyCompleted = wasAlreadyCompleted;
            // True when this is the level right after the farthest finished one: level 6 when the
            // farthest index is 4.
            board.isFarthestLevel = levelNumber - 2 == farthestLevel;

            Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum(string.Format("Loading event level from LevelDatacontroller: {0}", levelNumber));
            board.Level = LevelDataController.GetAbstractLevel(Singleton<DordaTo>.Instance.gameLevels, ChapterName, levelNumber - 1);
        }

        protected override void CheckTiers()
        {
            CheckLevelData();
        }

        protected override void CheckLevelData()
        {
            AbstractLevelSlot slot = LevelSlot;
            // A missing slot counts as unplayed. The difficulty of event levels is always reset to
            // 0.
            int stars = slot != null ? slot.stars : 0;
            wasAlreadyCompleted = stars > 0;
            levelDifficulty = 0;
            SetNumberOfStars(stars, false);
            ManageMissionTileActivation();
        }

        protected override void GotoGame()
        {
            // Ignores taps while a level is loading and taps on a locked node.
            if (blackBoard.BlackBoard.isLoadingLevel || !isUnlocked)
            {
                return;
            }
            // The blackboard is filled before navigating, and the event is raised only after the
            // popup navigation.
            ConfigureBlackboard();
            WindowViewConfiguration config = new WindowViewConfiguration(new List<object>() { string.Empty, levelNumber, levelDifficulty });
            Singleton<WindowManager>.Instance.NavigateTo(windowIdPopup, config);
            RaiseOpenedLevelInfo();
        }

        protected virtual void RaiseOpenedLevelInfo()
        {
            if (OnOpenedLevelInfo != null) OnOpenedLevelInfo(levelNumber);
        }

        protected override void Activate()
        {
            AbstractLevelSlot slot = LevelSlot;
            // A level that was already won gets DirectActivate, with no activation trigger; an
            // unwon one plays the animated Activate.
            if (slot != null && slot.stars > 0)
            {
                abtractLevelButtonRenderer.DirectActivate();
            }
            else
            {
                abtractLevelButtonRenderer.Activate();
            }
            ManageMissionTileActivation();
        }
    }
}
