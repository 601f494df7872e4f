/*
 * Configures the more-lives popup on top of the virtual-purchase configurator. When infinite lives
 * are active it fills the unlimited variant of the panel; otherwise it picks the full or not-full
 * panel from whether lives are at max. UpdateUI runs on dynamic configuration, on every
 * HealthController lives change, and from the window logic's show hooks. Separately, Update
 * rewrites the minutes label every frame from the health timer. The header goes to either the
 * TextMeshPro or the legacy Text label depending on IsRomanic, and the other label is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.DroidBay;
using ObnoNex.HealthSystem;
using ObnoNex.UI.PopUps;
using System;


namespace ObnoNex.UI.Windows
{
    public class MoreLivesWindowConfigurator : VirtualPurchaseWindowConfigurator
    {
        /// <summary>
        /// Static event raised by the normal panel when lives are not full and no lives are left.
        /// </summary>
        public static event System.Action OnShowNoLifesPopup;

        [Header("References")]
        public Text minutesLabel;
        public Button refillButton;
        public Button unlimitedOkButton;
        public Button fullOkButton;
        public Text lifes_message;

        /// <summary>
        /// Header target used when the localization is Romanic; unlimitedHeaderTextNonRomanic below
        /// serves every other language.
        /// </summary>
        public TextMeshProUGUI unlimitedHeaderText;
        public Text unlimitedHeaderTextNonRomanic;

        public GameObject notFullPanel;
        public GameObject fullPanel;

        public GameObject normalTimer;
        public GameObject unlimitedTimer;

        public string unlimitedHeaderKey = "morelivespopup_unlimited_header_1";
        public string normalHeaderKey = "morelivespopup_header_1";
        public string unlimitedDescriptionKey = "morelivespopup_unlimited_full_text";
        
        private bool isUnlimitedTime;

        void HandleOnTimerReachedZero()
        {
        }

        void HandleOnLivesValueChanged()
        {
            UpdateUI();
        }

        protected override void DynamicConfigure(WindowViewConfiguration conf)
        {
            // Base configuration runs before the panel refresh.
            base.DynamicConfigure(conf);
            UpdateUI();
        }

        public void UpdateUI()
        {
            bool isUnlimitedActive = DordaTo.Instance.healthController.IsInfiniteLivesActive;

            if (isUnlimitedActive)
            {
                LoadUnlimitedPanel();
            }
            else
            {
                LoadNormalPanel();
            }
        }

        private void LoadUnlimitedPanel()
        {
            // The unlimited view reuses the not-full panel, replacing refill with an
            // always-interactable OK button. The full panel is not touched here.
            notFullPanel.SetActive(true);
            refillButton.gameObject.SetActive(false);
            unlimitedOkButton.gameObject.SetActive(true);
            unlimitedOkButton.interactable = true;

            normalTimer.SetActive(false);
            unlimitedTimer.SetActive(true);

            bool unused = false;

            // The label is filled right away so it is correct before the next Update; the out flag
            // is discarded.
            minutesLabel.text = DordaTo.Instance.healthController.HealthTimeToString(out unused);

            lifes_message.text = DordaTo.Instance.localization.Get(unlimitedDescriptionKey);

            if (DordaTo.Instance.localization.IsRomanic)
            {
                unlimitedHeaderText.text = DordaTo.Instance.localization.Get(unlimitedHeaderKey);
                unlimitedHeaderTextNonRomanic.gameObject.SetActive(false);
            }
            else
            {
                unlimitedHeaderTextNonRomanic.text = DordaTo.Instance.localization.Get(unlimitedHeaderKey);
                unlimitedHeaderText.gameObject.SetActive(false);
            }
        }

        private void LoadNormalPanel()
        {
            // Neither timer object is switched here, so the normal view keeps whatever timer state
            // was set before.
            bool isFull = DordaTo.Instance.healthController.IsLifeAtMax();

            notFullPanel.SetActive(!isFull);
            fullPanel.SetActive(isFull);
            // activeSelf reflects the value just set, so this branch is the not-full case.
            if (notFullPanel.activeSelf)
            {
                if (isFull)
                {
                    minutesLabel.gameObject.SetActive(false);
                    refillButton.interactable = false;
                }
                else
                {
                    minutesLabel.gameObject.SetActive(true);
                    refillButton.interactable = true;
                    // Example: with 3 lives left the "morelivespopup_text_nolifes" text is shown.
                    // With 0 left, "morelivespopup_text_lifesleft" is shown and OnShowNoLifesPopup
                    // fires.
                    if (DordaTo.Instance.healthController.GetLivesLeft() > 0)
                    {
                        lifes_message.text = DordaTo.Instance.localization.Get("morelivespopup_text_nolifes");
                    }
                    else
                    {
                        lifes_message.text = DordaTo.Instance.localization.Get("morelivespopup_text_lifesleft");
                        if (OnShowNoLifesPopup != null)
                        {
                            OnShowNoLifesPopup();
                        }
                    }
                }
            }
            else
            {
                // When full, only the full panel's OK button is made interactable.
                fullOkButton.interactable = true;
            }

            {
                // The normal header key is applied whether or not lives are full.
                if (DordaTo.Instance.localization.IsRomanic)
                {
                    unlimitedHeaderText.text = DordaTo.Instance.localization.Get(normalHeaderKey);
                    unlimitedHeaderTextNonRomanic.gameObject.SetActive(false);
                }
                else
                {
                    unlimitedHeaderTextNonRomanic.text = DordaTo.Instance.localization.Get(normalHeaderKey);
                    unlimitedHeaderText.gameObject.SetActive(false);
                }
            }
        }

        // Use this for initialization
        void Start()
        {
            // Subscribed in Start rather than on enable, so the handlers stay attached while the
            // object is disabled until OnDestroy removes them.
            HealthController.OnTimerReachedZero += HandleOnTimerReachedZero;
            HealthController.OnLivesValueChanged += HandleOnLivesValueChanged;
        }

        // Update is called once per frame
        void Update()
        {
            // Runs every frame and overwrites whatever the panel loaders wrote. The out flag lands
            // in isUnlimitedTime.
            minutesLabel.text = DordaTo.Instance.healthController.HealthTimeToString(out isUnlimitedTime);
        }

        private void OnDestroy()
        {
            HealthController.OnTimerReachedZero -= HandleOnTimerReachedZero;
            HealthController.OnLivesValueChanged -= HandleOnLivesValueChanged;
        }
    }
}
