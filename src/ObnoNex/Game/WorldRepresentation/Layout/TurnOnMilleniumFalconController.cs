/*
 * Runs a two-stage button sequence in which each stage succeeds only if its matching loaded flag
 * is already set; otherwise a cancel sound plays. Awake subscribes to the Rey and BB8 loaders to
 * capture their Animators and to the static button event, whose event name selects the stage. A
 * first-stage success triggers LightsOn on Rey and a second-stage success triggers Win. The
 * lightsOn and win flags let each stage fire at most once, and the second stage does not depend on
 * the first.
 */
using System;
using UnityEngine;

using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
    public class TurnOnMilleniumFalconController : MonoBehaviour
    {
        #region Public Variables

        [Header("")]
        [Space(5)]
        public Animator reyAnimator = null;
        public Animator bb8Animator = null;
        public Animator lightsAnimator = null;

        public ActorLoader reyActorLoader = null;
        public ActorLoader bb8ActorLoader = null;
        public ActorLoader lightsActorLoader = null;

        #endregion

        #region Serialized Fields

        [SerializeField]
        protected bool firstButtonLoaded;
        [SerializeField]
        protected bool secondButtonLoaded;

        [SerializeField]
        protected bool lightsOn;
        [SerializeField]
        protected bool win;
    
        #endregion
    
        #region MonoBehaviour

        void Awake()
        {
            if (reyActorLoader) reyActorLoader.OnLoadedActor += HandleOnReyLoaded;
            if (bb8ActorLoader) bb8ActorLoader.OnLoadedActor += HandleOnBB8Loaded;

            // The button event is static, so this subscription outlives the object unless
            // OnDestroy removes it; method groups unsubscribe correctly because delegates compare
            // by target and method.
            ButtonMilleniumFalconBehaviour.OnButtonFalconClicked += HandleOnButtonFalconClicked;
        }

        void OnDestroy()
        {
            if (reyActorLoader) reyActorLoader.OnLoadedActor -= HandleOnReyLoaded;
            if (bb8ActorLoader) bb8ActorLoader.OnLoadedActor -= HandleOnBB8Loaded;

            ButtonMilleniumFalconBehaviour.OnButtonFalconClicked -= HandleOnButtonFalconClicked;
        }

        #endregion

        #region Handles

        protected void HandleOnReyLoaded(GameObject rey)
        {
            // Unity's bool check skips null or destroyed instances, leaving the previous Animator
            // in place.
            if (rey)
            {
                reyAnimator = rey.GetComponent<Animator>();
            }
        }

        protected void HandleOnBB8Loaded(GameObject bb8)
        {
            if (bb8)
            {
                bb8Animator = bb8.GetComponent<Animator>();
            }
        }

        protected void HandleOnButtonFalconClicked(string eventName)
        {
            // Event names other than these two are ignored.
            if (eventName == "OnFirstStageCompleted")
            {
                OnFirstButtonClicked();
            }
            else if(eventName == "OnSecondStageCompleted")
            {
                OnSecondButtonClicked();
            }
        }

        #endregion

        #region Controller Methods

        /// <summary>
        /// Besides setting the flag that lets the first click succeed, this plays BB8's Action
        /// animation, so bb8Animator must already be assigned or SetTrigger throws.
        /// </summary>
        protected void OnFirstButtonLoaded()
        {
            firstButtonLoaded = true;
            bb8Animator.SetTrigger("Action");
        }

        protected void OnFirstButtonClicked()
        {
            if (lightsOn) return; //Already turned on.

            // Without the loaded flag the click is rejected and lightsOn stays false, so a later
            // click can still succeed.
            if (firstButtonLoaded)
            {
                reyAnimator.SetTrigger("LightsOn");
                lightsOn = true;
            }
            else
            {
                AudioEventsBroadcaster.SendAudioEvent("JakkuLayout_MF_Button_Cancel", MasterSoundManager.EventOption.PLAY);
            }
        }

        protected void OnSecondButtonLoaded()
        {
            secondButtonLoaded = true;
        }

        protected void OnSecondButtonClicked()
        {
            if (win) return; //Already won.

            // Success depends only on secondButtonLoaded, not on lightsOn, so Win can fire before
            // the lights are on.
            if (secondButtonLoaded)
            {
                reyAnimator.SetTrigger("Win");
                win = true;
            }
            else
            {
                AudioEventsBroadcaster.SendAudioEvent("JakkuLayout_MF_Button_Cancel", MasterSoundManager.EventOption.PLAY);
            }
        }

        #endregion
    }
}
