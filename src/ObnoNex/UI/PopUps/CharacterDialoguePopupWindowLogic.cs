/*
 * Plays a sequence of character dialogs in a popup. ConfigureDialogs stores the list, and the
 * first pre-show starts one coroutine that loads each character in order, keeps the characters
 * hidden under characterReference, and shows the first. Each ChangeDialog call from the Animator
 * exits the current character and brings in the next. After the last one, the popup runs the
 * background exit animation, waits waitTime seconds, sends the optional voice-over event and
 * closes.
 */
namespace ObnoNex.UI.PopUps
{
    using System.Collections;
    using System.Collections.Generic;
    using AppManager;
    using Core.Json.Missions;
    using ElmeNex.Core.Utils;
    using UI.Windows;
    using UnityEngine;
    using UnityEngine.UI;
    using Utils;

    public class CharacterDialoguePopupWindowLogic : StarWarsWindowLogic
    {
        [Header("Character Dialogue")]
        public Transform characterReference;
        public Animator c3pOAnimator;
        public Text messageText;
        /// <summary>
        /// Seconds between starting the background exit animation and closing the popup.
        /// </summary>
        public float waitTime = 1.6f;

        /// <summary>
        /// isLaunched keeps the load from running again on later pre-shows of the same window.
        /// </summary>
        private bool isLaunched = false;
        private bool isConfigured = false;
        private bool executedC3POMessage = false;
        
        private List<MissionDialogConfig> characterDialogsConfigs;
        /// <summary>
        /// Instances and loaded configs are parallel lists: index n in one matches index n in the
        /// other.
        /// </summary>
        private List<GameObject> characterDialogsInstances = new List<GameObject>();
        private List<MissionDialogConfig> characterDialogsLoadedConfigs = new List<MissionDialogConfig>();
        /// <summary>
        /// A value of -1 means no dialog has been shown yet; ChangeToNextCharacterDialog advances
        /// it.
        /// </summary>
        private int currentCharacterDialogIndex = -1;
        private string audioVOKey = string.Empty;
        
        /// <summary>
        /// A null or empty list leaves the popup unconfigured, so nothing loads or plays.
        /// </summary>
        public void ConfigureDialogs(List<MissionDialogConfig> activationDialogs, string _audioVOKey)
        {
            if (activationDialogs == null || activationDialogs.Count == 0)
            {
                return;
            }
            
            characterDialogsConfigs = activationDialogs;
            audioVOKey = _audioVOKey;
            isConfigured = true;
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            base.WindowPreShow(window, forward);
            
            // Loading starts only if ConfigureDialogs ran before this pre-show.
            if (isConfigured && !isLaunched)
            {
                isLaunched = true;
                StartCoroutine(LoadDialogsBundlesAndPlay(characterDialogsConfigs));
            }
        }
        
        private IEnumerator LoadDialogsBundlesAndPlay(List<MissionDialogConfig> activationDialogs)
        {
            // Entries without a prefab name are skipped, and failed loads add no instance, so
            // each loaded instance keeps its config at the same index in a separate list.
            for (int i = 0; i < activationDialogs.Count; i++)
            {
                MissionDialogConfig dialogConfig = activationDialogs[i];
                if (dialogConfig == null || string.IsNullOrEmpty(dialogConfig.prefabName))
                {
                    continue;
                }
                
                // Comparing the count before and after the load tells whether this config produced
                // an instance.
                int loadedCount = characterDialogsInstances.Count;
                yield return StartCoroutine(LoadBundle(dialogConfig.bundle, dialogConfig.prefabName));
                if (characterDialogsInstances.Count > loadedCount)
                {
                    characterDialogsLoadedConfigs.Add(dialogConfig);
                }
            }

            // Wait for Unity to instantiate the avatars
            yield return null;
            
            // First avatar asks for help
            ChangeToNextCharacterDialog();

            // Wait for Unity to instantiate the avatars
            yield return null;
        }
        
        /// <summary>
        /// An empty bundle name loads the prefab from Resources; otherwise the coroutine waits on
        /// the bundle loader's callback. A failed load logs an error and adds nothing.
        /// </summary>
        private IEnumerator LoadBundle(string bundle, string prefabName)
        {
            GameObject prefab = null;
            if (string.IsNullOrEmpty(bundle))
            {
                prefab = Resources.Load(prefabName) as GameObject;
            }
            else
            {
                yield return StartCoroutine(StarWarsUtils.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, prefabName, delegate (GameObject go)
                    {
                        prefab = go;
                    }));
            }

            if (prefab == null)
            {
                Debug.LogError("[CharacterDialoguePopupWindowLogic] ERROR: Character prefab could not be loaded");
                yield break;
            }
                
