/*
 * Queues character actions by priority and dispatches them from a coroutine. AskForTurn adds a
 * reservation to a pool sorted by ascending priority and starts ActionsExcuter if no scan is
 * running. The scan runs once per frame until the pool is empty. While any actions are executing,
 * it starts only reservations of the same priority, and it holds back those that need a stable
 * board until the board is stable. It also pauses everything while an actsAlone action runs.
 * CharacterBehaviour.OnCharacterDone leads to FinishAction, which lowers the executing count and
 * lifts the pause.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ElmeNex.Core.Utils;

namespace ObnoNex.Game.Turns
{
    public class CharactersDirector : MonoBehaviour
    {
        /// <summary>
        /// Pending reservations, ordered by ascending priority, with equal priorities kept in
        /// arrival order.
        /// </summary>
        public List<ActionReservation> actionsReservedPool;
        /// <summary>
        /// Dispatched actions whose character has not yet reported done; while this is above zero,
        /// only reservations matching currentActionPriority may start.
        /// </summary>
        int actionsExecuting;
        /// <summary>
        /// Every dispatched reservation; HandleOnCharacterDone searches it to match a finished
        /// character.
        /// </summary>
        List<ActionReservation> currentActionReservations;
        /// <summary>
        /// Set while an actsAlone action runs; the scan waits on it before dispatching anything
        /// else.
        /// </summary>
        bool actionBlocksFlow;
        int currentActionPriority;
        /// <summary>
        /// Keeps a second ActionsExcuter from starting while one is looping.
        /// </summary>
        bool isCheckingForActions;

        bool IsBoardStable
        {
            get
            {
                return Singleton<Match3Manager>.Instance.logic.IsBoardStable;
            }
        }

        void Awake()
        {
            actionsReservedPool = new List<ActionReservation>();
            currentActionReservations = new List<ActionReservation>();
            actionBlocksFlow = false;
            isCheckingForActions = false;

            // These events are static, so the matching removals in OnDestroy stop them calling
            // into a destroyed director.
            CharacterBehaviour.OnCharacterDone += HandleOnCharacterDone;
            Match3Logic.OnStableBoard += HandleOnStableBoard;
        }

        void Start()
        {
        }

        void OnDestroy()
        {
            CharacterBehaviour.OnCharacterDone -= HandleOnCharacterDone;
            Match3Logic.OnStableBoard -= HandleOnStableBoard;
            StopAllCoroutines();
        }

        void HandleOnCharacterDone(CharacterBehaviour character)
        {
            // Only the first matching reservation is finished, so one done event lowers the count
            // by exactly one.
            foreach (ActionReservation currentAction in currentActionReservations) {
                if (character == currentAction.behaviour.myCharacterBehaviour) {
                    FinishAction(currentAction);
                    break;
                }
            }
        }

        void HandleOnStableBoard()
        {
            // Starts a scan only if none is running; a running scan already rechecks board
            // stability every frame.
            if (!isCheckingForActions) {
                StartCoroutine(ActionsExcuter());
            }
        }
            
        public void AskForTurn(ActionReservation actionReservation)
        {
            // Reservations without a behaviour are dropped because the scan reads its
            // WaitForStableBoardToDoAction; the log below also reads action.Method, so action must
            // not be null.
            if (actionReservation == null || actionReservation.behaviour == null) {
                return;
            }

            Debug.Log("<color=yellow>AskForTurn " + actionReservation.action.Method.Name + " for behaviour " + actionReservation.behaviour.name + "</color>");

            ActionAdderToPool(actionReservation);

            if (!isCheckingForActions) {
                StartCoroutine(ActionsExcuter());
            }
        }

        public IEnumerator ActionsExcuter()
        {
            List<ActionReservation> toRemoveActionReservations = new List<ActionReservation>();
            isCheckingForActions = true;

            while (actionsReservedPool.Count > 0) {
                while (actionBlocksFlow) {
                    yield return null;
                }

                for(int i = 0; i < actionsReservedPool.Count; i++) {
                    // Example: pool priorities [1, 1, 2] with nothing running: both 1s start,
                    // currentActionPriority becomes 1, and the scan stops at the 2 until
                    // actionsExecuting drops back to 0.
                    if (actionsExecuting > 0 && actionsReservedPool[i].priority != currentActionPriority) {
                        break;
                    }

                    // A reservation that waits for a stable board is skipped, not removed, while
                    // the board is unstable, so later entries can start ahead of it.
                    if (!actionsReservedPool[i].GetIfWaitForStableBoard()) {
                        currentActionPriority = actionsReservedPool[i].priority;
                        currentActionReservations.Add(actionsReservedPool[i]);
                        if (actionsReservedPool[i].actsAlone) {
                            // The flag is set before the action is invoked, so a done event raised
                            // during the call can already clear it.
                            actionBlocksFlow = true;
                        }
                        InvokeAction(actionsReservedPool[i].action);
                        toRemoveActionReservations.Add(actionsReservedPool[i]);
                        // Once an actsAlone action starts, nothing else begins in the same pass.
                        if (actionsReservedPool[i].actsAlone) {
                            break;
                        }
                    } else if (actionsReservedPool[i].GetIfWaitForStableBoard() && Singleton<Match3Manager>.Instance.logic.IsBoardStable) {
                        currentActionPriority = actionsReservedPool[i].priority;
                        currentActionReservations.Add(actionsReservedPool[i]);
                        if (actionsReservedPool[i].actsAlone) {
                            actionBlocksFlow = true;
                        }
                        InvokeAction(actionsReservedPool[i].action);
                        toRemoveActionReservations.Add(actionsReservedPool[i]);
                        if (actionsReservedPool[i].actsAlone) {
                            break;
                        }
                    }
                }

                // Removal happens after the scan and walks backwards, so RemoveAt never shifts
                // entries still to be checked.
                for (int i = actionsReservedPool.Count - 1; i >= 0; i--) {
                    if (toRemoveActionReservations.Contains(actionsReservedPool[i])) {
                        actionsReservedPool.RemoveAt(i);
                    }
                }
                toRemoveActionReservations.Clear();

                // The loop ends only when the pool is empty; isCheckingForActions is cleared after
                // that.
                yield return null;
            }

            isCheckingForActions = false;
        }

        void FinishAction(ActionReservation actionReservation)
        {
            // The reservation argument is not read; any done event lowers the count and lifts an
            // actsAlone pause.
            actionsExecuting--;

            if (actionBlocksFlow) {
                actionBlocksFlow = false;
            }
        }

        void InvokeAction(Action action)
        {
            actionsExecuting++;
            action();
        }
            
        /// <summary>
        /// Inserts before the first entry with a strictly higher priority: adding 2 to [1, 3] gives
        /// [1, 2, 3], and adding 3 to that gives [1, 2, 3, 3].
        /// </summary>
        void ActionAdderToPool(ActionReservation actionReservation)
        {
            bool added = false;
            for (int i = 0; i < actionsReservedPool.Count; i++) {
                if (actionReservation.priority < actionsReservedPool[i].priority) {
                    actionsReservedPool.Insert(i, actionReservation);
                    added = true;
                    break;
                }
            }

            if (!added) {
                actionsReservedPool.Add(actionReservation);
            }
        }
    }

    /// <summary>
    /// One queued action: the callback, the behaviour that owns it, its priority (lower numbers run
    /// earlier) and whether it must run alone.
    /// </summary>
    public class ActionReservation
    {
        public Action action;
        public AbstractBaseBehaviour behaviour;
        public int priority;
        public bool blocksInput;
        public bool actsAlone;

        public ActionReservation(Action _action, AbstractBaseBehaviour _behaviour, int _priority, bool _blocksInput, bool _actsAlone) {
            this.action = _action;
            this.behaviour = _behaviour;
            this.priority = _priority;
            this.blocksInput = _blocksInput;
            this.actsAlone = _actsAlone;
        }

        public bool GetIfWaitForStableBoard()
        {
            return behaviour.WaitForStableBoardToDoAction;
        }
    }
}
