/*
 * Spawns an actor prefab as a child of this object, loading it from an asset bundle or from
 * Resources, then applies the optional layer and scale overrides. It passes actorConfiguration to
 * the first AbstractIdleActorController found in the new instance, then announces the instance
 * through a per-loader callback and a static one. Loading starts as a coroutine in Start, and
 * Loaded and ActorInstance are set only once an instance exists. OnDestroy unloads the bundle
 * unless the game is restarting or the bundle is excluded.
 */
using System;
using System.Collections;
using ObnoNex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using ElmeNex.Core.Utils;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    public class ActorLoader : MonoBehaviour
    {
        #region Fiedls and Properties
        /// <summary>
        /// Stays false when no instance was created, for example when the async callback never ran.
        /// </summary>
        public bool Loaded
        {
            get
            {
                return loaded;
            }
        }

        public GameObject ActorInstance
        {
            get
            {
                return actorInstance;
            }
        }
        #endregion

        [Header("Reference to actor prefab")]
        public string prefabName;
        public string bundle;
        [Tooltip("Check this if you want local scale of the actor to be 1")]
        public bool overwriteScale;
        [Tooltip("Check this if you want to use the same layer of this object in the actor")]
        public bool overwriteLayer;
        [Tooltip("Add parameter into this list in case of needing a custom configuration for this layout")]
        public System.Collections.Generic.List<string> actorConfiguration;

        /// <summary>
        /// Invoked after configuration; listeners added after loading completes are not called
        /// back.
        /// </summary>
        public Action<GameObject> OnLoadedActor;
        /// <summary>
        /// Shared by all loaders; the loader is passed along so listeners can tell which one
        /// produced the instance.
        /// </summary>
        public static Action<GameObject, ActorLoader> OnLoadedActorStatic;

        private bool loaded;
        private GameObject actorInstance;

        #region MonoBehaviour Methods
        private void Start()
        {
            StartCoroutine(this.LoadBundle());
        }

        private void OnDestroy()
        {
            // Unloads only when the blackboard exists, this is not a restart, and the bundle is
            // not excluded.
            if (Singleton<ObnoNex.blackBoard.BlackBoard>.IsInstanceValid && !Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.isRestart &&
                !Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.assetBundles.IsCharacterExcluded(this.bundle))
            {
                AssetBundles.AssetBundleDownloadManager.UnloadAssetBundle(this.bundle);
            }
        }
        #endregion

        #region Protected Methods
        private IEnumerator LoadBundle()
        {
            GameObject instance = null;

            // The bundle path is taken in the "game_test_layout" scene or for non-excluded
            // bundles; excluded ones fall back to Resources.
            if ((SceneManager.GetActiveScene().name == "game_test_layout") ||
                !Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.assetBundles.IsCharacterExcluded(this.bundle))
            {
                if (Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.isRestart)
                {
                    // On restart the asset is loaded synchronously; the bundle lookup uses the
                    // lowercased name, e.g. "Hero" becomes "hero", while Resources.Load uses
                    // prefabName as written.
                    instance = GameObject.Instantiate(Singleton<GalsaTec>.Instance.LoadAsset<GameObject>(this.bundle, this.prefabName.ToLower()), this.transform.position, this.transform.rotation);
                }
                else
                {
                    // The coroutine resumes after the async load; instance stays null if the
                    // callback never assigns it.
                    yield return Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(this.bundle, prefabName.ToLower(), obj =>
                    {
                        instance = GameObject.Instantiate(obj, this.transform.position, this.transform.rotation);
                    });
                }
            }
            else
            {
                instance = GameObject.Instantiate(Resources.Load(prefabName) as GameObject, this.transform.position, this.transform.rotation);
            }

            if (instance != null)
            {
                // Unity appends "(Clone)" to instantiated objects, so "Hero(Clone)" becomes
                // "Hero".
                instance.name = instance.name.Replace("(Clone)", string.Empty);
                // Reparenting keeps the world position and rotation it was spawned with, which
                // were taken from this transform.
                instance.transform.SetParent(this.transform);

                if (this.overwriteLayer)
                {
                    // Applies this object's layer to the instance and all its children.
                    Singleton<RenneZoUtils>.Instance.ChangeLayerToChildren(instance.transform, this.gameObject.layer);
                }

                if (this.overwriteScale)
                {
                    // Set after parenting, so the scale is 1 relative to this object.
                    instance.transform.localScale = Vector3.one;
                }

                this.loaded = true;
                this.actorInstance = instance;

                if (this.actorConfiguration != null && actorConfiguration.Count > 0)
                {
                    // Awake on an active prefab's controller has already run during Instantiate,
                    // so Configure always comes after Awake.
                    AbstractIdleActorController abstractController = this.actorInstance.GetComponentInChildren<AbstractIdleActorController>();
                    if (abstractController != null)
                    {
                        abstractController.Configure(this.actorConfiguration);
                    }
                }

                if (this.OnLoadedActor != null)
                {
                    this.OnLoadedActor(instance);
                }

                if (OnLoadedActorStatic != null)
                {
                    OnLoadedActorStatic(instance, this);
                }
            }
        }
        #endregion
    }
}
