/*
 * Plays short character reactions on the board when special tiles are destroyed. Awake subscribes
 * to three ActorLoader instances, whose load callbacks store each spawned object's
 * AbstractIdleActorController. Destroying a directional tile alternates between two scare
 * sequences, and destroying a bomb plays an attack. Both reactions share a 10-second cooldown and
 * are blocked while any worm or droid animation is still running. Animation start and end
 * callbacks keep the two busy counters.
 */
namespace ObnoNex.Game.WorldRepresentation.Layout
{
    using UnityEngine;
    using WorldRepresentation.Characters.ActorsCoreMemory;

    public class BB8AndWormAtNightController : MonoBehaviour
    {
        [SerializeField] [Header("")] [Space(5)]
        protected ActorLoader worm1Loader;
        [SerializeField]
        protected ActorLoader worm2Loader;
        [SerializeField]
        protected ActorLoader actorLoader;

        [SerializeField] protected AbstractIdleActorController worm1Controller;
        [SerializeField] protected AbstractIdleActorController worm2Controller;
        [SerializeField]
        protected AbstractIdleActorController actorController;

        /// <summary>
        /// Time.timeSinceLevelLoad of the last triggered reaction, shared by the directional and
        /// bomb handlers. Because it starts at 0, nothing plays in the first 10 seconds after the
        /// level loads.
        /// </summary>
        private float lastTimeWorm = 0;
        private bool actionFlag;

        /// <summary>
        /// Count animations that have started but not ended; any value other than zero, including a
        /// negative one from an unmatched end call, blocks new reactions.
        /// </summary>
        private int wormOccupied=0;
        private int droidOccupied=0;

        [SerializeField]
        protected string actorUpTrigger = "Up";

        [SerializeField]
        protected string actorScareLeftTrigger = "ScareLeft";

        [SerializeField]
        protected string actorScareRightTrigger = "ScareRight";

        [SerializeField]
        protected string actorAttackTrigger = "Attack";

    #region PRIVATE_METHODS

        private void Awake()
        {
            if (worm1Loader)
            {
                worm1Loader.OnLoadedActor += HandleOnWorm1Loaded;
            }
            if (worm2Loader)
            {
                worm2Loader.OnLoadedActor += HandleOnWorm2Loaded;
            }
            if (actorLoader)
            {
                actorLoader.OnLoadedActor += HandleOnActorLoaded;
            }
        }

        private void OnDestroy()
        {
            if (worm1Loader)
            {
                worm1Loader.OnLoadedActor -= HandleOnWorm1Loaded;
            }
            if (worm2Loader)
            {
                worm2Loader.OnLoadedActor -= HandleOnWorm2Loaded;
            }
            if (actorLoader)
            {
                actorLoader.OnLoadedActor -= HandleOnActorLoaded;
            }
        }

        public void HandleOnWin()
        {
        }

        public void HandleOnDirectionalDestroyed(AbstractTile tile)
        {
            if (tile.tileType == TileType.DirectionalHorizontal || tile.tileType == TileType.DirectionalVertical)
            {
                // Cooldown trace: a directional tile at 12 s gives 12 - 0 > 10, so ShowAction runs
                // and lastTimeWorm becomes 12. Another at 20 s gives 8 and is skipped, and one at
                // 22.5 s gives 10.5 and runs.
                if (Time.timeSinceLevelLoad - lastTimeWorm > 10 && wormOccupied==0 && droidOccupied==0)
                {
                    ShowAction();
                    lastTimeWorm = Time.timeSinceLevelLoad;
                }
            }
        }

        public void HandleOnBombDestroyed(AbstractTile tile)
        {
            if (tile.tileType == TileType.Bomb)
            {
                if (Time.timeSinceLevelLoad - lastTimeWorm > 10 && wormOccupied == 0 && droidOccupied == 0)
                {
                    AttackWorm2();
                    // A bomb resets the same timer, so a bomb reaction also delays the next
                    // directional one.
                    lastTimeWorm = Time.timeSinceLevelLoad;
                }
            }
        }

        protected void HandleOnWorm1Loaded(GameObject _instance)
        {
            // Overwrites any controller assigned in the Inspector with the one on the loaded
            // instance; GetComponent returns null if that instance has none.
            worm1Controller = _instance.GetComponent<AbstractIdleActorController>();
        }

        protected void HandleOnWorm2Loaded(GameObject _instance)
        {
            worm2Controller = _instance.GetComponent<AbstractIdleActorController>();
        }

        protected void HandleOnActorLoaded(GameObject _instance)
        {
            actorController = _instance.GetComponent<AbstractIdleActorController>();
        }
        
        /// <summary>
        /// actionFlag starts false, so the first call shows worm 1, the second worm 2, and so on.
        /// </summary>
        protected void ShowAction()
        {
            if (!actionFlag)
            {
                ShowWorm1();
            }
            else
            {
                ShowWorm2();
            }
            actionFlag = !actionFlag;
        }
        
        /// <summary>
        /// The worm gets its up trigger followed by a scare trigger, and the main actor gets the
        /// same scare trigger; the controllers used must already be set or the call throws.
        /// </summary>
        protected void ShowWorm1()
        {
            
            worm1Controller.myAnimator.SetTrigger(actorUpTrigger);
            worm1Controller.myAnimator.SetTrigger(actorScareRightTrigger);
            actorController.myAnimator.SetTrigger(actorScareRightTrigger);
        }
        protected void ShowWorm2()
        {
            worm2Controller.myAnimator.SetTrigger(actorUpTrigger);
            worm2Controller.myAnimator.SetTrigger(actorScareLeftTrigger);
            actorController.myAnimator.SetTrigger(actorScareLeftTrigger);
        }
        
        protected void AttackWorm2()
        {            
            worm2Controller.myAnimator.SetTrigger(actorAttackTrigger);
            actorController.myAnimator.SetTrigger(actorAttackTrigger);
        }
        
        public void OnWormAnimationStarted()
        {
            wormOccupied++;
        }
        
        public void OnWormAnimationEnded()
        {
            wormOccupied--;
        }
        
        public void OnDroidAnimationStarted()
        {
            droidOccupied++;
        }
        
        public void OnDroidAnimationEnded()
        {
            droidOccupied--;
        }

        #endregion
    }
}
