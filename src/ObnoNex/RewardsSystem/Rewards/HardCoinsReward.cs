/*
 * Credits a gem reward and then plays a particle effect that flies from the map's level button to
 * the gems counter of the current window. Execute applies the ad double-reward multiplier, gifts
 * the coins, clears the inbox entry and saves before any animation runs, so the grant does not
 * wait on the effect. ExecuteLogicChain picks a particle prefab by the reward's icon size, waits
 * out any running tutorial and starts MoveParticles, bracketing its work with the base class's
 * init and finish calls. MoveParticles pulls each live particle along a tweened path and, on the
 * first arrival, fires the gems animator, a sound and OnCreditRewardReached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.Utils;
using DG.Tweening;
using ElmeNex.Core.Utils;
using TMPro;
using ObnoNex.Maps;
using ObnoNex.AppManager;
using ObnoNex.Ads;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.blackBoard;

namespace ObnoNex.RewardsSystem.Rewards
{
    public class HardCoinsReward : RewardBehaviour
    {
        [Header("References")]
        public GameObject particle1;
        public GameObject particle2;
        public GameObject particle3;

        [Header("Settings")]
        [SerializeField] private float delayTime;
        [SerializeField] private float timeToReach;

        /// <summary>
        /// Raised at most once per component, when the first particle reaches the gems counter, as
        /// guarded by launched.
        /// </summary>
        public static System.Action OnCreditRewardReached;
        /// <summary>
        /// Set by the first arriving particle and not reset afterwards, so later arrivals only
        /// spawn the burst effect.
        /// </summary>
        private bool launched;
        private TutorialsManager tutorialsManager;

        public int quantity = 30;

        public override bool Execute(string location, Reward reward)
        {
            // Only rewards named Gems are multiplied; CeilToInt rounds up, so 5 gems at a 1.5
            // multiplier become 8.
            if (AdsManager.ShouldApplyDoubleReward() && reward.name == "Gems") {
                reward.quantity = Mathf.CeilToInt(reward.quantity *  Singleton<DordaTo>.Instance.configuration.settings.GetRewardMultiplier());
            }
            Singleton<DordaTo>.Instance.paymentsManager.GiftHardCoins(reward.quantity);

            // The inbox entry is removed and the game saved before the animation starts, so the
            // saved state holds the grant even if the effect never plays.
            Singleton<DordaTo>.Instance.memoryCard.inbox.RemoveReward(location, reward.name);
            Singleton<DordaTo>.Instance.SaveGame();

            // Returns true at once; the coroutine runs over later frames.
            StartCoroutine(ExecuteLogicChain(location, reward));
            return true;
        }

        IEnumerator ExecuteLogicChain(string location, Reward reward)
        {
            // Each exit path of this coroutine makes exactly one matching
            // LaunchFinishAsyncExecution call.
            LaunchInitAsyncExecution();

            int levelIndex;

            // After a win the level just played is used, so LevelNumber 5 gives index 4; otherwise
            // the farthest finished level on the current path is used.
            if  (Singleton<BlackBoard>.Instance.isWin) {
                levelIndex = Singleton<BlackBoard>.Instance.LevelNumber - 1;
            } else {
                levelIndex =
                    Singleton<DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(
                        Singleton<MapController>.Instance.pathDrawer.name, "coreMemories");
            }

            AbstractLevelButton levelButton =
                Singleton<MapController>.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(levelIndex);


            // The icon key is matched by substring: containing Minor picks particle1, Medium picks
            // particle2, anything else picks particle3.
            string size = Singleton<DordaTo>.Instance.configuration.settings.GetIconFromKeyAndQuantity(reward.name, reward.quantity);

            GameObject prefab;
            if (size.Contains("Minor")) {
                prefab = particle1;
            } else if (size.Contains("Medium")) {
                prefab = particle2;
            } else {
                prefab = particle3;
            }

            // Waits at least one frame, then holds the effect until no tutorial is playing.
            yield return new WaitForEndOfFrame();

            while (IsRunningTutorial()) {
                yield return null;
            }

            if (disableAnimation) { LaunchFinishAsyncExecution(); yield break; }

            Camera canvasCamera = Singleton<WindowManager>.Instance.Canvas.worldCamera;
            Camera mapCamera = Singleton<MapController>.Instance.cameraMap;

            // Projects the button from map world space to screen space and back into canvas-camera
            // world space, so the effect spawns over the button on the UI canvas.
            Vector3 position = canvasCamera.ScreenToWorldPoint(mapCamera.WorldToScreenPoint(levelButton.transform.position));
            GameObject go = Instantiate(prefab, position, particle1.transform.localRotation);
            go.transform.SetParent(transform);
            // The gems counter is looked up on whichever window is current; without one the effect
            // is skipped.
            GemsUIController gemsUiController = Singleton<WindowManager>.Instance.CurrentWindow.GameObject.GetComponentInChildren<GemsUIController>();

            if (go == null || gemsUiController == null)
            {
                LaunchFinishAsyncExecution();
                yield break;
            }

            // The bezier transform serves as the path's middle point and the icon transform as its
            // end.
            StartCoroutine(MoveParticles(delayTime, timeToReach, go.transform,
                gemsUiController.gemsBezierTransform.position, gemsUiController.gemsIconTransform.position));

            //SOUND HARDCOINS STARTS LAUNCHING
            AudioEventsBroadcaster.SendAudioEvent("UI_GemsReward_launched");

            // This is reached only when the animation is launched; the early exits before it make
            // their own finish call.
            LaunchFinishAsyncExecution();
        }

        IEnumerator MoveParticles(float delayTime, float timeToReach, Transform origin, Vector3 middlePoint, Vector3 destination)
        {
            yield return new WaitForSeconds(delayTime);
            // The spawned object may have been destroyed during the delay.
            if (origin == null) yield break;

            Vector3[] path = new[] { origin.position, middlePoint, destination };

            // The emitter itself follows a Catmull-Rom path through start, middle and destination
            // over timeToReach seconds.
            origin.DOPath(path, timeToReach, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.Linear);

            yield return new WaitForSeconds (0.2f);

            float timeOut = 0;
            float[] timer = null;
            ParticleSystem pSys = origin.GetComponent<ParticleSystem>();
            if (pSys == null) yield break;
            ParticleSystem.Particle[] m_Particles = null;
            InitializeIfNeeded(ref m_Particles, ref timer, pSys);

            // The loop ends after 4 seconds of frame time, or earlier when the system is gone, no
            // particles are alive, or the gems counter disappears.
            while (timeOut < 4)
			{
                if (pSys == null)
                    yield break;

                timeOut += Time.deltaTime;

                // Each timer gains 1 over timeToReach minus the 0.2 s already waited; with
                // timeToReach 1.2 it gains 1 per second, so a timer starting at -0.5 starts
                // pulling after 0.5 s and reaches full pull at 1.5 s.
                for (int i=0; i < timer.Length; i++) 
					timer[i] += Time.deltaTime * 1.0f / (timeToReach - 0.2f);
				

                int numParticlesAlive = pSys.GetParticles(m_Particles);
                if (numParticlesAlive < 1) yield break;

                for (int i = 0; i < numParticlesAlive; i++)
				{
                    // Particles are lerped toward the moving emitter, not straight to the
                    // destination; a negative timer leaves a particle untouched, which staggers
                    // their starts.
                    if (timer[i] >= 0)
                    m_Particles[i].position = Vector3.Lerp(m_Particles[i].position,
                            origin.transform.position, timer[i]);
					
                    var gemsUiController = Singleton<WindowManager>.Instance.CurrentWindow.GameObject.GetComponentInChildren<GemsUIController>();
                    if (gemsUiController == null)
                            yield break;
					
                    // Arrival is judged against the destination within 0.3 units; each arrival
                    // spawns a burst from gemParticle2, parented to this object.
                    if ((destination - m_Particles[i].position).magnitude < 0.3f)
                    {

                        GameObject go = Instantiate(gemsUiController.gemParticle2, gemsUiController.gemParticle2.transform.position, Quaternion.identity);

						if (!launched) {
                            launched = true;
                            gemsUiController.gemAnimator.SetTrigger("Start");
                            //SOUND HARDCOINS REACHED
                            AudioEventsBroadcaster.SendAudioEvent("UI_GemsReward_reached");
                            if (OnCreditRewardReached != null) {
                                OnCreditRewardReached.Invoke();
                            }
						}

                        go.transform.SetParent(transform);

                        // The far negative timer stops further pulling: with timeToReach 1.2 it is
                        // still about -3996 when the 4-second loop ends; the particle is also
                        // parked at (1000,1000,1000).
                        timer[i] = -4000;
                        m_Particles[i].position = new Vector3(1000,1000,1000);
                    }
				}
                // GetParticles fills a copy, so the changes take effect only once written back
                // here.
                pSys.SetParticles(m_Particles, numParticlesAlive);
                yield return null;
            }

        }

        void InitializeIfNeeded(ref ParticleSystem.Particle[] m_Particles, ref float[] timer, ParticleSystem pSys)
		{
            // Allocates only when the buffer is missing or smaller than maxParticles; each timer
            // starts at a random value in [-0.7, 0], so particles begin moving at different
            // moments.
            if (m_Particles == null || m_Particles.Length < pSys.maxParticles)
			{
                m_Particles = new ParticleSystem.Particle[pSys.maxParticles];

                timer = new float[m_Particles.Length];
                for (int i=0; i < timer.Length;i++)
                {
                    timer[i] = UnityEngine.Random.Range (-0.7f, 0f);
                }
			}
		}

        void OnDestroy()
        {
            // Stops the animation coroutines along with the object.
            this.StopAllCoroutines();
        }

        bool IsRunningTutorial()
        {
            TutorialsManager manager = GetTutorialsManager();
            if (manager == null) {
                return false;
            }
            return manager.IsPlayingTutorial();
        }

        TutorialsManager GetTutorialsManager()
        {
            // Caches the manager once the DordaTo singleton is valid; until then IsRunningTutorial
            // reports false.
            if (tutorialsManager == null && Singleton<DordaTo>.IsInstanceValid) {
                tutorialsManager = Singleton<DordaTo>.Instance.tutorialsManager;
            }

            return tutorialsManager;
        }
    }
}
