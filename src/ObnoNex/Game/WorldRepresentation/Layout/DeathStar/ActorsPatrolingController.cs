/*
 * Makes two loaded actors take turns patrolling. Loader callbacks store each actor's controller.
 * Once both loaders report Loaded, the first actor gets the Patrol trigger a single time. From
 * then on, StartOtherPatrol passes the turn to whichever actor did not send it, until a win stops
 * the chain.
 */
namespace ObnoNex.Game.WorldRepresentation.Layout.DeathStar
{
    using UnityEngine;
    using WorldRepresentation.Characters.ActorsCoreMemory;

    public class ActorsPatrolingController : MonoBehaviour
    {
    #region FIELDS

        [SerializeField][Header("")][Space(5)]
        protected ActorLoader actor1Loader;

        [SerializeField] protected ActorLoader actor2Loader;
        [SerializeField] protected AbstractIdleActorController actor1Controller;
        [SerializeField] protected AbstractIdleActorController actor2Controller;
        [SerializeField] protected float waitTimeToActor1 = 1.0f;
        [SerializeField] protected float waitTimeToActor2 = 1.0f;
        /// <summary>
        /// Guards against starting the first patrol twice when both load callbacks reach the check.
        /// </summary>
        private bool allLoaded;
        private bool haveWon;
    #endregion

    #region PRIVATE_METHODS
        private void Awake()
        {
            if (actor1Loader)
            {
                actor1Loader.OnLoadedActor += HandleOnActor1Loaded;
            }

            if (actor2Loader)
            {
                actor2Loader.OnLoadedActor += HandleOnActor2Loaded;
            }

            Match3Logic.OnWinGame += HandleOnWin;
        }

        private void OnDestroy()
        {
            if (actor1Loader)
            {
                actor1Loader.OnLoadedActor -= HandleOnActor1Loaded;
            }

            if (actor2Loader)
            {
                actor2Loader.OnLoadedActor -= HandleOnActor2Loaded;
            }

            Match3Logic.OnWinGame -= HandleOnWin;
        }

        protected void HandleOnActor1Loaded(GameObject _instance)
        {
            actor1Controller = _instance.GetComponent<AbstractIdleActorController>();
            CheckAllCharactersLoaded();
        }

        protected void HandleOnActor2Loaded(GameObject _instance)
        {
            actor2Controller = _instance.GetComponent<AbstractIdleActorController>();
            CheckAllCharactersLoaded();
        }

        public void HandleOnWin()
        {
            haveWon = true;
        }

        /// <summary>
        /// Called with the Animator of the actor that finished; an Animator belonging to neither
        /// actor changes nothing. After HandleOnWin sets haveWon, the hand-off stops, so the
        /// current patrol is the last.
        /// </summary>
        public void StartOtherPatrol(Animator _sender)
        {
            if (!haveWon)
            {
                if (_sender == actor1Controller.myAnimator)
                {
                    StartPatrol(actor2Controller);
                }

                if (_sender == actor2Controller.myAnimator)
                {
                    StartPatrol(actor1Controller);
                }
            }
        }

        private void CheckAllCharactersLoaded()
        {
            if (allLoaded)
            {
                return;
            }

            // Reads Loaded on both loaders, so both must be assigned even though Awake tolerates a
            // missing one.
            if (actor1Loader.Loaded && actor2Loader.Loaded)
            {
                allLoaded = true;
                StartPatrol(actor1Controller);
            }
        }

        protected void StartPatrol(AbstractIdleActorController actorController)
        {
            // The trigger name is fixed here, so the actors' Animator controllers need a trigger
            // called Patrol.
            actorController.myAnimator.SetTrigger("Patrol");
        }
    #endregion
    }
}
