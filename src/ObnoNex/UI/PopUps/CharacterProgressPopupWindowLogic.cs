/*
 * Runs the character progress popup. Before the window shows, it switches to the UI audio
 * snapshot, changes the background music and plays a zoom sound. The static OnOpen and OnClose
 * events fire around the window's visibility. The character model loads once, after
 * InstantiateCharacter supplies the bundle and prefab names. CollectLogic and ContinueLogic both
 * navigate back and differ only in the flag that OnClose receives.
 */
namespace ObnoNex.UI.PopUps
{
    using System.Collections;    
    using AppManager;
    using ElmeNex.Core.Utils;
    using UI.Windows;
    using UnityEngine;
    using Utils;

    public class CharacterProgressPopupWindowLogic : StarWarsWindowLogic
    {
        /// <summary>
        /// These are static, so subscribers hear every instance of this popup. OnClose receives
        /// true only when CollectLogic ran before the window was hidden.
        /// </summary>
        public static System.Action OnOpen;
        public static System.Action<bool> OnClose;

        [Header("Character Dialogue")]
        public Transform characterReference;

        /// <summary>
        /// Event keys sent to the audio broadcaster by the pre-show hook and by PlayCoinAudio.
        /// </summary>
        public string musicKey = "UI_Rewards_backgroundMusic";
        public string lightFadeInKey = "UI_Rewards_floorLight";      
        public string lightFadeOutKey = "UI_HoloCharOut";
        public string coinZoomAudioKey = "UI_Rewards_coinZoomOut";
        public string coinAudioKey = "UI_Rewards_coinExpValue";

        private string bundle = string.Empty;
        private string prefabName = string.Empty;

        /// <summary>
        /// Null until the model has loaded, so readers of CharacterAnimator must allow for null.
        /// </summary>
        private Animator characterAnimator;
        public Animator CharacterAnimator
        {
            get
            {
                return characterAnimator;
            }
        }

        private bool isConfigured = false;
        private bool isLaunched = false;
        private bool isCollect = false;

        protected override void WindowShown(Window window)
        {
            base.WindowShown(window);
            if (OnOpen != null)
            {
                OnOpen();
            }
        }

        protected override void WindowHidden(Window window)
        {
            base.WindowHidden(window);
            if (OnClose != null)
            {
                OnClose(isCollect);
            }
        }

        private void Update()
        {
            // The load starts in the first Update after InstantiateCharacter, and only once per
            // instance.
            if (isConfigured && !isLaunched)
            {
                StartCoroutine(LoadBundle(bundle, prefabName));
                isLaunched = true;
            }
        }

        public void InstantiateCharacter(string bundle, string prefabName)
        {
            this.bundle = bundle;
            this.prefabName = prefabName;
            isConfigured = true;
        }
        
        public void CollectLogic()
        {
            // The flag is set before navigating back so that WindowHidden passes it to OnClose.
            isCollect = true;
            WindowManager.Instance.Back(false,NavigationActionPriority.ExecuteIfReady);
        }

        public void ContinueLogic()
        {
            isCollect = false;
            WindowManager.Instance.Back(false, NavigationActionPriority.ExecuteIfReady);
        }

        /// <summary>
        /// The bundle path lowercases the prefab name and instantiates inside the loader's
        /// callback, while the Resources path uses the name as given. Both first set the new
        /// instance's local position to (1000, 1000, 1000), then parent it under characterReference
        /// and give it the prefab's local transform.
        /// </summary>
        private IEnumerator LoadBundle(string bundle, string prefabName)
        {            
            GameObject instance = null;
            GameObject prefab = null;

            // Verificar si el personaje esta excluido de los bundles
            if (!DordaTo.Instance.configuration.assetBundles.IsCharacterExcluded(bundle))
            {
                yield return StartCoroutine(StarWarsUtils.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, prefabName.ToLower(), delegate (GameObject obj)
                {
                    prefab = obj;

                    instance = Instantiate(prefab, transform.position, transform.rotation);
                    instance.transform.localPosition = new Vector3(1000f, 1000f, 1000f);
                }));
            }
            else
            { 
                 prefab = Resources.Load(prefabName) as GameObject;

                if (prefab != null)
                {
                    instance = Instantiate(prefab, transform.position, transform.rotation);
                    instance.transform.localPosition = new Vector3(1000f, 1000f, 1000f);
                }
            }

            // A failed load or instantiation logs an error and leaves CharacterAnimator null.
            if (prefab == null)
            {
                Debug.LogError("[CharacterDetailPopupWindowLogic] ERROR: Character prefab could not be loaded");
                yield break;
            }

            if (instance == null)
            {
                Debug.LogError("[CharacterDetailPopupWindowLogic] ERROR: Character could not be instanced");
                yield break;
            }

            instance.name = instance.name.Replace("(Clone)", string.Empty);
            instance.transform.SetParent(characterReference);
            instance.transform.localPosition = prefab.transform.localPosition;
            instance.transform.localRotation = prefab.transform.localRotation;
            instance.transform.localScale = prefab.transform.localScale;
            // Takes the first Animator found on the model or its children.
            characterAnimator = instance.GetComponentInChildren<Animator>();            
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            base.WindowPreShow(window, forward);
            MasterSoundManager.Instance.audioMixerManager.ChangeToUISnaposhot();

            AudioEventsBroadcaster.SendMusicEvent(musicKey, MasterSoundManager.EventOption.SWITCH, null);
            AudioEventsBroadcaster.SendAudioEvent(coinZoomAudioKey, MasterSoundManager.EventOption.PLAY, null);
        }


        public void PlayCoinAudio()
        {
            AudioEventsBroadcaster.SendAudioEvent(coinAudioKey, 0.3f, MasterSoundManager.EventOption.PLAY);
        }

        protected override void WindowPreHide(Window window, bool forward)
        {
            base.WindowPreHide(window, forward);
        }
    }
}
