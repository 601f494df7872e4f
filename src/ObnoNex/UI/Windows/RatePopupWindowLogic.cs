/*
 * Rate-the-app popup. Awake copies the inspector strings into the title, description and button
 * labels, skipping any reference that is not assigned. YesButtonAction opens the rating URL
 * through AppRater and then navigates back to close the popup.
 */
using UnityEngine;
using TMPro;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;
using UnityEngine.UI;

namespace ObnoNex.UI.Windows
{
    public class RatePopupWindowLogic : StarWarsWindowLogic
    {
        #region PUBLIC_VARIABLES
        [Header("References")]
        public TextMeshProUGUI title;
        public Text description;
        public TextMeshProUGUI button;

        /// <summary>
        /// Defaults apply unless they are overridden in the inspector. They are written once, in
        /// Awake, so changing them afterwards does not update the labels.
        /// </summary>
        [Header("Texts")]
        public string titleText = "Rate The App";
        public string descriptionText = "Are you having fun? Please, take a moment to rate the app.";
        public string buttonText = "Rate!";
        #endregion

        #region PRIVATE_VARIABLES
        private System.Action pendingExitAction; 
        #endregion

        #region UNITY_BEHAVIOUR
        private void Awake()
        {
            if (title != null)
            {
                title.text = titleText;
            }

            if (description != null)
            {
                description.text = descriptionText;
            }

            if (button != null)
            {
                button.text = buttonText;
            }
        }
        #endregion

        #region PUBLIC_METHODS
        public void YesButtonAction()
        {
            // The rating page opens before the back navigation is requested.
            AppRater.OpenRateUrl();

            //Close the popup
            Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
        }
        #endregion

        #region TRANSITION_METHODS

        protected override void WindowHidden(Window window)
        {
            base.WindowHidden(window);
        }
        #endregion
    }
}
