/*
 * Chooses a localization key from the window context, localizes it, and writes it to the
 * TextMeshPro label for Romanic languages or to the legacy Text otherwise. The label that is not
 * used is hidden. Base configuration runs last.
 */
using ObnoNex.AppManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
    public class LosePanelWindowConfigurator : WindowViewConfigurator
    {
        public string localization_key_level = "popup_lose_level";

        public TextMeshProUGUI upperText;

        public Text upperTextNonRomanic;

        /// <summary>
        /// These are localization keys rather than display text; they are passed to localization
        /// Get.
        /// </summary>
        public string youQuitText;
        public string outOfMovesText;

        [SerializeField]
        protected RemainGoalUIConfigurator remainGoalUIConfigurator;

        private string levelText;


        protected override void DynamicConfigure(WindowViewConfiguration conf)
        {
            // For any context other than the two below, the key stays empty and the empty string
            // is what gets localized.
            string popupText = string.Empty;
            switch (conf.Context)
            {
                case WindowContext.Lose_OutOfMoves:
                    popupText = outOfMovesText;
                    break;

                case WindowContext.Lose_QuitLevel:
                    popupText = youQuitText;
                    break;

            }
            if (ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.localization.IsRomanic)
            {
                upperText.text = ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.localization.Get(popupText);
                upperTextNonRomanic.gameObject.SetActive(false);
            }
            else
            {
                upperTextNonRomanic.text = ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.localization.Get(popupText);
                upperText.gameObject.SetActive(false);
            }
            // Base configuration runs only after the label text and visibility have been set.
            base.DynamicConfigure(conf);
        }
    }
}
