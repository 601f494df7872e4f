/*
 * Alternates an "Enter" trigger between two peckers animators after a random pause. Awake hooks
 * both actor loaders so each loaded instance's Animator replaces the serialized one. Start and
 * EndedPeckers each run one DoEnter pass, and the shared upPeckersEntered flag decides which
 * animator gets the next trigger. OnDestroy stops the moving audio event, unhooks the loaders and
 * stops any pending wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex;

using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
    public class PeckersBB8Controller : MonoBehaviour
    {
        #region Inspector Variables
        public string moveAudioEvent = "JakkuLayout_BB8_Moving";

        #endregion

        #region Serialized Fields

        [SerializeField]
        [Header("Loaders References")]
        [Space(5)]
        protected ActorLoader downPeckersLoader;
        [SerializeField]
        protected ActorLoader upPeckersLoader;

        [SerializeField]
        [Header("Loaded Animators")]
        protected Animator downPeckers;
        [SerializeField]
        protected Animator upPeckers;


        [SerializeField]
        [Header("Parameters")]
        protected float delayBetweenAnims;
        private bool upPeckersEntered = false;
        #endregion

        #region Private Variables
        private AudioSource movingSource;

        /// <summary>
        /// The handlers are kept in fields so OnDestroy removes the same delegate instances Awake
        /// added; a new lambda there would not match and would stay subscribed.
        /// </summary>
        private Action<GameObject> loadDownPecker;
        private Action<GameObject> loadUpPecker;

        #endregion

        private void Awake()
        {
            loadDownPecker = (instance) =>
            {
                downPeckers = instance.GetComponent<Animator>();
            };

            loadUpPecker = (instance) =>
            {
                upPeckers = instance.GetComponent<Animator>();
                
            };

            downPeckersLoader.OnLoadedActor += loadDownPecker;
            upPeckersLoader.OnLoadedActor += loadUpPecker;
        }

        private void OnDestroy()
        {
            AudioEventsBroadcaster.SendAudioEvent(moveAudioEvent, MasterSoundManager.EventOption.STOP);

            // Unity's overloaded null check also skips loaders that were already destroyed during
            // teardown.
            if (downPeckersLoader != null) downPeckersLoader.OnLoadedActor -= loadDownPecker;

            if (upPeckersLoader != null) upPeckersLoader.OnLoadedActor -= loadUpPecker;

            StopAllCoroutines();
        }

        // Use this for initialization
        void Start()
        {
            StartCoroutine(DoEnter());
        }


        public void EndedPeckers()
        {
            StartCoroutine(DoEnter());
        }



        private IEnumerator DoEnter()
        {
            // Float Random.Range can return either bound, so with delayBetweenAnims 4 the wait
            // lies between 2 and 4 seconds; at 0 the trigger fires on the next frame.
            yield return new WaitForSeconds(UnityEngine.Random.Range(delayBetweenAnims / 2, delayBetweenAnims));

            if (!upPeckersEntered) upPeckers.SetTrigger("Enter");
            else downPeckers.SetTrigger("Enter");
            // Flipping after the trigger makes successive passes alternate: the first enters
            // upPeckers, the second downPeckers, the third upPeckers again.
            upPeckersEntered = !upPeckersEntered;
        }
    }
}