            // The prefab's local transform is reapplied after reparenting under
            // characterReference, and the instance stays inactive until its dialog plays.
            GameObject characterInstance = Instantiate(prefab, transform);
            characterInstance.name = characterInstance.name.Replace("(Clone)", string.Empty);
            characterInstance.transform.SetParent(characterReference);
            characterInstance.transform.localPosition = prefab.transform.localPosition;
            characterInstance.transform.localRotation = prefab.transform.localRotation;
            characterInstance.transform.localScale = prefab.transform.localScale;
            characterInstance.SetActive(false);

            characterDialogsInstances.Add(characterInstance);
        }

        /// <summary>
        /// With three instances, the first call plays index 0 with a full Entry. Later calls give
        /// the previous character a QuickExit and play the next one with QuickEntry. At index 2 the
        /// character gets a full Exit and the index stays put. With no instances the first call
        /// already counts as last, so nothing plays.
        /// </summary>
        void ChangeToNextCharacterDialog()
        {
            bool isFirstCharacterDialog = currentCharacterDialogIndex < 0;
            bool isLastCharacterDialog = currentCharacterDialogIndex >= characterDialogsInstances.Count - 1;
            
            if (currentCharacterDialogIndex >= 0)
            {
                StopCharacterDialog(currentCharacterDialogIndex, !isLastCharacterDialog);
            }

            if (!isLastCharacterDialog)
            {
                currentCharacterDialogIndex++;
                PlayCharacterDialog(currentCharacterDialogIndex, !isFirstCharacterDialog);
            }
        }

        /// <summary>
        /// quickEntry is false only for the first dialog; the message comes from the config at the
        /// same index.
        /// </summary>
        private void PlayCharacterDialog(int characterIndex, bool quickEntry)
        {
            GetCharacterDialogInfo(characterIndex, out GameObject characterInstance, out MissionDialogConfig dialogConfig);
            
            if (characterInstance == null || dialogConfig == null)
            {
                return;
            }

            characterInstance.SetActive(true);
            Animator anim = characterInstance.GetComponentInChildren<Animator>();
            if (quickEntry)
            {
                anim.SetTrigger("QuickEntry");
            }
            else
            {
                anim.SetTrigger("Entry");
            }

            SetMessageDialog(dialogConfig.GetText());
        }

        /// <summary>
        /// A quick exit hands over to the next character; the full exit, used for the last one,
        /// also calls Disappear when the model has a CharacterDialogueController.
        /// </summary>
        private void StopCharacterDialog(int characterIndex, bool quickExit)
        {
            GetCharacterDialogInfo(characterIndex, out GameObject characterInstance, out MissionDialogConfig dialogConfig);

            if (characterInstance == null || dialogConfig == null)
            {
                return;
            }

            Animator anim = characterInstance.GetComponentInChildren<Animator>();
            if (quickExit)
            {
                anim.SetTrigger("QuickExit");
            }
            else
            {
                // HARDCODED
                CharacterDialogueController animFunc = characterInstance.GetComponentInChildren<CharacterDialogueController>();
                if (animFunc != null)
                {
                    animFunc.Disappear();
                }

                anim.SetTrigger("Exit");
            }
        }

        private void GetCharacterDialogInfo(int characterIndex, out GameObject characterInstance, out MissionDialogConfig dialogConfig)
        {
            // An index out of range on either list yields nulls, which callers take as nothing to
            // play or stop.
            if (characterIndex < 0 || characterIndex >= characterDialogsInstances.Count || characterIndex >= characterDialogsLoadedConfigs.Count)
            {
                characterInstance = null;
                dialogConfig = null;
                return;
            }
            
            characterInstance = characterDialogsInstances[characterIndex];
            dialogConfig = characterDialogsLoadedConfigs[characterIndex];
        }

        private void SetMessageDialog(string message)
        {
            messageText.text = message;
        }

        // This function is called from the Animator
        public void ChangeDialog()
        {
            // This is read before advancing. With two instances at index 0, a check after
            // advancing would see index 1 as last and close the popup one dialog early.
            bool isLastCharacterDialog = currentCharacterDialogIndex >= characterDialogsInstances.Count - 1;
            ChangeToNextCharacterDialog();
            if (isLastCharacterDialog)
            {
                ExitButton();
            }
        }        

        /// <summary>
        /// Every exit, the close button included, goes through the delayed exit.
        /// </summary>
        public override void ExitButton()
        {
            StartCoroutine(WaitAndExit());
        }

        /// <summary>
        /// Requires the current popup's configurator to be a CharacterDialogueWindowConfigurator,
        /// whose background exit starts before the wait.
        /// </summary>
        protected IEnumerator WaitAndExit()
        {
            (WindowManager.Instance.CurrentPopup.WindowViewConfigurator as CharacterDialogueWindowConfigurator).QuitBackground();
            yield return new WaitForSeconds(waitTime);
            if (!string.IsNullOrEmpty(audioVOKey))
            {
                // The voice-over is sent only when a key was given, just before the base class
                // closes the window.
                AudioEventsBroadcaster.SendVOEvent(audioVOKey, MasterSoundManager.EventOption.PLAY, null);
            }
            base.ExitButton();
        }
    }
}
