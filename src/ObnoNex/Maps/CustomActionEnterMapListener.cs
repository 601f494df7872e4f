/*
 * Decides which configured map actions run when the map is entered, and when they run.
 * ValidateCustomActions sorts each new action by key. AfterUnlock actions are parked with their
 * level number. Other actions are checked against the saved progression and the MapController
 * win/lose flags; on success they are either queued on MapController or have their UnityEvent
 * invoked at once. When the heroic memory popup reports an opened gate, the parked actions for
 * that level are staged. After the camera's auto move ends they play one at a time, each waiting
 * for OnActionCompleted with its key, and then the opened level's info panel is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.UI.Windows;

namespace ObnoNex.Maps
{
    public class CustomActionEnterMapListener : MonoBehaviour
    {
        /// <summary>
        /// Static completion signal; SceneDirector raises it through CallOnActionCompleted with its
        /// scene key, and PlayProgrammedEvents only advances on a matching key.
        /// </summary>
        public static Action<string> OnActionCompleted = null;

        [Serializable]
        public struct CustomActionEnterMap
        {
            public string custom_action_key;

            public MapEventData progresionValidation;

            public UnityEvent unityEvent;

            /// <summary>
            /// Deep-copies progresionValidation through MapEventData.Copy; unityEvent is not
            /// carried over, so the copy's stays at its default.
            /// </summary>
            public CustomActionEnterMap Copy()
            {
                var copy = new CustomActionEnterMap();
                copy.custom_action_key = this.custom_action_key;
                copy.progresionValidation = this.progresionValidation.Copy();
                return copy;
            }
        }

        /// <summary>
        /// Pairs a parked action with its 1-based startLevelNumber; HandleOnGateOpened compares
        /// this against a 0-based level index.
        /// </summary>
        public class ParActionLevelNumber
        {
            public CustomActionEnterMap customAction;
            public int levelNumber;

            public ParActionLevelNumber(CustomActionEnterMap _customAction, int _levelNumber)
            {
                customAction = _customAction;
                levelNumber = _levelNumber;
            }
        }

        /// <summary>
        /// AfterUnlock actions parked by ValidateCustomActions until a gate for their level opens.
        /// </summary>
        List<ParActionLevelNumber> customUnlockGateActions = new List<ParActionLevelNumber>();
        List<CustomActionEnterMap> programmedUnlockGateActions;
        /// <summary>
        /// Lowercased keys already handled, so repeated ValidateCustomActions calls skip them;
        /// "Intro" and "intro" count as the same action.
        /// </summary>
        List<string> listenedCustomActions = new List<string>();

        public List<CustomActionEnterMap> ProgrammedUnlockGateActions
        {
            get
            {
                if (programmedUnlockGateActions == null)
                {
                    programmedUnlockGateActions = new List<CustomActionEnterMap>();
                }

                return programmedUnlockGateActions;
            }
        }

        public List<CustomActionEnterMap> customActions;

        #region IMPORTATATION RULES

        /// <summary>
        /// Key of the action PlayProgrammedEvents is currently waiting on; the flag below turns
        /// true when a completion with this key arrives.
        /// </summary>
        string currentActionKey = String.Empty;
        bool currenActionCompleted = false;

        #endregion

        /// <summary>
        /// 0-based index of the most recently opened gate, used to open that level's info panel
        /// once the staged actions finish.
        /// </summary>
        int gateOpened = 0;

        private void Awake()
        {
            // Both lists are rebuilt here, so actions handled by an earlier instance are not
            // carried over.
            customUnlockGateActions = new List<ParActionLevelNumber>();
            listenedCustomActions = new List<string>();

            HeroicMemoryInfoPopUpWindowView.OnGateOpened += HandleOnGateOpened;
        }

        private void OnDestroy()
        {
            HeroicMemoryInfoPopUpWindowView.OnGateOpened -= HandleOnGateOpened;
        }

        /// <summary>
        /// Rebuilds the staged list from the parked actions whose level matches: startLevelNumber 5
        /// gives levelNumber 5, which matches levelIndex 4. Playback is deferred until the camera's
        /// auto move ends.
        /// </summary>
        void HandleOnGateOpened(string chapter, string coreMemoryKey, int levelIndex)
        {
            ProgrammedUnlockGateActions.Clear();
            foreach (var unlockAction in customUnlockGateActions)
            {
                if (unlockAction.levelNumber - 1 == levelIndex)
                {
                    ProgrammedUnlockGateActions.Add(unlockAction.customAction);
                }
            }
            
            gateOpened = levelIndex;

            Debug.Log("PROGRAMMED EVENTS " + ProgrammedUnlockGateActions.Count + "for level index " + levelIndex);
            MovePathCameraBehaviour.OnAutoMovingEnded += HandleOnAutoMovingEnded;
        }

        public static void CallOnActionCompleted(string key)
        {
            if (OnActionCompleted != null) OnActionCompleted(key);
        }

        /// <summary>
        /// Can be called repeatedly; only keys not yet handled are considered on each call.
        /// </summary>
        public void ValidateCustomActions()
        {
            foreach (var customAction in customActions)
            {
                // Si ya lo estoy escuchando no está en suspenso
                if (listenedCustomActions.Contains(customAction.custom_action_key.ToLower()))
                    continue;

                // AfterUnlock actions are not validated now; they wait for a gate-opened event on
                // their start level.
                if (customAction.progresionValidation.trigger == MapEventData.TriggerType.AfterUnlock)
                {
                    listenedCustomActions.Add(customAction.custom_action_key.ToLower());
                    customUnlockGateActions.Add(new ParActionLevelNumber(customAction, customAction.progresionValidation.startLevelNumber));
                }
                else
                {
                    var validationResult = ValidateEvent(customAction);
                    if (validationResult)
                    {
                        listenedCustomActions.Add(customAction.custom_action_key.ToLower());

                        // Map-blocking actions are handed to MapController to sequence; the others
                        // fire immediately.
                        if (customAction.progresionValidation.blockMapFlow)
                        {
                            Singleton<MapController>.Instance.AddCustomAction(customAction);
                        }
                        else
                        {
                            customAction.unityEvent.Invoke();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the coreMemories slot of the current blackboard chapter at the 0-based start
        /// level; it counts as played only with more than one star, and a missing progression or
        /// slot counts as not played.
        /// </summary>
        private bool WasPlayedOnce(CustomActionEnterMap customAction)
        {
            int startLevelNumber = customAction.progresionValidation.startLevelNumber - 1;

            if (startLevelNumber == 71)
            {
                Debug.Log(Singleton<BlackBoard>.Instance.chapterName + " " + startLevelNumber);
            }
            if (Singleton<DordaTo>.Instance.memoryCard.GetProgression == null)
            {
                return false;
            }

            var slot = Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetLevelInfo(Singleton<BlackBoard>.Instance.chapterName, "coreMemories", startLevelNumber);
            if (slot == null)
            {
                return false;
            }

            return slot.stars > 1;
        }

        // <summary>
        // Devuelve el nivel más lejano que se ha completado
        // </summary>
        private int GetFarthestLevel()
        {
            // Farthest finished coreMemories level on the user's current map.
            return Singleton<DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap(), "coreMemories");
        }

        /// <summary>
        /// Método que calcula si el evento de mapa cumple o no cumple con los requisitos programados
        /// </summary>
        /// <param name="_customAction">Acción que contiene la información del evento de mapa</param>
        /// <returns>Valor true o false según se cumplan las condiciones</returns>
        private bool ValidateEvent(CustomActionEnterMap _customAction)
        {
            // Two stages: the occurrence type may return early, then the range and trigger chain
            // decides; the first branch that matches returns.
            var customAction = _customAction.progresionValidation;

            if (!Singleton<DordaTo>.IsInstanceValid)
            {
                Debug.LogError("[ProgressionFTUE] - CheckTweak: DordaTo instance is NULL");
                return false;
            }

            if (Singleton<DordaTo>.Instance.memoryCard == null)
            {
                Debug.LogError("[ProgressionFTUE] - CheckTweak: memoryCard is NULL");
                return false;
            }

            if (Singleton<DordaTo>.Instance.memoryCard.GetProgression == null)
            {
                Debug.LogError("[ProgressionFTUE] - CheckTweak: progression is NULL");
                return false;
            }

            int farthestLevel = GetFarthestLevel();
            int mapIndex = Singleton<MapController>.Instance.levelNumberBlackBoardCached;
            // Index of the last node: a map with 20 nodes gives 19, and farthestLevel equal to
            // this marks the final level finished.
            int totalNodes = Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap()) - 1;

            // Both win and loss are false unless the player came back from a game, so plain map
            // entry satisfies neither AfterWin nor AfterLose.
            bool hasBeenLoose = (!Singleton<MapController>.Instance.isWinBlackboardCached &&
                Singleton<MapController>.Instance.cameFromGameBlackBoardCached == true);

            bool hasBeenWon = (Singleton<MapController>.Instance.isWinBlackboardCached &&
                Singleton<MapController>.Instance.cameFromGameBlackBoardCached == true);

            // True when the cached level number is one past the farthest finished level, e.g.
            // mapIndex 8 with farthestLevel 7.
            bool isMapFarthestLevelBlackBoardCached = farthestLevel == mapIndex - 1;

            if (customAction.ocurrence == MapEventData.OccurrenceType.AfterWinLastLevel) // Cuando aparezca por primera vez en la historia
            {
                bool ganoUltimoNivel = (Singleton<MapController>.Instance.isWinBlackboardCached &&
                                        Singleton<MapController>.Instance.isFarthestLevelBlackBoardCached);



                // Requires the final level finished, the cached level at the frontier, and a win
                // on the farthest level.
                return farthestLevel == totalNodes && isMapFarthestLevelBlackBoardCached && ganoUltimoNivel;

            }
            else if (customAction.ocurrence == MapEventData.OccurrenceType.CompletedWorld) // Cuando termino al 100% el mapa 
            {
                // With the final level finished, this passes when not coming from a game, or when
                // coming from a game where either the cached level is not at the frontier or
                // MapController's farthest flag is off.
                var condition = farthestLevel == totalNodes && (
                                                             (!isMapFarthestLevelBlackBoardCached && BlackBoard.Instance.cameFromGame)
                                                             || (isMapFarthestLevelBlackBoardCached && !Singleton<MapController>.Instance.isFarthestLevelBlackBoardCached && BlackBoard.Instance.cameFromGame)
                                                             || (!BlackBoard.Instance.cameFromGame)
                                                         );

                return condition;
            }
            else if (customAction.ocurrence == MapEventData.OccurrenceType.AnyTime) // Siempre se debe cumplir aquello que se está validando
            {
                // No mas evaluacion
            }
            else if (customAction.ocurrence == MapEventData.OccurrenceType.Once) // La primera vez en la que se cumpla, debe realizarse
            {
                // Once behaves like AnyTime until the start level has more than one star, then it
                // is always rejected.
                if (WasPlayedOnce(_customAction))
                {
                    Debug.Log(_customAction.custom_action_key + " was played once. cancelling. ");
                    return false;
                }
            }
            else if (customAction.ocurrence == MapEventData.OccurrenceType.NONE)
            {
                // NONE only logs; evaluation still continues through the range checks.
                Debug.LogError(_customAction.custom_action_key + " NOT PROPERLY CONFIGURED. OCURRENCE: " + customAction.ocurrence);
            }

            // Y solo para este momento
            if (customAction.range == MapEventData.RangeType.OnlyOne && farthestLevel + 1 == customAction.startLevelNumber) // Si el nivel a clavar es solamente este
            {
                // Frontier case: with farthestLevel 4 and startLevelNumber 5, the trigger must
                // match and the cached level must be at the frontier.
                return EvaluateWinLoseTrigger(customAction, hasBeenWon, hasBeenLoose) && isMapFarthestLevelBlackBoardCached;
            }
            else if (customAction.range == MapEventData.RangeType.OnlyOne && customAction.trigger == MapEventData.TriggerType.IsUnlocked)
            {
                // Only the start level's button is checked; if it is locked, the chain ends and
                // the method returns false.
                var mapButton = Singleton<MapController>.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(customAction.startLevelNumber - 1);

                if (mapButton != null && mapButton.IsUnlocked)
                {
                    return true;
                }
            }
            else if (customAction.range == MapEventData.RangeType.Ranged &&
                        farthestLevel + 1 >= customAction.startLevelNumber - 1 &&
                        farthestLevel + 1 <= customAction.endLevelNumber && customAction.trigger == MapEventData.TriggerType.IsUnlocked)
            {
                // The lower bound is one level looser than in the next branch: start 5 and end 9
                // accept farthestLevel + 1 from 4 through 9.
                var mapButton = Singleton<MapController>.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(customAction.startLevelNumber - 1);

                if (mapButton != null && mapButton.IsUnlocked)
                {
                    return true;
                }
            }
            else if (
                     customAction.range == MapEventData.RangeType.Ranged &&
                        farthestLevel + 1 >= customAction.startLevelNumber &&
                        farthestLevel + 1 <= customAction.endLevelNumber)
            {
                // With start 5 and end 9, farthestLevel + 1 must lie in 5..9 inclusive before the
                // trigger is tested.
                return EvaluateWinLoseTrigger(customAction, hasBeenWon, hasBeenLoose);
            }
            else if (customAction.range == MapEventData.RangeType.NONE)
            {
                // An unset range passes without further checks.
                return true;
            }

            return false;
        }

        /// <summary>
        /// AfterLose needs a loss, AfterWin needs a win, and any other trigger passes.
        /// </summary>
        private static bool EvaluateWinLoseTrigger(MapEventData _eventData, bool haveWon, bool haveLost)
        {
            if (_eventData.trigger == MapEventData.TriggerType.AfterLose)
            {
                return haveLost;
            }
            else
            if (_eventData.trigger == MapEventData.TriggerType.AfterWin)
            {
                return haveWon;
            }
            else
            {
                return true;
            }
        }

        void HandleOnAutoMovingEnded(bool notAutoMoving)
        {
            // Unsubscribes first, so each gate opening plays its staged actions once.
            MovePathCameraBehaviour.OnAutoMovingEnded -= HandleOnAutoMovingEnded;
            StartCoroutine(PlayProgrammedEvents(Singleton<MapController>.Instance.customActionEnterMapListener.ProgrammedUnlockGateActions,
                                                () =>
            {
                // Runs after the last staged action completes: it clears the staged list, then
                // opens the info panel of the opened gate's level.
                Singleton<MapController>.Instance.customActionEnterMapListener.ProgrammedUnlockGateActions.Clear();
                Singleton<MapController>.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(gateOpened).OpenButtonLevelInfo();
            }));
        }


        System.Collections.IEnumerator PlayProgrammedEvents(List<CustomActionEnterMap> _actions, Action _lastAction)
        {
            // Iterates over a snapshot, so clearing the staged list afterwards cannot disturb the
            // loop.
            foreach (var mapAction in _actions.ToList())
            {
                currentActionKey = mapAction.custom_action_key;
                currenActionCompleted = false;

                OnActionCompleted += OnCustomActionCompleted;
                mapAction.unityEvent.Invoke();

                // Waits until a completion with this key arrives; without one, later actions and
                // the final callback never run.
                yield return new WaitUntil(() => currenActionCompleted);
            }

            if (_lastAction != null) _lastAction();
        }

        void OnCustomActionCompleted(string _actionKey)
        {
            // Completions for other keys are ignored.
            if (_actionKey == currentActionKey)
            {
                currenActionCompleted = true;
            }
        }
    }
}
