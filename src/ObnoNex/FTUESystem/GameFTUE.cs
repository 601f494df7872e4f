/*
 * Applies first-time game tweaks to the level being played. SceneLoaded subscribes to the static
 * Match3Logic.OnLevelLoaded event, and SceneUnloaded and Destroy unsubscribe from it. When a level
 * loads, each tweak whose validation data passes CheckTweak gets its own coroutine on the owner.
 * That coroutine waits for the game UI, then applies its condition. sceneLoaded is the shared
 * state: it is empty once the scene unloads, and a waiting tweak then gives up.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Json;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;

namespace ObnoNex.FTUESystem
{
    /// <summary>
    /// The first-time tweaks of the game scene: when a level loads, every game tweak whose validation
    /// matches the level being played (its chapter and level number, levels inclusive) is applied
    /// once the game is ready; tweaks that hold something release it when the scene unloads.
    /// </summary>
    public class GameFTUE : AbstractFTUE
    {
        /// <summary>
        /// Saved by number in the configuration: keep the values.
        /// </summary>
        public enum FTUEGameCondition
        {
            LockPowerUps = 0, DisableHints = 1, BlockShuffle = 2, SendAudioEvent = 3, SendVOAudioEvent = 4
        }

        private List<FTUEGameTweak> gameTweaks;
        private FTUEController owner;
        private string sceneLoaded;

        public GameFTUE(FTUEController owner, List<FTUEGameTweak> gameTweaks)
        {
            this.owner = owner;
            // A null list becomes empty, so HandleOnLevelLoaded can loop without a null check.
            this.gameTweaks = gameTweaks ?? new List<FTUEGameTweak>();
        }

        public override void SceneLoaded(string scene)
        {
            sceneLoaded = scene;
            // Removing first keeps a repeated SceneLoaded from subscribing twice and applying each
            // tweak twice per level.
            Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
            Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;
        }

        public override void SceneUnloaded(string scene)
        {
            // An empty sceneLoaded makes any ExecuteTweak still waiting stop without applying its
            // tweak.
            sceneLoaded = string.Empty;
            Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
        }

        public override void Destroy()
        {
            // The event is static, so without this a destroyed instance would still be called on
            // every level load.
            Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
        }

        /// <summary>
        /// Whether the level on the BlackBoard is one the tweak applies to.
        /// </summary>
        protected override bool CheckTweak(ValidationData data)
        {
            if (data == null || !BlackBoard.IsInstanceValid)
            {
                return false;
            }
            // An empty chapter name matches any chapter.
            if (!string.IsNullOrEmpty(data.chapterName) && data.chapterName != BlackBoard.Instance.chapterName)
            {
                return false;
            }

            int levelNumber = BlackBoard.Instance.LevelNumber;
            // The flags are checked in order: isOnlyOne, then isUntil, then isRanged. A tweak with
            // none of them set matches every level of the chapter.
            if (data.isOnlyOne)
            {
                return levelNumber == data.levelNumber;
            }
            if (data.isUntil)
            {
                return levelNumber <= data.levelNumber;
            }
            if (data.isRanged)
            {
                // Both ends are inclusive: fromLevel 3 and levelNumber 5 match levels 3, 4 and 5.
                return levelNumber >= data.fromLevel && levelNumber <= data.levelNumber;
            }
            return true;
        }

        private void HandleOnLevelLoaded()
        {
            if (owner == null)
            {
                return;
            }
            for (int i = 0; i < gameTweaks.Count; i++)
            {
                if (gameTweaks[i] != null && CheckTweak(gameTweaks[i].validationData))
                {
                    // The owner runs the coroutines, so nothing runs without it.
                    owner.StartCoroutine(ExecuteTweak(gameTweaks[i]));
                }
            }
        }

        private IEnumerator ExecuteTweak(FTUEGameTweak tweak)
        {
            // The game UI and the board are ready once the level has loaded and the UI says so.
            while (Singleton<SWGame>.IsInstanceValid && (SWGame.Instance.UI == null || !SWGame.Instance.UI.isReady))
            {
                yield return null;
            }
            // The scene may have unloaded while the coroutine waited.
            if (!Match3Manager.IsInstanceValid || string.IsNullOrEmpty(sceneLoaded))
            {
                yield break;
            }

            // Only the audio conditions read a parameter, and only its first entry. With no
            // entries they do nothing.
            string parameter = tweak.parameters != null && tweak.parameters.Length > 0 ? tweak.parameters[0] : string.Empty;
            switch (tweak.gameCondition)
            {
                case FTUEGameCondition.LockPowerUps:
                    TutorialGameUIController.Instance.DeactivateAllPowerUps(true);
                    break;
                case FTUEGameCondition.DisableHints:
                    if (Match3Manager.Instance.hintsController != null)
                    {
                        Match3Manager.Instance.hintsController.StopHintTiles(this, true);
                    }
                    break;
                case FTUEGameCondition.BlockShuffle:
                    if (Match3Manager.Instance.boardShuffleController != null)
                    {
                        Match3Manager.Instance.boardShuffleController.BlockShuffle(this);
                    }
                    break;
                case FTUEGameCondition.SendAudioEvent:
                    if (!string.IsNullOrEmpty(parameter))
                    {
                        AudioEventsBroadcaster.SendAudioEvent(parameter, MasterSoundManager.EventOption.PLAY);
                    }
                    break;
                case FTUEGameCondition.SendVOAudioEvent:
                    if (!string.IsNullOrEmpty(parameter) && DordaTo.IsInstanceValid && DordaTo.Instance.c3POAudiosManager != null)
                    {
                        DordaTo.Instance.c3POAudiosManager.PlayVO(parameter);
                    }
                    break;
            }
        }
    }
}
