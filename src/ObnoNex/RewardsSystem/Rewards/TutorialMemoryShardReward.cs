/*
 * Grants a soft-coin reward and plays a tutorial animation that flies a memory-shard particle from
 * a level button on the map to the next heroic level button. Execute handles the economy side on
 * its own. The LogiChain coroutine waits for a tutorial item to stop, then hands off to
 * MoveParticles, MoveToHeroic and LaunchParticle, which chain through tween completion callbacks
 * and coroutines. The continueLogicChain and currentLevel fields carry state between these steps.
 * Map input is disabled for the flight and re-enabled when the shard lands.
 */
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using Core.Json.Levels;
using ObnoNex.Maps;
using System.Collections;
using UnityEngine;

namespace ObnoNex.RewardsSystem.Rewards
{
    public class TutorialMemoryShardReward : RewardBehaviour
    {
        /// <summary>
        /// Prefab spawned at the starting level button; after a win its local rotation is reused
        /// for the spawned copy.
        /// </summary>
        [Header("References")]
        [SerializeField]
        GameObject particle ;
        /// <summary>
        /// Prefab spawned where the shard lands.
        /// </summary>
        [SerializeField]
        GameObject particleCollect;               
        /// <summary>
        /// Seconds MoveToHeroic waits after the 0.2 s rise before the long flight starts.
        /// </summary>
        [Header("Settings")]
        [SerializeField]
        float delayTime;
        /// <summary>
        /// Duration of the curved flight to the heroic button, eased with InCubic.
        /// </summary>
        [SerializeField]
        private float timeToReach;

        /// <summary>
        /// Raised as soon as the flight is started, not when it ends.
        /// </summary>
        public static event System.Action OnAddedMemoryShard;
        /// <summary>
        /// Raised last: after the landing effect, a 1.1 s wait, the camera move back and input
        /// being re-enabled.
        /// </summary>
        public static event System.Action OnMemoryShardRewardReached;        

        /// <summary>
        /// Set by any tutorial item stopping; LogiChain spins on it before spawning anything.
        /// </summary>
        private bool continueLogicChain;
        /// <summary>
        /// Start level index, kept so LaunchParticle can scroll the camera back to it.
        /// </summary>
        private int currentLevel; 

        private void Awake()
        {           
            // Subscribing in Awake means a stop that happens before LogiChain reaches its wait is
            // still seen, because the flag stays set.
            TutorialsManager.OnStopTutorialItem += TutorialsManager_OnStopTutorialItem;
        }

        private void OnDestroy()
        {            
            TutorialsManager.OnStopTutorialItem -= TutorialsManager_OnStopTutorialItem;

            // Guarded so that teardown does not touch a map controller that is already gone.
            if (Singleton<MapController>.IsInstanceValid)                
                Singleton<MapController>.Instance.lockAutoMove = false;
          
            // Stops pending MoveToHeroic or LaunchParticle coroutines, for example when the 8 s
            // Destroy arrives first.
            StopAllCoroutines();
        }

        private void TutorialsManager_OnStopTutorialItem(AbstractTutorialItem tutorialItem)
        {
            continueLogicChain = true;
        }

