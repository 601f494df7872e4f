using System;
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.PopUps;
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.UI.Windows
{
    /// <summary>
    /// Tutorial popup with a character: each Continue shows the next line of the character's
    /// dialog (CharacterTutorialViewConfiguration.characterDialog, localization keys) and raises
    /// OnChangeDialog with its index; after the last line Continue closes the popup. The character's
    /// prefab is loaded from its bundle (or Resources when the bundle is excluded) under
    /// characterReference.
    /// </summary>
    public class CharacterTutorialWindowLogic : TutorialPanelWindowLogic
    {
        /// <summary>
        /// Listeners receive the index of the line just shown, starting at 0 on every show.
        /// </summary>
        public static event Action<int> OnChangeDialog;

        [Header("Character")]
        public Transform characterReference;

        private string[] dialog;
        private int dialogIndex;
        /// <summary>
        /// Non-null while a character is loaded, which stops a repeated pre-show from loading a
        /// second one.
        /// </summary>
        private GameObject characterInstance;

        protected override void WindowPreShow(Window window, bool forward)
        {
            base.WindowPreShow(window, forward);
            dialogIndex = 0;
            dialog = null;
            CharacterTutorialViewConfiguration info = null;
            if (window.WindowViewConfigurator != null && window.WindowViewConfigurator.Configuration != null
                && window.WindowViewConfigurator.Configuration.parameters.Count > 0)
            {
                info = window.WindowViewConfigurator.Configuration.parameters[0] as CharacterTutorialViewConfiguration;
            }
            if (info == null)
            {
                return;
            }
            dialog = info.characterDialog;
            if (!string.IsNullOrEmpty(info.characterPrefabName) && characterInstance == null)
            {
                StartCoroutine(LoadCharacter(info.characterBundle, info.characterPrefabName));
            }
            ShowDialog();
        }

        protected override void WindowHidden(Window window)
        {
            if (characterInstance != null)
            {
                Destroy(characterInstance);
                characterInstance = null;
            }
            base.WindowHidden(window);
        }

        public override void Continue()
        {
            // With three lines, pre-show shows index 0 and two Continues show 1 and 2. The third
            // Continue reaches base.Continue because 2 + 1 is not below 3. A null dialog goes to
            // base at once.
            if (dialog != null && dialogIndex + 1 < dialog.Length)
            {
                dialogIndex++;
                ShowDialog();
            }
            else
            {
                base.Continue();
            }
        }

        private void ShowDialog()
        {
            // With no dialog, or an index past the end, the text and listeners are left untouched.
            if (dialog == null || dialogIndex >= dialog.Length)
            {
                return;
            }
            UITutorialViewConfigurator configurator = Window.WindowViewConfigurator as UITutorialViewConfigurator;
            if (configurator != null && configurator.tutorialText != null)
            {
                configurator.tutorialText.text = Singleton<DordaTo>.Instance.localization.Get(dialog[dialogIndex]);
            }
            if (OnChangeDialog != null)
            {
                OnChangeDialog(dialogIndex);
            }
        }

        private IEnumerator LoadCharacter(string bundle, string prefabName)
        {
            GameObject prefab = null;
            // An empty bundle name, or a bundle excluded by the asset-bundle configuration, loads
            // the prefab from Resources by its name.
            if (string.IsNullOrEmpty(bundle) || Singleton<DordaTo>.Instance.configuration.assetBundles.IsCharacterExcluded(bundle))
            {
                prefab = Resources.Load(prefabName) as GameObject;
            }
            else
            {
                // Bundle assets are requested under the lower-cased prefab name; the callback
                // fills prefab, which stays null if nothing comes back.
                yield return StartCoroutine(Singleton<StarWarsUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, prefabName.ToLower(),
                    (GameObject obj) => { prefab = obj; }));
            }
            if (prefab == null)
            {
                Debug.LogError("[CharacterTutorialWindowLogic] Character prefab could not be loaded: " + prefabName);
                yield break;
            }
            // Parented to characterReference, or to this object when that is unset.
            characterInstance = Instantiate(prefab, characterReference != null ? characterReference : transform);
            // Setting the name drops the "(Clone)" suffix that Unity adds; the local position,
            // rotation and scale are then set to the prefab's, relative to the new parent.
            characterInstance.name = prefab.name;
            characterInstance.transform.localPosition = prefab.transform.localPosition;
            characterInstance.transform.localRotation = prefab.transform.localRotation;
            characterInstance.transform.localScale = prefab.transform.localScale;
        }
    }
}
