/*
 * Applies configured first-time-user tweaks whenever a scene loads. Each tweak whose validation
 * data matches the saved chapter progression and the last game result gets a coroutine on the
 * owning controller, which changes UI, map position, tips or audio. SceneLoaded stores the scene
 * name, and most coroutines check it first to decide whether they apply. SceneUnloaded clears that
 * name and stops the owner's coroutines, which cancels any tweak still waiting for its window or
 * map. Progression is compared as a zero-based farthest-finished index against one-based level
 * numbers from the tweak data.
 */
using Core.Json;
using ElmeNex.Core.Utils;
using ElmeNex.Engine.Splashes;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;
using ObnoNex.Maps;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.FTUESystem
{
    /// <summary>
    /// Holds the tweak list and the current scene name, and starts its coroutines on the owner
    /// controller rather than running them itself.
    /// </summary>
    public class ProgressionFTUE : AbstractFTUE
    {
        /// <summary>
        /// Members before HideAlbumButton take implicit values 0 to 8, so HideOffer is 8. The last
        /// three are pinned to 10, 11 and 12, and 9 matches no member. ExecuteTweak dispatches on
        /// these values.
        /// </summary>
        public enum FTUEProgressionCondition
        {
            SplashToGameLevel0, LockBasicUIDroidBay, LockUIMemoryShard, LockUIGems, LockLives, LockTips, LoadMapInSpecificNode, OverrideLevelPopup, HideOffer, HideAlbumButton = 10, SendAudioEvent = 11, SendVOAudioEvent = 12
        }
        /// <summary>
        /// Evaluated in list order on every SceneLoaded call, so the same tweak can start again on
        /// each scene load while its check passes.
        /// </summary>
        private List<FTUEProgressionTweak> progressionTweak;
        /// <summary>
        /// Empty between SceneUnloaded and the next SceneLoaded, and most coroutines exit at once
        /// when it is empty.
        /// </summary>
        private string sceneLoaded;
        /// <summary>
        /// Hosts every coroutine this class starts; its StopAllCoroutines is how pending tweaks are
        /// cancelled.
        /// </summary>
        FTUEController owner;

        /// <summary>
        /// Chapter name written to the blackboard, the current map and the progression save by the
        /// level 0 tweaks.
        /// </summary>
        const string LEVEL_0_CHAPTER = "Jakku Level 0";
        const string WELCOME_TUTORIAL = "DroidBay_0_Tutorial_1_Welcome";
        /// <summary>
        /// PlayerPrefs key that LockBasicUIDroidBay reads; a stored value of 1 skips that tweak.
        /// </summary>
        const string LEVEL_0_PASSED = "Level_0_passed";

        /// <summary>
        /// Keeps the caller's list reference; SceneLoaded reads its Count, so it must not be null.
        /// </summary>
        public ProgressionFTUE(FTUEController owner, List<FTUEProgressionTweak> progressionTweak)
        {
            this.progressionTweak = progressionTweak;
            this.owner = owner;
        }

        /// <summary>
        /// Because StartCoroutine runs a coroutine up to its first yield, tweaks that never yield,
        /// such as SplashToGameLevel0 and LockTips, finish inside this call.
        /// </summary>
        public override void SceneLoaded(string scene)
        {
            sceneLoaded = scene;

            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SceneControl"))
            {
                Debug.Log("Current Active Scene: " + sceneLoaded, Color.magenta);
            }

            // No tweak is evaluated while the permissions scene is active.
            if (sceneLoaded == "Permissions")
                return;

            for (int i = 0, c = progressionTweak.Count; i < c; i++)
            {
                if (CheckTweak(progressionTweak[i].validationData))
                {
                    ExecuteTweak(progressionTweak[i]);
                }
            }
        }

        /// <summary>
        /// The scene argument is ignored, and stopping all coroutines on the owner also ends any
        /// coroutine it runs that this class did not start.
        /// </summary>
        public override void SceneUnloaded(string scene)
        {
            sceneLoaded = string.Empty;
            owner.StopAllCoroutines();
        }

        public override void Destroy()
        {

        }

        /// <summary>
        /// Any missing singleton or save section logs an error and counts as a failed check rather
        /// than throwing.
        /// </summary>
        protected override bool CheckTweak(ValidationData data)
        {
            if (data == null)
            {
                Debug.LogError("[ProgressionFTUE] - CheckTweak: Data is NULL");
                return false;
            }

            if (!DordaTo.IsInstanceValid)
            {
                Debug.LogError("[ProgressionFTUE] - CheckTweak: DordaTo instance is NULL");
                return false;
            }

            if (DordaTo.Instance.memoryCard == null)
            {
                Debug.LogError("[ProgressionFTUE] - CheckTweak: memoryCard is NULL");
                return false;
            }

            if (DordaTo.Instance.memoryCard.planetProgression == null)
            {
                Debug.LogError("[ProgressionFTUE] - CheckTweak: progression is NULL");
                return false;
            }

            // Used below as a zero-based node index, so finishing the third node of a chapter
            // gives 2.
            var farthestLevelFinished = DordaTo.Instance.memoryCard.planetProgression.FarthestLevelFinished(data.chapterName);

            // This flag takes precedence over every other flag. With GetNodeCount 5, it passes
            // only when farthest is 4, LevelNumber is 5 and the last game was a win, meaning the
            // last node was just won.
            if (data.onlyAfterWinLastLevel)
            {
                bool result = farthestLevelFinished == DordaTo.Instance.configuration.progression.GetNodeCount(data.chapterName) - 1
                              && BlackBoard.Instance.LevelNumber - 1 == farthestLevelFinished
                              && BlackBoard.Instance.isWin;

                return result;
            }
            else if (data.onlyAfterLastLevel)
            {
                bool result = farthestLevelFinished == DordaTo.Instance.configuration.progression.GetNodeCount(data.chapterName) - 1
                              && (BlackBoard.Instance.LevelNumber - 1 != farthestLevelFinished ||
                              !BlackBoard.Instance.isWin);

                return result;
            }
            else if (data.isOnlyOne && farthestLevelFinished == data.levelNumber - 1)
                return true;
            else if (data.isUntil && farthestLevelFinished <= data.levelNumber - 1)
                return true;
            else if (data.isRanged && farthestLevelFinished >= data.fromLevel - 1 && farthestLevelFinished <= data.levelNumber - 1)
                return true;
            else if (!data.isRanged && !data.isUntil && !data.isOnlyOne)
                return true;

            return false;
        }

        /// <summary>
        /// Each case starts exactly one coroutine on the owner; a condition value with no case
        /// starts nothing.
        /// </summary>
        private void ExecuteTweak(FTUEProgressionTweak progressionTweak)
        {
            switch (progressionTweak.progressionCondition)
            {
                case (FTUEProgressionCondition.SplashToGameLevel0):
                    owner.StartCoroutine(SplashToGameLevel0(progressionTweak));
                    break;
                case (FTUEProgressionCondition.LockBasicUIDroidBay):
                    owner.StartCoroutine(LockBasicUIDroidBay(progressionTweak));
                    break;
                case (FTUEProgressionCondition.LockUIMemoryShard):
                    owner.StartCoroutine(LockUIMemoryShard(progressionTweak));
                    break;
                case (FTUEProgressionCondition.LockUIGems):
                    owner.StartCoroutine(LockUIGems(progressionTweak));
                    break;
                case (FTUEProgressionCondition.LockLives):
                    owner.StartCoroutine(LockUILives(progressionTweak));
                    break;
                case (FTUEProgressionCondition.LockTips):
                    owner.StartCoroutine(LockTips(progressionTweak));
                    break;
                case (FTUEProgressionCondition.LoadMapInSpecificNode):
                    owner.StartCoroutine(LoadMapInSpecificNode(progressionTweak));
                    break;
                case (FTUEProgressionCondition.OverrideLevelPopup):
                    owner.StartCoroutine(OverrideLevelPopup(progressionTweak));
                    break;
                case (FTUEProgressionCondition.HideOffer):
                    owner.StartCoroutine(HideOffer(progressionTweak));
                    break;
                case (FTUEProgressionCondition.SendAudioEvent):
                    owner.StartCoroutine(SendAudioEvent(progressionTweak));
                    break;
                case (FTUEProgressionCondition.SendVOAudioEvent):
                    owner.StartCoroutine(SendVOAudioEvent(progressionTweak));
                    break;
                case (FTUEProgressionCondition.HideAlbumButton):
                    owner.StartCoroutine(HideAlbumButton(progressionTweak));
                    break;
            }
        }

        /// <summary>
        /// Runs only in the splash scene. If a SplashesLauncher is found, it retargets the next
        /// scene to the FTUE droid bay bundle and sets level 0 as both the blackboard chapter and
        /// the saved current map. If no launcher is found, nothing changes.
        /// </summary>
        IEnumerator SplashToGameLevel0(FTUEProgressionTweak progressionTweak)
        {
            if (sceneLoaded != "0_Splash")
            {
                yield break;
            }

            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("FTUE Tweak"))
            {
                Debug.Log("FTUE Tweak: SplashToGameLevel0", Color.green);
            }

            SplashesLauncher alternativeSplash = GameObject.FindObjectOfType<SplashesLauncher>();

            if (alternativeSplash != null)
            {
                alternativeSplash.nextLevelName = "2_DroidBay_FTUE";
                alternativeSplash.alternativeScene = "2_DroidBay_FTUE";
                alternativeSplash.bundleName = "droidbay/scene";

                BlackBoard.Instance.chapterName = LEVEL_0_CHAPTER;
                DordaTo.Instance.memoryCard.user.SetCurrentMap(LEVEL_0_CHAPTER);
            }
        }

        IEnumerator LockBasicUIDroidBay(FTUEProgressionTweak progressionTweak)
        {
            // Accepts either the normal or the FTUE droid bay scene.
            if (string.IsNullOrEmpty(sceneLoaded) || !(sceneLoaded.Equals("2_DroidBay") || sceneLoaded.Equals("2_DroidBay_FTUE")))
            {
                yield break;
            }

            if (PlayerPrefs.GetInt(LEVEL_0_PASSED, 0) == 1)
            {
                yield break;
            }

            // Polls every frame until the droid bay window is the current window, because the cast
            // further down needs it.
            while (WindowManager.Instance.CurrentWindow == null || !(WindowManager.Instance.CurrentWindow.WindowViewConfigurator is ObnoNex.UI.Windows.DroidBayWindow))
            {
                yield return null;
            }

            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("FTUE Tweak"))
            {
                Debug.Log("FTUE Tweak: LockBasicUIDroidBay", Color.green);
            }

            // When the player did not arrive from a game, the window is left as is if the farthest
            // finished index in the level 0 chapter is 0. Otherwise the welcome tutorial is marked
            // as not executed, so it can run again.
            if (!BlackBoard.Instance.cameFromGame)
            {
                if (DordaTo.Instance.memoryCard.planetProgression.FarthestLevelFinished(LEVEL_0_CHAPTER) == 0)
                {
                    yield break;
                }

                if (DordaTo.Instance.memoryCard.tutorials.IsExecutedTutorialItem(WELCOME_TUTORIAL))
                {
                    DordaTo.Instance.memoryCard.tutorials.RemoveExecutedTutorialItem(WELCOME_TUTORIAL);
                }
            }

            (WindowManager.Instance.CurrentWindow.WindowViewConfigurator as ObnoNex.UI.Windows.DroidBayWindow).Minimalist();

            // Minimalist has already been applied to the window; the galaxy and zoom calls on
            // DroidBayFSM wait until the droid bay itself reports loaded.
            while (!DordaTo.Instance.sceneManager.IsDroidBayLoaded)
            {
                yield return null;
            }

            DroidBayFSM.Instance.DisableGalaxyObject();
            DroidBayFSM.Instance.ZoomToPlanet();
        }

        /// <summary>
        /// Unlike LockBasicUIDroidBay, this tweak and the gems and lives locks accept only the
        /// plain droid bay scene. Each waits for the map main view before disabling its widget.
        /// </summary>
        IEnumerator LockUIMemoryShard(FTUEProgressionTweak progressionTweak)
        {
            if (string.IsNullOrEmpty(sceneLoaded) || !sceneLoaded.Equals("2_DroidBay"))
            {
                yield break;
            }

            while (WindowManager.Instance.CurrentWindow == null || !(WindowManager.Instance.CurrentWindow.WindowViewConfigurator is ObnoNex.UI.Windows.MapMainViewConfigurator))
            {
                yield return null;
            }

            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("FTUE Tweak"))
            {
                Debug.Log("FTUE Tweak: LockUIMemoryShard", Color.green);
            }

            (WindowManager.Instance.CurrentWindow.WindowViewConfigurator as ObnoNex.UI.Windows.MapMainViewConfigurator).DisableShards();
        }

        /// <summary>
        /// Same wait-then-disable sequence as LockUIMemoryShard, applied to gems.
        /// </summary>
        IEnumerator LockUIGems(FTUEProgressionTweak progressionTweak)
        {
            if (string.IsNullOrEmpty(sceneLoaded) || !sceneLoaded.Equals("2_DroidBay"))
            {
                yield break;
            }

            while (WindowManager.Instance.CurrentWindow == null || !(WindowManager.Instance.CurrentWindow.WindowViewConfigurator is ObnoNex.UI.Windows.MapMainViewConfigurator))
            {
                yield return null;
            }

            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("FTUE Tweak"))
            {
                Debug.Log("FTUE Tweak: LockUIGems", Color.green);
            }

            (WindowManager.Instance.CurrentWindow.WindowViewConfigurator as ObnoNex.UI.Windows.MapMainViewConfigurator).DisableGems();
        }

        /// <summary>
        /// Same wait-then-disable sequence as LockUIMemoryShard, applied to lives.
        /// </summary>
        IEnumerator LockUILives(FTUEProgressionTweak progressionTweak)
        {
            if (string.IsNullOrEmpty(sceneLoaded) || !sceneLoaded.Equals("2_DroidBay"))
            {
                yield break;
            }

            while (WindowManager.Instance.CurrentWindow == null || !(WindowManager.Instance.CurrentWindow.WindowViewConfigurator is ObnoNex.UI.Windows.MapMainViewConfigurator))
            {
                yield return null;
            }

            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("FTUE Tweak"))
            {
                Debug.Log("FTUE Tweak: LockUILives", Color.green);
            }

            (WindowManager.Instance.CurrentWindow.WindowViewConfigurator as ObnoNex.UI.Windows.MapMainViewConfigurator).DisableLives();
        }

        /// <summary>
        /// Has no scene check, so it runs on every load except Permissions while validation passes.
        /// parameters[0] must hold the integer value of a TipsEnum member; int.Parse throws on
        /// anything else.
        /// </summary>
        IEnumerator LockTips(FTUEProgressionTweak progressionTweak)
        {
            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("FTUE Tweak"))
            {
                Debug.Log("FTUE Tweak: LockTip: " + ((TipsController.TipsEnum)int.Parse(progressionTweak.parameters[0])).ToString(), Color.green);
            }

            DordaTo.Instance.tipsController.DisableTip((TipsController.TipsEnum)int.Parse(progressionTweak.parameters[0]));

            yield break;
        }

        /// <summary>
        /// parameters[0] is the path name and parameters[1] the node index. parameters[2] set to
        /// "yes" requires a win on the level number in parameters[3], and an optional parameters[4]
        /// set to "yes" locks map movement.
        /// </summary>
        IEnumerator LoadMapInSpecificNode(FTUEProgressionTweak progressionTweak)
        {
            if (string.IsNullOrEmpty(sceneLoaded) || !sceneLoaded.Equals("2_DroidBay"))
            {
                yield break;
            }

            if (progressionTweak.parameters[2].ToLower() == "yes")
            {
                if (!BlackBoard.Instance.isWin || BlackBoard.Instance.LevelNumber != int.Parse(progressionTweak.parameters[3]))
                    yield break;
            }

            // The end node is locked before the map finishes loading and before the path name is
            // checked, so it applies even when a different map ends up loaded.
            DroidBayFSM.Instance.LockEndNodePosition(progressionTweak.parameters[0], int.Parse(progressionTweak.parameters[1]));

            while (!DordaTo.Instance.sceneManager.IsMapLoaded)
            {
                yield return null;
            }

            // All steps after this one run only on the path named in parameters[0].
            if (MapController.Instance.pathDrawer.name != progressionTweak.parameters[0])
            {
                yield break;
            }

            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("FTUE Tweak"))
            {
                Debug.Log("FTUE Tweak: SpecificNode " + progressionTweak.parameters[1], Color.green);
            }

            if (progressionTweak.parameters.Length > 4 && progressionTweak.parameters[4].ToLower() == "yes")
            {
                MapController.Instance.lockMove = true;
            }

            // Progression is recorded in the level 0 chapter with these fixed arguments, whatever
            // map parameters[0] names.
            DordaTo.Instance.memoryCard.planetProgression.AddOrUpdateProgression(LEVEL_0_CHAPTER, "coreMemories", 1, 1, 1000);
        }

        IEnumerator OverrideLevelPopup(FTUEProgressionTweak progressionTweak)
        {
            if (string.IsNullOrEmpty(sceneLoaded) || !sceneLoaded.Equals("2_DroidBay"))
            {
                yield break;
            }

            // Waits for the map to load and exits unless its path matches parameters[0].
            while (!DordaTo.Instance.sceneManager.IsMapLoaded)
            {
                yield return null;
            }

            if (MapController.Instance.pathDrawer.name != progressionTweak.parameters[0])
            {
                yield break;
            }

            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("FTUE Tweak"))
            {
                Debug.Log("FTUE Tweak: OverrideLevelPopup " + progressionTweak.parameters[1], Color.green);
            }
        }

        IEnumerator HideOffer(FTUEProgressionTweak progressionTweak)
        {
            if (string.IsNullOrEmpty(sceneLoaded) || !sceneLoaded.Equals("2_DroidBay"))
            {
                yield break;
            }
        }

        /// <summary>
        /// Inverts the usual early-exit guard: the body runs only in either droid bay scene, after
        /// the droid bay window becomes current.
        /// </summary>
        IEnumerator HideAlbumButton(FTUEProgressionTweak progressionTweak)
        {
            if (!string.IsNullOrEmpty(sceneLoaded) && (sceneLoaded.Equals("2_DroidBay") || sceneLoaded.Equals("2_DroidBay_FTUE")))
            {
                while (WindowManager.Instance.CurrentWindow == null || !(WindowManager.Instance.CurrentWindow.WindowViewConfigurator is ObnoNex.UI.Windows.DroidBayWindow))
                {
                    yield return null;
                }

                if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("FTUE Tweak"))
                {
                    Debug.Log("FTUE Tweak: HideAlbumButton", Color.green);
                }

                (WindowManager.Instance.CurrentWindow.WindowViewConfigurator as ObnoNex.UI.Windows.DroidBayWindow).DisableAlbum();
            }
        }

        /// <summary>
        /// Plays parameters[0] only on the map whose path equals the validation chapter name and
        /// only when the current level equals validationData.levelNumber. parameters[1] is an
        /// optional required star count, and parameters[2] an optional "win" or "lose" filter; any
        /// other non-empty text imposes no result filter.
        /// </summary>
        IEnumerator SendAudioEvent(FTUEProgressionTweak progressionTweak)
        {
            if (string.IsNullOrEmpty(sceneLoaded) || !sceneLoaded.Equals("2_DroidBay"))
            {
                yield break;
            }

            while (!DordaTo.Instance.sceneManager.IsMapLoaded)
            {
                yield return null;
            }

            if (MapController.Instance.pathDrawer.name != progressionTweak.validationData.chapterName)
            {
                yield break;
            }
            // levelNumber is compared one-based here, whereas CheckTweak compares it to a
            // zero-based index.
            if (BlackBoard.Instance.LevelNumber != progressionTweak.validationData.levelNumber)
            {
                yield break;
            }

            var winParam = progressionTweak.parameters.Length >= 3 ? progressionTweak.parameters[2] : string.Empty;

            if (!string.IsNullOrEmpty(winParam))
            {
                if ((winParam.Equals("win") && !BlackBoard.Instance.isWin) || (winParam.Equals("lose") && BlackBoard.Instance.isWin))
                {
                    yield break;
                }
            }

            // The star filter is read only when there are at least three parameters, so a
            // two-element array ignores parameters[1].
            var starParam = progressionTweak.parameters.Length >= 3 ? progressionTweak.parameters[1] : string.Empty;

            if (!string.IsNullOrEmpty(starParam))
            {
                // Looks up the slot at a zero-based index, so levelNumber 3 reads slot 2. The
                // filter passes only when the parsed star count equals the slot's stars.
                var levelSlot = DordaTo.Instance.memoryCard.planetProgression.GetLevelInfo(progressionTweak.validationData.chapterName, "coreMemories", progressionTweak.validationData.levelNumber - 1) as SaveGame.Slots.LevelSlot;
                if (!int.Parse(starParam).Equals(levelSlot.stars))
                {
                    yield break;
                }
            }

            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("FTUE Tweak"))
            {
                Debug.Log("FTUE Tweak: SendAudioEvent " + progressionTweak.parameters[1], Color.green);
            }

            string audioEvent = progressionTweak.parameters[0];
            // Plays through the broadcaster with the PLAY option once every filter has passed.
            AudioEventsBroadcaster.SendAudioEvent(audioEvent, MasterSoundManager.EventOption.PLAY);
        }

        /// <summary>
        /// Same map, level, result and star filters as SendAudioEvent, but it plays parameters[0]
        /// as a voice line.
        /// </summary>
        IEnumerator SendVOAudioEvent(FTUEProgressionTweak progressionTweak)
        {
            if (string.IsNullOrEmpty(sceneLoaded) || !sceneLoaded.Equals("2_DroidBay"))
            {
                yield break;
            }

            while (!DordaTo.Instance.sceneManager.IsMapLoaded)
            {
                yield return null;
            }

            if (MapController.Instance.pathDrawer.name != progressionTweak.validationData.chapterName)
            {
                yield break;
            }

            if (BlackBoard.Instance.LevelNumber != progressionTweak.validationData.levelNumber)
            {
                yield break;
            }

            var winParam = progressionTweak.parameters.Length >= 3 ? progressionTweak.parameters[2] : string.Empty;

            if (!string.IsNullOrEmpty(winParam))
            {
                if ((winParam.Equals("win") && !BlackBoard.Instance.isWin) || (winParam.Equals("lose") && BlackBoard.Instance.isWin))
                {
                    yield break;
                }
            }

            var starParam = progressionTweak.parameters.Length >= 3 ? progressionTweak.parameters[1] : string.Empty;

            if (!string.IsNullOrEmpty(starParam))
            {
                var levelSlot = DordaTo.Instance.memoryCard.planetProgression.GetLevelInfo(progressionTweak.validationData.chapterName, "coreMemories", progressionTweak.validationData.levelNumber - 1) as SaveGame.Slots.LevelSlot;
                if (!int.Parse(starParam).Equals(levelSlot.stars))
                {
                    yield break;
                }
            }

            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("FTUE Tweak"))
            {
                Debug.Log("FTUE Tweak: SendVOAudioEvent " + progressionTweak.parameters[1], Color.green);
            }

            string audioEvent = progressionTweak.parameters[0];

            // An empty event name passes every filter and still plays nothing.
            if (!string.IsNullOrEmpty(audioEvent))
            {
                DordaTo.Instance.c3POAudiosManager.PlayVO(audioEvent);
            }
        }
    }
}
