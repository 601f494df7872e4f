/*
 * Runs a persistent loading screen that moves between scenes. LoadScene only records the target
 * and the transition index. The load itself begins when EndedIntroTransition runs: it closes any
 * open popups (resuming through WindowManagerOnStateChanged), then KeepDoing starts StartLoading.
 * StartLoading passes through an empty scene and loads the target with activation held back.
 * Update releases activation after the minimum time, and once the scene reports ready it starts
 * the outro. EndedTransition then cleans up and destroys the screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using System.Collections.Generic;
using ObnoNex.Game;
using ObnoNex.AppManager;
using Core.Json;
using UI;
using AssetBundles;
using DG.Tweening;

namespace ObnoNex.Menu.Loading
{

    public class LoadingScreen : MonoBehaviour
    {
        public static event Action OnStart;
        public static event Action OnStartVanishing;
        public static event Action OnEndedLoadingScreen;

        public Transform BB8Transform;
        public RectTransform tipTransform;

        public UnityEngine.UI.Image LoadingImage;

        /// <summary>
        /// disallowToCreate blocks Instance from building a new object after OnApplicationQuit.
        /// </summary>
        private static LoadingScreen _instance;
        private static bool disallowToCreate = false;

        private bool isSceneReady = false;
        private bool endTransition = false;

        public float minLoadingTime = 2;
        public float postLoadDelay = 2;


        public LoadTransition[] loadTransitionsOut;

        public AlphaMask alphaMask;
        public Animator transitionAnimator;

        public Camera renderLoadingCamera;
        public GameObject loadingScreenCanvas;

        protected AsyncOperation async;

        protected bool isLoading = false;
		protected string nextScene;
		protected int currentLoadTransition = -1;
        protected float startLoadingTime;

        public bool debugLog = false;

        protected ScreenOrientation nextOrientation;
        public int testLoad=-1;

        /// <summary>
        /// Returns the existing screen if one exists. Otherwise it instantiates the
        /// "Singleton/LoadingScreen" resource far off-screen, or else adds the component to a bare
        /// GameObject. It throws if the scene holds more than one, and returns null after the
        /// application starts quitting.
        /// </summary>
        public static LoadingScreen Instance
        {
            get
            {
                if (disallowToCreate)
                {
                    Debug.LogWarning(string.Format("[Singleton] Instance '{0}' already destroyed on application quit. Won't create again - returning null.", typeof(LoadingScreen)));
                    return null;
                }

                if (_instance == null)
                {
                    _instance = (LoadingScreen)FindObjectOfType(typeof(LoadingScreen));

                    if (FindObjectsOfType(typeof(LoadingScreen)).Length > 1)
                    {
                        throw new System.InvalidOperationException(string.Format("[Singleton] Something went really wrong - there should never be more than 1 singleton! Reopenning the scene might fix it."));
                    }

                    if (_instance == null)
                    {
                        GameObject singleton = null;

                        GameObject res = Resources.Load(string.Format("Singleton/{0}", typeof(LoadingScreen).Name)) as GameObject;

                        if (res != null)
                        {
                            singleton = Instantiate(res, new Vector3(1000, 1000, 0), Quaternion.identity) as GameObject;
                        }
                        else
                        {
                            singleton = new GameObject();
                            singleton.AddComponent<LoadingScreen>();
                            Debug.Log(string.Format("[PersistentSingleton] An instance of {0} is needed in the scene, so '{1}' was created with DontDestroyOnLoad.", typeof(LoadingScreen), singleton));
                        }

                        singleton.name = typeof(LoadingScreen).Name;

                        _instance = singleton.GetComponent<LoadingScreen>();
                    }
                }

                return _instance;
            }
        }

        public static bool isInstanced()
        {
            return _instance != null;
        }

        void OnDestroy()
        {
            StopAllCoroutines();
        }

        void OnApplicationQuit()
        {
            _instance = null;
            disallowToCreate = true;
        }

        /// <summary>
        /// Resets timeScale so the scaled WaitForSeconds in WaitForTransitionBack can complete. It
        /// also keeps the object alive through the scene switch and hides the camera and canvas
        /// until Start runs.
        /// </summary>
        void Awake()
        {
            Time.timeScale = 1;
            DontDestroyOnLoad(gameObject);

            LoadImage();

            LoadDroid();


            renderLoadingCamera.enabled = false;
            loadingScreenCanvas.SetActive(false);

            ShowTip();

            if (OnStart != null) OnStart();
        }

        void OnEnable()
        {
            if (ElmeNex.Core.Utils.Singleton<WindowManager>.IsInstanceValid)
            {
                ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnStateChanged += WindowManagerOnStateChanged;
            }
        }

        void OnDisable()
        {
            if (ElmeNex.Core.Utils.Singleton<WindowManager>.IsInstanceValid)
            {
                ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnStateChanged -= WindowManagerOnStateChanged;
            }
        }

        /// <summary>
        /// Prefers the sprite cached on DordaTo. Otherwise it asks DordaTo to update its background
        /// and falls back to the "Generic_Loading" resource.
        /// </summary>
        private void LoadImage()
        {
			if (ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.loadingSprite != null)
			{
				LoadingImage.sprite = ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.loadingSprite;
			}
			else
			{
                ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.UpdateLoadingImageBackgroud(false);
				LoadingImage.sprite = Resources.Load<Sprite>("Generic_Loading");
			}
        }

        /// <summary>
        /// Copies position, size and scale from the source tip onto the copy. When no tip is valid,
        /// the tip container is destroyed, which is why LoadScene null-checks tipTransform.
        /// </summary>
        void ShowTip()
        {
            GameObject validTip = ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.tipsController.GetValidTip();

            if (validTip != null)
            {
                GameObject copyTip = Instantiate(validTip, tipTransform);

                (copyTip.transform as RectTransform).anchoredPosition3D = (validTip.transform as RectTransform).anchoredPosition3D;
				(copyTip.transform as RectTransform).sizeDelta = (validTip.transform as RectTransform).sizeDelta;

                copyTip.transform.localScale = validTip.transform.localScale;
            }
            else
            {
                Destroy(tipTransform.gameObject);
            }
        }

        /// <summary>
        /// Maps the droid of the player's current map chapter to a resource path. Any other droid
        /// value yields an empty string.
        /// </summary>
        static string GetDroidPath()
        {
            string path = string.Empty;

             switch((DroidEnum)ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.gameChapters[ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap()].droid)
            {
                case DroidEnum.BB8:
                    path = "bb8-loading";
                    break;

                case DroidEnum.R2D2:
                    path = "r2d2-loading";
                    break;
            }

            return path;
		}

        void LoadDroid()
        {
			string path= GetDroidPath();

            GameObject prefab = Resources.Load(path) as GameObject;
            GameObject spine = Instantiate(prefab);

            spine.transform.SetParent(BB8Transform);
            spine.transform.localPosition = Vector3.zero;
            spine.transform.localScale = Vector3.one;
            spine.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// isSceneReady and tip visibility are written before the isLoading check, so even a
        /// rejected call changes them. When autoActivate is false, the outro waits for
        /// SetSceneReady. The transition index defaults to 0 unless testLoad overrides it, and it
        /// indexes loadTransitionsOut.
        /// </summary>
        public bool LoadScene(string _nextScene, ScreenOrientation _nextOrientation = ScreenOrientation.Portrait, int loadTransition = -1, bool _showTip = true, bool autoActivate = true)
        {
            isSceneReady = autoActivate;

            if (_nextScene == "3_Game" && !ElmeNex.Core.Utils.Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.isRestart)
            {
				if(ElmeNex.Core.Utils.Singleton<DroidBay.DroidBayFSM>.IsInstanceValid)
				{
					ElmeNex.Core.Utils.Singleton<DroidBay.DroidBayFSM>.Instance.ForceReloadSoundAssets(MasterSoundManager.SoundLocationType.GAME);
				}
            }

            if (tipTransform != null) tipTransform.gameObject.SetActive(_showTip);

            if (isLoading) return false;

            if (debugLog) Debug.Log("NO ESTOY CARGANDO, VAMOS A CARGAR ALGO");

            nextScene = _nextScene;
            nextOrientation = _nextOrientation;

            currentLoadTransition = 0;

            if (testLoad != -1)
                currentLoadTransition = testLoad;

            return true;
        }

        void Start()
		{
            if (debugLog) Debug.Log("HE COMENZADO A CARGAR, NO ME DES CALOR A PARTIR DE AHORA");
            loadingScreenCanvas.SetActive(true);
            renderLoadingCamera.enabled = true;
		}

        /// <summary>
        /// Loading the empty scene first replaces the current scene before the target loads. The
        /// target load keeps activation off until Update allows it, and startLoadingTime uses
        /// unscaled time so minLoadingTime ignores timeScale.
        /// </summary>
        IEnumerator StartLoading()
        {
            if (debugLog) Debug.Log("START LOADING " + currentLoadTransition);

            AsyncOperation asyncEmpty = SceneManager.LoadSceneAsync("9_Empty", LoadSceneMode.Single);

            yield return new WaitUntil(() => asyncEmpty.isDone);

            async = SceneManager.LoadSceneAsync(nextScene, LoadSceneMode.Single);
            async.allowSceneActivation = false;

            isLoading = true;
            startLoadingTime = Time.unscaledTime;
        }



        IEnumerator CheckDroidBay()
        {
            float count = 0;

            while (!ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.sceneManager.IsDroidBayLoaded && count < 10)
            {
                count += Time.deltaTime;

                yield return null; // Wait till the next update
            }

            StartCoroutine(WaitForTransitionBack(postLoadDelay));
        }

        void Update()
        {
            if (!isLoading) return;

            // With activation held back, progress stops at 0.9. For example, with minLoadingTime 2
            // and a load started at 10.0 seconds, activation is allowed from 12.0 onward.
            if (async.progress >= 0.9f && Time.unscaledTime >= startLoadingTime + minLoadingTime)
            {
                async.allowSceneActivation = true;

                if (!endTransition && IsReadyForTransition())
                {

                    StartCoroutine(WaitForTransitionBack(postLoadDelay));
                    if (OnStartVanishing != null) OnStartVanishing();

                    // Disabling the component stops Update from re-entering. endTransition also
                    // guards against a second outro.
                    this.enabled = false;
                }
            }
        }

        /// <summary>
        /// Sets endTransition first so no second outro starts. It then waits the delay and then for
        /// isSceneReady before playing the outro.
        /// </summary>
        IEnumerator WaitForTransitionBack(float waitTime)
        {
            endTransition = true;

            yield return new WaitForSeconds(waitTime);

            yield return new WaitUntil(() => isSceneReady);

            AnimateTransitionBack();
        }

        void AnimateTransitionBack()
        {
            if (debugLog) Debug.Log("Load transition out _Mask" + loadTransitionsOut[currentLoadTransition].alphaMask);
            alphaMask.Material.SetTexture("_Mask", loadTransitionsOut[currentLoadTransition].alphaMask);
            transitionAnimator.SetTrigger(loadTransitionsOut[currentLoadTransition].trigger);
        }

        /// <summary>
        /// With a popup open, loading resumes only after every popup has closed and WindowManager
        /// reports ready.
        /// </summary>
        void EndedIntroTransition()
        {
            if (ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.CurrentPopup != null)
            {
                CloseAllPopups();
            }
            else
            {
                KeepDoing();
            }
        }

        private bool clearAllPopups = false;

        private void CloseAllPopups()
        {
            clearAllPopups = true;

            // Closes the stack from top to bottom.
            for (int i = ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.PopupStack.Count - 1; i >= 0; i--)
            {
                PopupWindow popup = ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.PopupStack[i];
                ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.ClosePopup(popup.WindowId, NavigationActionPriority.ExecuteWhenReady);
            }
        }

        private void KeepDoing()
        {
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.NavigateTo(WindowId.Empty, null, NavigationActionPriority.ExecuteWhenReady);

            StartCoroutine(StartLoading());
        }

        /// <summary>
        /// Runs only if OnEnable found a valid WindowManager to subscribe to.
        /// </summary>
        private void WindowManagerOnStateChanged(bool ready)
        {
            if (clearAllPopups && ready && ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.CurrentPopup == null)
            {
                clearAllPopups = false;

                KeepDoing();
            }
        }

        /// <summary>
        /// Raises OnEndedLoadingScreen, frees assets and destroys this object, so the next Instance
        /// access builds a fresh screen.
        /// </summary>
        void EndedTransition()
        {
            isLoading = false;

            renderLoadingCamera.enabled = false;

            ElmeNex.Core.Utils.Singleton<MasterSoundManager>.Instance.CleanUnusedLists();


            if (OnEndedLoadingScreen != null) OnEndedLoadingScreen();
            AssetBundleDownloadManager.UnloadAssetBundle("characters/bb8");
            Resources.UnloadUnusedAssets();

            Destroy(gameObject);
        }

        /// <summary>
        /// The game scene also needs the SWGame layout to be loaded; other scenes are ready as soon
        /// as the load is done.
        /// </summary>
        bool IsReadyForTransition()
        {
            if (async.isDone)
            {
                if (nextScene == "3_Game")
                {
                    if (ElmeNex.Core.Utils.Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.layoutLoaded)
                    {

                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        public void SetSceneReady()
        {
            isSceneReady = true;
        }
    }
}