        /// <summary>
        /// Exec function of rewards
        /// </summary>
        override public bool Execute(string location, Reward reward)
        {
            // Adds reward.quantity soft coins, drops the named reward from the inbox for this
            // location, then saves so that both changes persist.
            Singleton<DordaTo>.Instance.paymentsManager.GiftSoftCoins(reward.quantity);
            Singleton<DordaTo>.Instance.memoryCard.inbox.RemoveReward(location, reward.name);
            Singleton<DordaTo>.Instance.SaveGame();
            return true;
        }      

        
        private IEnumerator LogiChain()
        {
            int levelIndex = 0;
            Quaternion rotation = Quaternion.identity;
                       
            LaunchInitAsyncExecution();

            // Control de que el booster tiene que empezar desde el nodo del que venia
            if (Singleton<BlackBoard>.Instance.isWin)
            {
                // LevelNumber is treated as 1-based here: level 5 gives index 4.
                levelIndex = Singleton<BlackBoard>.Instance.LevelNumber - 1;
                rotation = particle.transform.localRotation;                  
            }
            else
            {
                // Without a win, the flight starts from the farthest finished "coreMemories" level
                // on the current path.
                levelIndex = Singleton<DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(Singleton<MapController>.Instance.pathDrawer.name, "coreMemories");
                rotation = Quaternion.identity;              
            }

            currentLevel = levelIndex;
            var levelButton = Singleton<MapController>.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(levelIndex);            

            // Timer para el tuto
            while (!continueLogicChain)
            {
                yield return null;
            }

            // Passes this as the owner; EnableInput(this) in LaunchParticle must match it.
            Singleton<MapController>.Instance.DisableInput(this);
            GameObject go = Instantiate(particle, levelButton.transform.position, rotation);
            // Parenting lets Destroy(gameObject) remove the particle as well.
            go.transform.SetParent(transform);

            // Necesario para determinar la posicion del level button destino
            var pathDrawerPlanet = Singleton<MapController>.Instance.pathDrawer as PathDrawerPlanet;
            var destination = Vector3.zero;
            // If the cast fails, destination stays Vector3.zero, so the shard flies to the world
            // origin.
            if (pathDrawerPlanet == null)
            {
                Debug.LogError($"Path drawer is not PlanetPathDrawer or is null.");
            }
            else
            {
                destination = pathDrawerPlanet.NextHeroicLevelButton.transform.position;
            }
            
            // The halfway point is lifted 3.6 units to bow the curve: from (0,0,0) to (4,0,0) the
            // control point is (2,3.6,0).
            var middlePoint = Vector3.Lerp(go.transform.position, destination, 0.5f);
            middlePoint = new Vector3(middlePoint.x, middlePoint.y + 3.6f, middlePoint.z);

            // Muevo desde particulas
            MoveParticles(delayTime, timeToReach, go.transform, middlePoint, destination);
            // MoveParticles only starts a tween, so this sound and OnAddedMemoryShard fire before
            // the shard moves.
            AudioEventsBroadcaster.SendAudioEvent("UI_ShardReward_launched");

            OnAddedMemoryShard?.Invoke();
            // All steps (0.2 s + delayTime + timeToReach + 1.1 s) must fit within these 8 seconds,
            // or the later steps are cut off.
            Destroy(gameObject, 8f);
            LaunchFinishAsyncExecution();
        }

        /// <summary>
        /// Lifts the shard 1.5 units over 0.2 s, then starts MoveToHeroic from its completion
        /// callback.
        /// </summary>
        private void MoveParticles(float delayTime, float timeToReach, Transform origin, Vector3 middlePoint, Vector3 destination)
        {
            Vector3 up = new Vector3(origin.position.x, origin.position.y + 1.5f, origin.position.z);
            var path = new[] { origin.position, up };
            origin.DOPath(path, 0.2f, PathType.CatmullRom).SetEase(Ease.Linear).OnComplete(() =>
            {
                StartCoroutine(MoveToHeroic(delayTime, timeToReach, origin, middlePoint, destination));
            });
        }

        /// <summary>
        /// The camera scroll starts 0.35 s into the flight, toward the first heroic node, while the
        /// tween is still running.
        /// </summary>
        private IEnumerator MoveToHeroic(float delayTime, float timeToReach, Transform origin, Vector3 middlePoint, Vector3 destination)
        {
            yield return new WaitForSeconds(delayTime);

            Vector3 up = new Vector3(origin.position.x, origin.position.y + 0.5f, origin.position.z);
            var heroic = new Vector3(destination.x, destination.y + 0.45f, destination.z);
            var path = new[] { up, middlePoint, heroic };
            origin.DOPath(path, timeToReach, PathType.CatmullRom).SetEase(Ease.InCubic).OnComplete(() =>
            {
                StartCoroutine(LaunchParticle(heroic));
            }); ;

            yield return new WaitForSeconds(0.35f);

            float distance = Singleton<DordaTo>.Instance.configuration.progression.GetNodeDistance(
                Singleton<MapController>.Instance.pathDrawer.name, 
                LevelDataController.GetFirstHeroic(Singleton<DordaTo>.Instance.gameLevels, Singleton<MapController>.Instance.pathDrawer.name));

            Singleton<MapController>.Instance.moveCameraBehaviour.StartAutoMove(distance);
        }

        /// <summary>
        /// Runs when the flight tween completes: spawns the landing effect, then after 1.1 s
        /// returns the camera to currentLevel's node and unlocks input.
        /// </summary>
        private IEnumerator LaunchParticle(Vector3 destination)
        {            
            GameObject go = Instantiate(particleCollect, destination, Quaternion.identity);
            go.transform.SetParent(transform);
            AudioEventsBroadcaster.SendAudioEvent("UI_ShardReward_reached");

            yield return new WaitForSeconds(1.1f);
            
            Singleton<MapController>.Instance.moveCameraBehaviour.StartAutoMove(Singleton<DordaTo>.Instance.configuration.progression.GetNodeDistance(Singleton<MapController>.Instance.pathDrawer.name, currentLevel));
            Singleton<MapController>.Instance.EnableInput(this);
            OnMemoryShardRewardReached?.Invoke();
        }
    }
}
