/*
 * Base component for actor visuals that fires Animator triggers in response to static game events:
 * level loaded, loading screen ended, game won, and player or enemy extra moves. Awake either
 * initializes at once when the match-3 engine is already initialized or defers to
 * Match3Logic.OnLevelLoaded, and initialization subscribes to OnWinGame. Start adds the extra-move
 * handlers, and OnDestroy removes every static subscription. Subclasses extend it through
 * Configure, InitComponent and LaunchTriggerEvent.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using System.Collections.Generic;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    public class AbstractIdleActorController : MonoBehaviour
    {
        /// <summary>
        /// Leaving this null or empty skips the loading-screen handling entirely.
        /// </summary>
        public string onEndedLoadingScreenTrigger;

        [Header("Generic Actor References")]
        public Animator myAnimator;
        public ParticleSystem myParticle;

        [Header("Generic Actor Configuration")]
        public string onExtraMove = string.Empty;
        public string onEnemyExtraMove = string.Empty;
        public string onWinTrigger = "Win";

        #region Protected methods

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, so the Animator is
        /// prefilled from the same GameObject.
        /// </summary>
        protected virtual void Reset()
        {
            myAnimator = GetComponent<Animator>();
        }
        protected virtual void Awake()
        {
            try
            {
                //We need to check if we can init our component or we need to wait for OnLevelLoaded action
                if (Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.logic != null && Singleton<Match3Manager>.Instance.logic.isMatch3EngineInitialized)
                {
                    this.HandleOnLevelLoaded();
                }
                else
                {
                    // The engine is not ready yet, so initialization waits for the level-loaded
                    // event; OnDestroy removes this handler in either case.
                    Match3Logic.OnLevelLoaded += this.HandleOnLevelLoaded;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is rethrown as a plain System.Exception carrying the original
                // message prefixed with the method name.
                throw new System.Exception("AbstractIdleActorController.Awake exception " + ex.Message);
            }

            // Runs in both branches, independent of the match-3 state.
            SubscribeToLoadingScreenAction();
        }

        private void Start()
        {
            BattleController.OnPlayerGotExtraMove += BattleController_OnPlayerGotExtraMove;
            BattleController.OnEnemyGotExtraMove += BattleController_OnEnemyGotExtraMove;
        }

        /// <summary>
        /// Both extra-move handlers do nothing when their trigger name is empty or no Animator is
        /// assigned.
        /// </summary>
        void BattleController_OnEnemyGotExtraMove()
        {
            if (!string.IsNullOrEmpty(this.onEnemyExtraMove) && this.myAnimator != null)
            {
                this.myAnimator.SetTrigger(this.onEnemyExtraMove);
            }
        }

        void BattleController_OnPlayerGotExtraMove()
        {
            if (!string.IsNullOrEmpty(this.onExtraMove) && this.myAnimator != null)
            {
                this.myAnimator.SetTrigger(this.onExtraMove);
            }
        }

        /// <summary>
        /// Base version ignores the list; ActorLoader calls it only with a non-null, non-empty
        /// list.
        /// </summary>
        public virtual void Configure(List<string> _configuration)
        {

        }

        /// <summary>
        /// True only for a non-null list with at least one entry.
        /// </summary>
        protected bool CheckConfigurationValid(List<string> _configuration)
        {
            return _configuration != null && _configuration.Count > 0;
        }
        
        /// <summary>
        /// Static events hold a reference to this component, so every handler is removed here;
        /// removing one that was never added has no effect.
        /// </summary>
        protected virtual void OnDestroy()
        {
            Match3Logic.OnLevelLoaded -= this.HandleOnLevelLoaded;
            BattleController.OnPlayerGotExtraMove -= BattleController_OnPlayerGotExtraMove;
            BattleController.OnEnemyGotExtraMove -= BattleController_OnEnemyGotExtraMove;
            this.Unsubscribe();
        }

        protected virtual void InitComponent()
        {
            this.Subscribe();
        }

        private void HandleOnLevelLoaded()
        {
            this.InitComponent();
        }

        private void HandleOnEndedLoadingScreen()
        {
            // Reached only when onEndedLoadingScreenTrigger is non-empty, as checked in
            // SubscribeToLoadingScreenAction.
            this.myAnimator.SetTrigger(this.onEndedLoadingScreenTrigger);
        }

        public virtual void Handle_OnWinGame()
        {
            // Removes itself first, so one subscription fires the win trigger at most once.
            Match3Logic.OnWinGame -= Handle_OnWinGame;

            if (!string.IsNullOrEmpty(this.onWinTrigger) && this.myAnimator != null)
            {
                this.myAnimator.SetTrigger(this.onWinTrigger);
            }
        }

        public void PlayParticle()
        {
            if (myParticle != null)
            {

                // Passing true also plays the child particle systems.
                myParticle.Play(true);
            }
        }

        public void StopParticle()
        {
            if (myParticle != null)
            {
                myParticle.Stop();
            }
        }

        #endregion

        #region Handlers

        protected void Subscribe()
        {
            Match3Logic.OnWinGame += Handle_OnWinGame;
        }

        protected void SubscribeToLoadingScreenAction()
        {
            if (!string.IsNullOrEmpty(this.onEndedLoadingScreenTrigger))
            {
                // With no loading screen instanced, the trigger fires immediately instead of
                // waiting for OnEndedLoadingScreen.
                if (!ObnoNex.Menu.Loading.LoadingScreen.isInstanced())
                {
                    this.HandleOnEndedLoadingScreen();
                }
                else
                {
                    ObnoNex.Menu.Loading.LoadingScreen.OnEndedLoadingScreen += this.HandleOnEndedLoadingScreen;
                }
            }
        }

        protected void Unsubscribe()
        {
            Match3Logic.OnWinGame -= Handle_OnWinGame;
            ObnoNex.Menu.Loading.LoadingScreen.OnEndedLoadingScreen -= this.HandleOnEndedLoadingScreen;
        }

        /// <summary>
        /// Common function used by all character that plays specific animations based on specific actions. Thus, every script contains now this function
        /// </summary>
        public virtual void LaunchTriggerEvent(int trigger)
        {

        }

        #endregion
    }
}
