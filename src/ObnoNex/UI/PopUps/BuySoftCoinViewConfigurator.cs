/*
 * Fills the buy-soft-coin dialog from the first window parameter. It keeps the
 * BuySoftCoinPopupInfo for later reads through CurrentPopUpInfo and writes a formatted line into
 * the dialog text. A missing configuration, an empty parameter list or a parameter of the wrong
 * type leaves both the text and the stored info unchanged.
 */
namespace ObnoNex.UI.PopUps
{
    using TMPro;
    using UnityEngine;

    // - Takes care of the configuration from the Window creation
    // - Various configurations can be added to this script
    public class BuySoftCoinViewConfigurator : WindowViewConfigurator
    {
        [Header("References")]
        [Space(5)]
        public TextMeshProUGUI dialogText;
        
        [Space(5)]
        [Header("Texts")]
        public string templateText;
        
        private BuySoftCoinPopupInfo popupInfo;
        public BuySoftCoinPopupInfo CurrentPopUpInfo { get { return popupInfo;}}
        
        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            if(configuration == null || configuration.parameters == null || configuration.parameters.Count == 0){
                return;
            }

            BuySoftCoinPopupInfo popupInfo = configuration.parameters[0] as BuySoftCoinPopupInfo;
            if(popupInfo == null){
                return;
            }

            // The info is stored before the text check, so a purchase can still read it when
            // dialogText is unassigned.
            this.popupInfo = popupInfo;
            
            int softCoinAmount = popupInfo.softCoinAmount;
            int hardCoinCost = popupInfo.hardCoinCost;

            // The template takes {0} as the soft coin amount and {1} as the hard coin cost, so
            // "Get {0} for {1}" with 500 and 20 gives "Get 500 for 20"; a placeholder such as {2}
            // throws FormatException.
            string arg = string.Format(templateText, softCoinAmount, hardCoinCost);

            if(dialogText != null){
                dialogText.text = arg;
            }
        }
    }
}
