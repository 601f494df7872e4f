/*
 * Shows or hides a set of renderers, particle systems and lens flares by the object's squared
 * distance to a camera, on a coroutine that runs every refreshTime seconds rather than every
 * frame. OnEnable finds the camera if none is set, computes a first near state and starts
 * SlowUpdate. SlowUpdate changes the components only when the near state flips. OnDisable turns
 * renderers and particles back on and stops the loop. Renderers from actors loaded by the listed
 * CinematicActorsLoader objects join myRenderers through onActorLoaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Performance
{
    public class DisableRenderByCameraDistance : MonoBehaviour
    {

        [Header("")]
        [Space(5)]
        public Camera myCamera;

        /// <summary>
        /// When true, near means closer than the threshold; when false, near means farther than it.
        /// </summary>
        public bool enableCloserThan = true;
        public Renderer[] myRenderers;
        public LensFlare[] myFlares;
        public ParticleSystem[] myParticles;
        public List<CinematicActorsLoader> loaders;
        /// <summary>
        /// Squared threshold, compared against sqrMagnitude to avoid a square root: 100 is a
        /// distance of 10 units, so at 8 units (64) the object counts as near when enableCloserThan
        /// is set.
        /// </summary>
        public float sqrDistance = 100;
        protected float refreshTime = 0.1f;
        protected float currentSqrDistance;
        protected bool isNear;
        protected bool wasNear;

        /// <summary>
        /// Built once per OnEnable from refreshTime, so a new refreshTime only takes effect after
        /// the component is re-enabled.
        /// </summary>
        WaitForSeconds waitForSeconds;
        
        void Reset()
        {
            // Editor Reset fills the list with every renderer under this object, including
            // inactive ones on this and child objects.
            myRenderers = GetComponentsInChildren<Renderer>();
        }

        void Awake()
        {
            SubscribeToLoaders();
        }

        void OnEnable()
        {
            waitForSeconds = new WaitForSeconds(refreshTime);

            // The camera is only looked up when none was assigned and the map controller instance
            // is valid; otherwise it may stay null.
            if (myCamera == null && ObnoNex.Maps.MapController.IsInstanceValid)
            {
                myCamera = ObnoNex.Maps.MapController.Instance.cameraMap;
            }
            // With no camera, the distance keeps its last value (0 at first), so with
            // enableCloserThan, 0 < 100 counts as near.
            UpdateCurrentDistance();
            isNear = isBehindCamera() || (enableCloserThan ? currentSqrDistance < sqrDistance : currentSqrDistance > sqrDistance);
            // Seeding wasNear opposite to isNear makes the first pass apply state when it gets the
            // same near result.
            wasNear = !isNear;
            StartCoroutine(SlowUpdate());
        }

        void OnDestroy()
        {
            StopAllCoroutines();
            UnsubscribeToLoaders();
        }

        void OnDisable()
        {
            // Forces renderers and particles on so a disabled component does not leave them
            // hidden; flares are left as they are.
            UpdateRenderers(true);
            UpdateParticles(true);
            StopAllCoroutines();
        }

        IEnumerator SlowUpdate()
        {
            while (true)
            {
                UpdateCurrentDistance();
                // if is behind the camera, we know is near (the camera cant go into the objects)
                if(!isBehindCamera())
                {
                    if (enableCloserThan)
                    {
                        isNear = currentSqrDistance < sqrDistance;
                    }
                    else
                    {
                        isNear = currentSqrDistance > sqrDistance;
                    }
                }
                else
                {
                    isNear = true;
                }

                // Only a change of state touches components, so renderers added by loaders in
                // between keep their state until the next flip.
                if (isNear != wasNear)
                {
                    UpdateRenderers(isNear);
                    UpdateParticles(isNear);
                    // Flares take the opposite state, enabled when far and disabled when near.
                    UpdateFlares(!isNear);
                }
                wasNear = isNear;
                yield return waitForSeconds;
            }
        }

        /*Renderers receiving the instances of Cinematics*/
        void HandleonActorLoaded(ObnoNex.Maps.CinematicActorProxy proxy, GameObject instance)
        {
            if (instance == null)
            {
                return;
            }

            // Every renderer of the loaded instance is passed through AddItemToArray and the
            // returned array replaces myRenderers.
            Renderer[] rends = instance.GetComponentsInChildren<Renderer>();

            for (int i = 0; i < rends.Length; i++)
            {
                myRenderers = myRenderers.AddItemToArray(rends[i]);
            }
        }

        bool isBehindCamera()
        {
            if (myCamera == null)
            {
                return false;
            }

            // Only the z axis is compared: an object with greater z than the camera counts as
            // behind and is then always treated as near.
            if(myCamera.transform.position.z < transform.position.z)
            {
                return true;
            }
            return false;
        }

        void UpdateCurrentDistance()
        {
            if (myCamera != null)
            {
                currentSqrDistance = (transform.position - myCamera.transform.position).sqrMagnitude;
            }
        }

        void UpdateRenderers(bool _isNear)
        {
            if (myRenderers == null)
            {
                return;
            }
            for (int i = 0; i < myRenderers.Length; i++)
            {
                if (myRenderers[i] != null)
                {
                    myRenderers[i].enabled = _isNear;
                }
            }
        }

        void UpdateFlares(bool _isFar)
        {
            if (myFlares == null)
            {
                return;
            }
            for (int i = 0; i < myFlares.Length; i++)
            {
                if (myFlares[i] != null)
                {
                    myFlares[i].enabled = _isFar;
                }
            }
        }

        void UpdateParticles(bool _isNear)
        {
            if (myParticles == null)
            {
                return;
            }
            for (int i = 0; i < myParticles.Length; i++)
            {
                if (myParticles[i] != null)
                {
                    if (!_isNear)
                    {
                        // Far: a playing system is paused before its GameObject is deactivated.
                        if (!myParticles[i].isPaused)
                        {
                            myParticles[i].Pause();
                        }
                        myParticles[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        // Near: a paused system is resumed before its GameObject is activated
                        // again.
                        if (myParticles[i].isPaused)
                        {
                            myParticles[i].Play();
                        }
                        myParticles[i].gameObject.SetActive(true);
                    }
                }
            }
        }

        private void SubscribeToLoaders()
        {
			foreach(CinematicActorsLoader loader in loaders)
            {
				loader.onActorLoaded += HandleonActorLoaded;
				
			}
        }

        private void UnsubscribeToLoaders()
        {
			foreach(CinematicActorsLoader loader in loaders)
            {
				// Loaders destroyed before this object are skipped.
				if(loader != null)
                {
					loader.onActorLoaded -= HandleonActorLoaded;
				}
			}
		}
    }
}
