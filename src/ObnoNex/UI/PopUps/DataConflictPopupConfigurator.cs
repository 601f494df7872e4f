/*
 * Fills a popup that compares local and cloud save data (hard coins, last level, date) from a
 * DataConflictPopupInfo passed as the first configuration parameter. Both dates are shifted by the
 * offset between the device clock and UnbiasedTime before display, and each text field is optional
 * and skipped when unassigned.
 */
using System;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.Windows;
using UnityEngine.UI;
using TMPro;

namespace ObnoNex.UI.PopUps
{
    /// <summary>
    /// Plain data holder for the two sides of the conflict; the configurator adds the clock offset
    /// to both dates only when it shows them.
    /// </summary>
    public class DataConflictPopupInfo
    {
        public int localHardCoins;
        public int localLastLevel;
        public DateTime localDate;
        public int cloudHardCoins;
        public int cloudLastLevel;
        public DateTime cloudDate;
    }

    public class DataConflictPopupConfigurator : WindowViewConfigurator
    {
        #region PRIVATE_CONSTS
        // Index of parameters
        private const int INFO_INDEX = 0;
        #endregion
        private const string LOG_CLOUD = "LogCloud";
        [Header("References")]
        public TextMeshProUGUI hardCoinLocalText;
        public Text levelLocalText;
        public Text dateLocalText;
        public TextMeshProUGUI hardCoinCloudText;
        public Text levelCloudText;
        public Text dateCloudText;
        bool logCloud;

        #region MONOBEHAVIOUR_METHODS
        /// <summary>
        /// Read once here, so changing the debug setting later doesn't change this popup's logging.
        /// </summary>
        private void Awake()
        {
            // Set logs
            logCloud = (DebugController.Instance.ShowLogs(LOG_CLOUD));
        }
        #endregion

        /// <summary>
        /// Nothing is written when the parameters are missing or empty or the first one is not a
        /// DataConflictPopupInfo. Otherwise both dates get the device clock minus UnbiasedTime
        /// added, and an offset of more than 24 hours either way is dropped to zero: 3 hours ahead
        /// adds 3 hours, 30 hours ahead adds nothing.
        /// </summary>
        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            // Set logs
            if (logCloud) Debug.Log("[DataConflictPopupConfigurator] Configure pop up");
            // No configuration
            if (configuration == null || configuration.parameters == null) { return; }
            // Configuration not empty
            if (configuration.parameters.Count > 0)
            {
                // Calculate more info to synchronize date with time when deserialized
                TimeSpan adjustTime = DateTime.Now - UnbiasedTime.Instance.Now();

                // If the time is more than 24 hours, the user changed date, so don't use the diference
                if (Mathf.Abs((float)adjustTime.TotalHours) > 24)
                    adjustTime = new TimeSpan(0);

                // Get info
                DataConflictPopupInfo info = configuration.parameters[INFO_INDEX] as DataConflictPopupInfo;
                // Cancel configuration
                if (info == null) { return; }

                // Config ui
                if (hardCoinLocalText != null) { hardCoinLocalText.text = info.localHardCoins.ToString(); }
                if (levelLocalText != null) { levelLocalText.text = DordaTo.Instance.localization.GetFormatted("level", info.localLastLevel); }
                if (dateLocalText != null) { dateLocalText.text = GetFormatedDate(info.localDate + adjustTime); }
                if (hardCoinCloudText != null) { hardCoinCloudText.text = info.cloudHardCoins.ToString(); }
                if (levelCloudText != null) { levelCloudText.text = DordaTo.Instance.localization.GetFormatted("level", info.cloudLastLevel); }
                if (dateCloudText != null) { dateCloudText.text = GetFormatedDate(info.cloudDate + adjustTime); }
            }
            // Set logs
            if (logCloud) Debug.Log("[DataConflictPopupConfigurator] Configured pop up");
        }

        /// <summary>
        /// Sets the formated date
        /// </summary>
        /// <returns>The formated date.</returns>
        /// <param name="date">Date</param>
        public string GetFormatedDate(DateTime date)
        {
            // Uses DateTime.ToString, so the result follows the current culture's default date and
            // time format.
            return date.ToString();
        }
    }
}
