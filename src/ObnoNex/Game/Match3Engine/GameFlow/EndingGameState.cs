/*
 * Runs the winning end of a match-3 level as one state of the game-flow state machine. Entering it
 * subscribes to the board's free-fall-finished event, then either waits a set delay and finishes
 * the win directly, or runs any registered pre-free-fall actions and asks the board logic to start
 * free fall once all of them report done. When free fall ends, the win is recorded: stars and
 * score are saved for planet or event levels, tier rewards go to the inbox unless the level was
 * already maxed, the consumed life is undone and the board may be hidden. OverrideStars and
 * DisableFreeFall only take effect if called before the step that reads their flags, and Exit
 * unsubscribes and stops the owner's coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using static ElmeNex.StatesMachine.FSM;
using ObnoNex.AppManager;
using ObnoNex.Audio;
using ObnoNex.blackBoard;
using Core.Json.Levels;
using ObnoNex.RewardsSystem;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.GameFlow
{
    [System.Serializable]
    public class EndingGameState : FSMState
    {
        /// <summary>
        /// Set in Init from the machine's owner, and every coroutine here runs on it. The owner
        /// must therefore be a GameFlowLogic, or Enter fails on a null reference.
        /// </summary>
        private GameFlowLogic myOwner;
        /// <summary>
        /// Callbacks registered through AddActionBeforeFreeFall. Each returns true when it is
        /// already done at launch.
        /// </summary>
        private List<GameFlowLogic.GameFlowAction> actionsBeforeFreeFall;
        /// <summary>
        /// Works as a count of pending actions rather than a flag per action. Each added action
        /// appends one false and each finish removes one, so free fall starts when the list
        /// empties. Its entries do not stay aligned with the action list.
        /// </summary>
        private List<bool> actionsBeforeFreeFallFinished;
        /// <summary>
        /// When set, the saved star count is newStars instead of the computed one. The
        /// already-complete check still uses the computed value.
        /// </summary>
        private bool overrideStars = false;
        private int newStars = 0;
        /// <summary>
        /// Read only in Enter, so DisableFreeFall(float) must be called before the state is entered
        /// for free fall to be skipped.
        /// </summary>
        private bool disableFreeFall = false;
        private float delayedTimeforFreeFallDisabled = 0.0f;

        public List<GameFlowLogic.GameFlowAction> ActionsBeforeFreeFall
        {
            get
            {
                if (actionsBeforeFreeFall == null)
                    actionsBeforeFreeFall = new List<GameFlowLogic.GameFlowAction>();

                return actionsBeforeFreeFall;
            }
        }

        public List<bool> ActionsBeforeFreeFallFinished
        {
            get
            {
                if (actionsBeforeFreeFallFinished == null)
                    actionsBeforeFreeFallFinished = new List<bool>();

                return actionsBeforeFreeFallFinished;
            }
        }

        public override void Init()
        {
            base.Init();
            myOwner = owner as GameFlowLogic;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            // Subscribed before either coroutine starts, so the win handler is attached by the
            // time free fall is requested. OnDestroy removes it again.
            Match3Logic.OnFreeFallFinished += HandleOnFreeFallFinished;
            if (disableFreeFall)
            {
                myOwner.StartCoroutine(DisableFreeFall());
            }
            else
            {
                myOwner.StartCoroutine(BeforeFreeFall());
            }
        }

        public override void Exit(FSMState _nextState)
        {
            base.Exit(_nextState);
            // Cleanup is shared with OnDestroy, so both leaving the state and destroying it drop
            // the event handler.
            OnDestroy();
        }

        public override void OnDestroy()
        {
            Match3Logic.OnFreeFallFinished -= HandleOnFreeFallFinished;
            // StopAllCoroutines acts on the whole owner MonoBehaviour, so it also ends coroutines
            // the owner started outside this state.
            myOwner.StopAllCoroutines();
            base.OnDestroy();
        }

        public void OverrideStars(int stars)
        {
            overrideStars = true;
            newStars = stars;
        }

        public void DisableFreeFall(float delayedTime)
        {
            disableFreeFall = true;
            delayedTimeforFreeFallDisabled = delayedTime;
        }

        private IEnumerator DisableFreeFall()
        {
            yield return new WaitForSeconds(delayedTimeforFreeFallDisabled);
            // No free fall runs on this path, so the win is saved here directly. Only then is the
            // UI told that the game is won and free fall is over.
            HandleOnFreeFallFinished();
            Singleton<SWGame>.Instance.UI.HandleOnWinGame();
            Singleton<SWGame>.Instance.UI.HandleOnFreeFallFinished();
        }

        /// <summary>
        /// Must be called before BeforeFreeFall reads the list at the end of the entry frame. An
        /// action added later is never launched, though its pending entry still counts.
        /// </summary>
        public void AddActionBeforeFreeFall(GameFlowLogic.GameFlowAction action)
        {
            ActionsBeforeFreeFall.Add(action);
            ActionsBeforeFreeFallFinished.Add(false);
        }

        private IEnumerator BeforeFreeFall()
        {
            // The list is read only after the end of the current frame, so actions added later in
            // the same frame as Enter are still launched.
            yield return new WaitForEndOfFrame();
            myOwner.ShowLog("ACTIONS BEFORE FREE FALL");
            if (ActionsBeforeFreeFall.Count == 0)
            {
                Singleton<Match3Manager>.Instance.logic.ChangeStateToFreeFall(null);
            }
            else
            {
                LaunchActionsBeforeFreeFall();
            }
        }

        private void LaunchActionsBeforeFreeFall()
        {
            foreach (GameFlowLogic.GameFlowAction _ga in ActionsBeforeFreeFall)
            {
                // An action that returns false must call FinishOneActionBeforeFreeFall itself when
                // done. Otherwise the pending count never reaches zero and free fall never starts.
                if (_ga()) // if it's already done, it's auto-finished
                    FinishOneActionBeforeFreeFall();
            }
        }

        public void FinishOneActionBeforeFreeFall()
        {
            // Removes the first pending entry and returns, so each call finishes exactly one
            // action. Example: three added actions give three false entries; two calls leave one,
            // and the third call empties the list and requests free fall. A call on an empty list
            // does nothing.
            for (int _i = 0; _i < ActionsBeforeFreeFallFinished.Count; _i++)
            {
                if (!ActionsBeforeFreeFallFinished[_i])
                {
                    ActionsBeforeFreeFallFinished.RemoveAt(_i);
                    if (ActionsBeforeFreeFallFinished.Count == 0)
                    {
                        Singleton<Match3Manager>.Instance.logic.ChangeStateToFreeFall(null);
                    }
                    else
                        return; // only call 1 at a time
                }
            }
        }

        private void HandleOnFreeFallFinished()
        {
            Singleton<BlackBoard>.Instance.isWin = true;

            bool wasAlreadyComplete;
            SaveProgression(out wasAlreadyComplete);
            // Rewards are granted only when the save found the level not yet at its top tier. A
            // replay of a level already maxed gives none.
            if (!wasAlreadyComplete)
            {
                SaveRewards();
            }

            // Runs on every win handled here, on both the free-fall path and the delayed path.
            Singleton<DordaTo>.Instance.healthController.UndoConsumeLife();
            if (Singleton<SWGame>.Instance.haveHideBoardAfterFreeFall)
            {
                const float _timeToWait = 0.0f;
                const float _timeToShow = 1.0f;
                Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this, true);
                Singleton<Match3Manager>.Instance.logic.ChangeStateToHideBoard(_timeToWait, _timeToShow);
            }
        }

        private void SaveProgression(out bool wasAlreadyComplete)
        {
            // _progression holds the current map and _chapter holds a fixed name. The savers take
            // chapter before progression, so the current map arrives as their chapter argument and
            // the fixed name as their progression argument.
            string _progression = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
            string _chapter = "coreMemories";
            // LevelNumber counts from 1, so level 1 is stored at index 0.
            int _levelIndex = Singleton<BlackBoard>.Instance.LevelNumber - 1;
            // Each saver is called only for its own level type, and in that case it replaces this
            // zero before using it.
            int _stars = 0;
            int _score = Singleton<Match3Manager>.Instance.scoreSystem.Score;
            wasAlreadyComplete = false;
            Singleton<DordaTo>.Instance.memoryCard.user.AddWin();
            PlanetLevel _currentPlanetLevel = Singleton<BlackBoard>.Instance.Level as PlanetLevel;
            EventLevel _currentEventLevel = Singleton<BlackBoard>.Instance.Level as EventLevel;
            // A level of neither type saves no stars and leaves wasAlreadyComplete false, so
            // SaveRewards still runs.
            if (_currentPlanetLevel != null)
            {
                SavePlanetProgression(out wasAlreadyComplete, _levelIndex, _progression, _chapter, _stars, _score);
            }

            if (_currentEventLevel != null)
            {
                SaveEventProgression(out wasAlreadyComplete, _levelIndex, _progression, _chapter, _stars, _score);
            }
        }

        /// <summary>
        /// level number = _levelIndex + 1
        /// Example: level 1 = 0
        /// </summary>
        private void Update_iOS_Icon(int levelNumber)
        {
            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("HomeQuickAction"))
                Debug.Log(string.Format("HomeQuickAction: Updating iOS. ChapterName is not Empty: {0}", Singleton<DordaTo>.Instance.configuration.progression.GetChapterFromNode(levelNumber - 1) != string.Empty), Color.green);
            if (Singleton<DordaTo>.Instance.configuration.progression.GetChapterFromNode(levelNumber - 1) != string.Empty)
            {
                string _title = Singleton<DordaTo>.Instance.localization.Get("home_quickAction_play_level");
                if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("HomeQuickAction"))
                    Debug.Log(string.Format("HomeQuickAction: Updating iOS Icon: levelNumber: {0} Title: {1}", levelNumber, _title), Color.green);
                _title = string.Format(_title, levelNumber);
            }
        }

        /// <summary>
        /// This one checks for the new final board where multiple tier in the same board are tied
        /// </summary>
        private void SavePlanetProgression(out bool wasAlreadyComplete, int levelIndex, string chapter, string progression, int stars, int score)
        {
            wasAlreadyComplete = false;
            int _maxtier = LevelDataController.GetChapterMaxTierInt(chapter);
            // A first clear (an index beyond the farthest level finished) gets the max tier at
            // once on a one-tier board, and one star otherwise. A replay gains one star on top of
            // the stored count; for example, max tier 3 with 2 stored stars gives 3.
            if (levelIndex > Singleton<DordaTo>.Instance.memoryCard.planetProgression.FarthestLevelFinished(chapter, progression))
            {
                PlanetLevel _currentPlanetLevel = Singleton<BlackBoard>.Instance.Level as PlanetLevel; //Add multiple stars in one time (full board)
                if (_currentPlanetLevel != null)
                {
                    if (_currentPlanetLevel.isOnlyOneTier)
                    {
                        stars = _maxtier;
                    }
                    else
                    {
                        stars = 1;
                    }
                }
                else
                {
                    Debug.LogError("Current level is not a PlanetLevel");
                }
            }
            else
            {
                stars = Singleton<DordaTo>.Instance.memoryCard.planetProgression
                    .GetLevelInfo(chapter, progression, levelIndex).stars + 1;
            }

            // Going past the top tier means the level was already maxed. Stars are clamped, the
            // level is flagged as already completed, and the better of the new and stored scores
            // is kept. Example: max tier 3 with 3 stored stars computes 4, saves 3 and skips
            // rewards.
            if (stars > _maxtier)
            {
                stars = _maxtier;
                wasAlreadyComplete = true;
                Singleton<BlackBoard>.Instance.wasAlreadyCompleted = true;
                int _alreadyGameScore = Singleton<DordaTo>.Instance.memoryCard.planetProgression
                    .GetLevelInfo(chapter, progression, levelIndex).score;
                if (score < _alreadyGameScore)
                {
                    score = _alreadyGameScore;
                }
            }

            int _totalNodesPerChapter = Singleton<DordaTo>.Instance.configuration.progression
                .GetNodeCount(chapter);
            // Finishing the chapter's last node (LevelNumber at or beyond its node count) calls
            // LockProgression with false for the configured next chapter, if one is named.
            if (Singleton<BlackBoard>.Instance.LevelNumber >= _totalNodesPerChapter)
            {
                Core.Json.Levels.PlanetLevel _currentPlanetLevel2 = Singleton<BlackBoard>.Instance.Level as PlanetLevel;
                if (_currentPlanetLevel2 != null)
                {
                    string _nextProgress = Singleton<DordaTo>.Instance.configuration.progression
                        .GetChapterInfo(chapter).nextChapter;
                    if (!string.IsNullOrEmpty(_nextProgress))
                        Singleton<DordaTo>.Instance.memoryCard.planetProgression.LockProgression(_nextProgress,
                            "coreMemories", false);
                }
                else
                {
                    Debug.LogError("Current level is not a PlanetLevel");
                }
            }

            // overrideStars takes priority here, so forced stars are saved even though the cap and
            // the already-complete check used the computed value.
            Singleton<DordaTo>.Instance.memoryCard.planetProgression.AddOrUpdateProgression(chapter,
                progression, levelIndex, (overrideStars) ? newStars : stars, score);
        }

        /// <summary>
        /// This one checks for the new final board where multiple tier in the same board are tied
        /// </summary>
        private void SaveEventProgression(out bool wasAlreadyComplete, int levelIndex, string chapter, string progression, int stars, int score)
        {
            wasAlreadyComplete = false;
            int _maxtier = LevelDataController.GetChapterMaxTierInt(chapter);
            // A first clear of an event level grants the max tier at once. A replay gains one tier
            // from its stored stars, so the cap below marks a maxed level as already complete.
            if (levelIndex > Singleton<DordaTo>.Instance.memoryCard.eventProgression.FarthestLevelFinished(chapter, progression))
            {
                EventLevel _currentEventLevel = Singleton<BlackBoard>.Instance.Level as EventLevel;
                if (_currentEventLevel != null)
                {
                    stars = _maxtier;
                }
                else
                {
                    Debug.LogError("Current level is not a EventLevel");
                }
            }
            else
            {
                stars = Singleton<DordaTo>.Instance.memoryCard.eventProgression
                    .GetLevelInfo(chapter, progression, levelIndex).stars + 1;
            }

            if (stars > _maxtier)
            {
                stars = _maxtier;
                wasAlreadyComplete = true;
                Singleton<BlackBoard>.Instance.wasAlreadyCompleted = true;
                int _alreadyGameScore = Singleton<DordaTo>.Instance.memoryCard.eventProgression
                    .GetLevelInfo(chapter, progression, levelIndex).score;
                if (score < _alreadyGameScore)
                {
                    score = _alreadyGameScore;
                }
            }

            int _totalNodesPerChapter = Singleton<DordaTo>.Instance.configuration.progression
                .GetNodeCount(chapter);
            // At an event chapter's last node this only checks the level type and logs; no next
            // chapter is opened.
            if (Singleton<BlackBoard>.Instance.LevelNumber >= _totalNodesPerChapter)
            {
                EventLevel _currentEventLevel2 = Singleton<BlackBoard>.Instance.Level as EventLevel;
                if (_currentEventLevel2 == null)
                {
                    Debug.LogError("Current level is not a EventLevel");
                }
            }

            Singleton<DordaTo>.Instance.memoryCard.eventProgression.AddOrUpdateProgression(chapter,
                progression, levelIndex, (overrideStars) ? newStars : stars, score);
            // Unlike the planet path, the event path saves the game right after updating
            // progression.
            Singleton<DordaTo>.Instance.SaveGame();
        }

        private void SaveRewards()
        {
            AbstractLevel _level = Singleton<BlackBoard>.Instance.Level;
            List<Reward> _rewards = new List<Reward>();
            PlanetLevel _currentPlanetLevel = Singleton<BlackBoard>.Instance.Level as PlanetLevel;
            EventLevel _currentEventLevel = Singleton<BlackBoard>.Instance.Level as EventLevel;
            if (_currentPlanetLevel != null)
            {
                // Difficulty picks the tier list: Normal uses tier1, Expert tier2 and Master
                // tier3. Any other value leaves the empty list, so nothing is sent.
                switch (Singleton<BlackBoard>.Instance.Difficulty)
                {
                    case BlackBoard.DifficultEnum.Normal:
                        _rewards = _currentPlanetLevel.tier1;
                        break;
                    case BlackBoard.DifficultEnum.Expert:
                        _rewards = _currentPlanetLevel.tier2;
                        break;
                    case BlackBoard.DifficultEnum.Master:
                        _rewards = _currentPlanetLevel.tier3;
                        break;
                }
            }

            // For event levels only the first reward list is used, and only when the level has at
            // least one.
            if (_currentEventLevel != null && _currentEventLevel.rewards != null && _currentEventLevel.rewards.Count > 0)
            {
               _rewards = _currentEventLevel.rewards[0];
            }

            foreach (Reward _reward in _rewards)
            {
                // Each reward is stamped with the current map before it is sent, and the same map
                // is passed as the inbox target.
                _reward.chapterName = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
                Singleton<DordaTo>.Instance.rewardController.SendRewardToInbox(_reward,
                    Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap());
            }
        }
    }
}
