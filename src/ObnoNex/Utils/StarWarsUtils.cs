using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Menu.Loading;
using UnityEngine;

namespace ObnoNex.Utils
{
    /// <summary>
    /// The game's helpers (see GameUtils) and its navigation and link shortcuts. Partial: the board
    /// helpers live beside the board classes.
    /// </summary>
    public partial class StarWarsUtils : GameUtils<StarWarsUtils>
    {
        public const string DROID_BAY_SCENE = "2_DroidBay";

        /// <summary>
        /// Leaves the level (or the event) for the droid bay, through the loading screen; the bay then
        /// returns to the map (an event's level: to the event), whose flow runs what follows the level.
        /// </summary>
        public void GoToDroidBayFromGameOrEvent()
        {
            Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.cameFromGame = true;
            LoadingScreen.Instance.LoadScene(DROID_BAY_SCENE, ScreenOrientation.Portrait, -1, true, true);
        }

        #region External links
        // The addresses are localized texts, so each language can point to its own page.
        public void OpenCyteraWebsite()
        {
            OpenLocalizedUrl(DordaTo.CYTERA_WEBSITE);
        }

        public void OpenCyteraTermsOfUse()
        {
            OpenLocalizedUrl(DordaTo.CYTERA_TERMS_USE);
        }

        public void OpenCyteraPrivacyPolicy()
        {
            OpenLocalizedUrl(DordaTo.CYTERA_PRIVACY_POLICY);
        }

        public void OpenCyteraCostumerSupport()
        {
            OpenLocalizedUrl(DordaTo.CYTERA_COSTUMER_SUPPORT);
        }

        private void OpenLocalizedUrl(string key)
        {
            Application.OpenURL(Singleton<DordaTo>.Instance.localization.Get(key));
        }
        #endregion
    }
}
