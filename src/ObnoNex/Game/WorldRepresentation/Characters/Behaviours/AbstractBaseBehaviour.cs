using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using Core.Json.Levels.CharactersSerializer;
using ObnoNex.Game.Turns;

namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours
{
    /// <summary>
    /// Something a character does on the board. When its trigger fires (an action controller beside
    /// it: tiles collected, turns passed) it asks the CharactersDirector for a turn; the director
    /// calls Execute in priority order, the behaviour does its action and reports back through its
    /// CharacterBehaviour (OnCharacterDone) when it is done. While it acts it may hold the player's
    /// input.
    /// </summary>
    public abstract class AbstractBaseBehaviour : MonoBehaviour
    {
        /// <summary>
        /// A behaviour starts its action (listeners may still disable it: the action is skipped).
        /// </summary>
        public static event Action<AbstractBaseBehaviour> OnActionStarted;
        public static event Action<AbstractBaseBehaviour> OnActionFinished;

        [Header("Turn")]
        /// <summary>
        /// Lower acts first.
        /// </summary>
        public int priority = 0;
        public bool blocksInput = true;
        /// <summary>
        /// Nothing else starts while this action runs.
        /// </summary>
        public bool actsAlone = false;
        [SerializeField]
        private bool waitForStableBoardToDoAction = true;

        /// <summary>
        /// Slot of the character in the layout.
        /// </summary>
        [HideInInspector]
        public int position;
        [HideInInspector]
        public int boardNumber;

        private CharacterBehaviour characterBehaviour;
        private bool isEnabled = true;
        private bool isActing;
        private bool isHoldingInput;
        private int turnCount;

        #region Properties
        public CharacterBehaviour myCharacterBehaviour
        {
            get
            {
                if (characterBehaviour == null)
                {
                    characterBehaviour = GetComponentInParent<CharacterBehaviour>();
                }
                return characterBehaviour;
            }
        }

        public bool WaitForStableBoardToDoAction
        {
            get { return waitForStableBoardToDoAction; }
        }

        /// <summary>
        /// Actions done so far (the one running included).
        /// </summary>
        public int TurnCount
        {
            get { return turnCount; }
        }
        #endregion

        #region MonoBehaviour
        protected virtual void OnDestroy()
        {
            ReleaseInput();
        }
        #endregion

        #region Public
        public virtual void InitComponent(AbstractCharacterSerializer jsonData, int boardNumber)
        {
            this.boardNumber = boardNumber;
            if (jsonData != null)
            {
                position = jsonData.position;
            }
        }

        public void DisableBehaviour()
        {
            isEnabled = false;
        }

        /// <summary>
        /// Queues the action in the CharactersDirector.
        /// </summary>
        public void AskForTurn()
        {
            if (!isEnabled)
            {
                return;
            }
            CharactersDirector director = GetDirector();
            director.AskForTurn(new ActionReservation(Execute, this, priority, blocksInput, actsAlone));
        }

        /// <summary>
        /// Called by the director when the turn comes.
        /// </summary>
        public void Execute()
        {
            turnCount++;
            isActing = true;
            if (blocksInput)
            {
                HoldInput();
            }
            if (OnActionStarted != null)
            {
                OnActionStarted(this);
            }
            if (!isEnabled)
            {
                FinishAction();
                return;
            }
            DoAction();
        }

        /// <summary>
        /// The player may move again before the action is over.
        /// </summary>
        public void EnableInputEarly()
        {
            ReleaseInput();
        }
        #endregion

        #region Protected
        protected abstract void DoAction();

        protected void FinishAction()
        {
            if (!isActing)
            {
                return;
            }
            isActing = false;
            ReleaseInput();
            if (OnActionFinished != null)
            {
                OnActionFinished(this);
            }
            if (myCharacterBehaviour != null)
            {
                myCharacterBehaviour.BehaviourDone(this);
            }
        }

        #endregion

        #region Private
        private void HoldInput()
        {
            if (!isHoldingInput && Match3Manager.IsInstanceValid && Match3Manager.Instance.tileSwitchInput != null)
            {
                Match3Manager.Instance.tileSwitchInput.DisableInput(this);
                isHoldingInput = true;
            }
        }

        private void ReleaseInput()
        {
            if (isHoldingInput && Match3Manager.IsInstanceValid && Match3Manager.Instance.tileSwitchInput != null)
            {
                Match3Manager.Instance.tileSwitchInput.EnableInput(this);
            }
            isHoldingInput = false;
        }

        private static CharactersDirector GetDirector()
        {
            CharactersDirector director = FindObjectOfType<CharactersDirector>();
            if (director == null)
            {
                director = new GameObject("CharactersDirector").AddComponent<CharactersDirector>();
            }
            return director;
        }
        #endregion
    }
}
