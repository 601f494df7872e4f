namespace ObnoNex.UI.Windows
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Configures the view with the correct menu information.
    /// </summary>
    [Serializable]
    public class WinPanelReferences
    {
        #region public references

        /// <summary>
        /// Panel identifier.
        /// </summary>
        public string id;

        /// <summary>
        /// Panel game object reference.
        /// </summary>
        public GameObject panelGO;

        /// <summary>
        /// Level complete translation label.
        /// </summary>
        public LocalizeNonRomanicSelector levelCompleteLabel;

        /// <summary>
        /// Tier label.
        /// </summary>
        public Text tierLabel;

        /// <summary>
        /// Score counter.
        /// </summary>
        public Text scoreCounter;

        /// <summary>
        /// Collect button animation.
        /// </summary>
        public Animator buttonCollectAnimator;

        /// <summary>
        /// Used when several rewards are shown; index i of the texts matches index i of the icons.
        /// </summary>
        [Header("Rewards")]
        public Text[] rewardsText;

        public Image[] rewardsIcon;

        /// <summary>
        /// Single reward and no reward elements are separate from the multi-reward arrays.
        /// </summary>
        public Text singleRewardText;
        public Text noRewardText;
        public Image singleRewardIcon;
        public GameObject separator;

        #endregion
    }
}
