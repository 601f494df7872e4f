using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ElmeNex.StatesMachine
{
    /// <summary>
    /// Finite state machine that lives as a component beside its owner. States are plain
    /// serializable objects: AddFSMState binds them to the owner and calls Init once; ChangeState
    /// calls Exit on the current state (with the next one), then Enter on the new one (with the
    /// parameters); RevertToPreviousState goes back to the state before. When the machine is
    /// destroyed with its GameObject, the current state gets OnDestroy.
    /// </summary>
    public class FSM : MonoBehaviour
    {
        #region States
        [Serializable]
        public class FSMState
        {
            protected MonoBehaviour owner;

            internal void Bind(MonoBehaviour _owner)
            {
                owner = _owner;
            }

            public virtual void Init()
            {
            }

            public virtual void Enter(Hashtable _parameters)
            {
            }

            public virtual void Exit(FSMState _nextState)
            {
            }

            public virtual void Update()
            {
            }

            public virtual void OnDestroy()
            {
            }
        }
        #endregion

        public string fsmName;

        private MonoBehaviour owner;
        private readonly List<FSMState> states = new List<FSMState>();
        private FSMState currentState;
        private FSMState previousState;

        public static FSM CreateFSM(MonoBehaviour _owner)
        {
            FSM fsm = _owner.gameObject.AddComponent<FSM>();
            fsm.owner = _owner;
            fsm.fsmName = _owner.GetType().Name + " FSM";
            return fsm;
        }

        public void AddFSMState(FSMState state)
        {
            if (state == null)
            {
                UnityEngine.Debug.LogError(string.Format("[FSM] {0}: a null state can not be added.", fsmName));
                return;
            }
            if (states.Contains(state))
            {
                return;
            }
            state.Bind(owner);
            states.Add(state);
            state.Init();
        }

        public void AddFSMState(FSMState[] newStates)
        {
            for (int i = 0; i < newStates.Length; i++)
            {
                AddFSMState(newStates[i]);
            }
        }

        /// <summary>
        /// A state that was never added is added (and initialised) first.
        /// </summary>
        public void ChangeState(FSMState nextState, Hashtable parameters)
        {
            if (nextState == null)
            {
                UnityEngine.Debug.LogError(string.Format("[FSM] {0}: can not change to a null state.", fsmName));
                return;
            }
            AddFSMState(nextState);
            if (currentState != null)
            {
                currentState.Exit(nextState);
            }
            if (currentState != nextState)
            {
                previousState = currentState;
            }
            currentState = nextState;
            currentState.Enter(parameters);
        }

        /// <summary>
        /// Goes back to the state that was current before the last change (after a pause, a popup).
        /// Does nothing when there is none.
        /// </summary>
        public void RevertToPreviousState()
        {
            if (previousState != null)
            {
                ChangeState(previousState, null);
            }
        }

        public FSMState GetCurrentState()
        {
            return currentState;
        }

        private void Update()
        {
            if (currentState != null)
            {
                currentState.Update();
            }
        }

        private void OnDestroy()
        {
            if (currentState != null)
            {
                currentState.OnDestroy();
            }
        }
    }
}
