using System;
using System.Collections.Generic;
using UnityEngine;
using Core.Json.Levels.CharactersSerializer;

namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours
{
    /// <summary>
    /// Root of a character of the board loaded from its level data (the layout puts it in its slot).
    /// InitComponent hands the character's data to its behaviours, their actors and action
    /// controllers; OnCharacterDone tells the CharactersDirector that one of its actions is over.
    /// </summary>
    public class CharacterBehaviour : MonoBehaviour
    {
        public static event Action<CharacterBehaviour> OnCharacterDone;

        /// <summary>
        /// Every character initialised and not destroyed.
        /// </summary>
        public static readonly List<CharacterBehaviour> allCharacters = new List<CharacterBehaviour>();

        private AbstractCharacterSerializer characterData;
        private int boardNumber;
        private bool initialized;

        #region Properties

        public int BoardNumber
        {
            get { return boardNumber; }
        }

        public int Position
        {
            get { return characterData != null ? characterData.position : 0; }
        }

        #endregion

        #region MonoBehaviour
        private void OnDestroy()
        {
            allCharacters.Remove(this);
        }
        #endregion

        #region Public
        /// <summary>
        /// Once per character: behaviours first, then the actors and the action controllers (which
        /// read their behaviour).
        /// </summary>
        public void InitComponent(AbstractCharacterSerializer data, int boardNumber)
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            characterData = data;
            this.boardNumber = boardNumber;
            if (!allCharacters.Contains(this))
            {
                allCharacters.Add(this);
            }

            foreach (AbstractBaseBehaviour behaviour in GetComponentsInChildren<AbstractBaseBehaviour>(true))
            {
                behaviour.InitComponent(data, boardNumber);
            }
            foreach (AbstractBaseBehaviourActor actor in GetComponentsInChildren<AbstractBaseBehaviourActor>(true))
            {
                actor.InitComponent(data, boardNumber);
            }
            foreach (CollectTilesActionController controller in GetComponentsInChildren<CollectTilesActionController>(true))
            {
                controller.InitComponent(data, boardNumber);
            }
            foreach (TurnActionController controller in GetComponentsInChildren<TurnActionController>(true))
            {
                controller.InitComponent(data, boardNumber);
            }
        }

        /// <summary>
        /// One of the character's behaviours has finished its action.
        /// </summary>
        public void BehaviourDone(AbstractBaseBehaviour behaviour)
        {
            if (OnCharacterDone != null)
            {
                OnCharacterDone(this);
            }
        }
        #endregion
    }
}
