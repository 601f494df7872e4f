/*
 * Switches the options window between its default and Android layouts: the Android panel is active
 * only when the context is UI_Android, and a null configuration falls back to the default panel.
 */
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;

using ObnoNex.AppManager;


namespace ObnoNex.UI.Windows
{
    public class OptionsWindowConfigurator : WindowViewConfigurator
    {
        public GameObject defaultPanel;
        public GameObject androidPanel;

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            if (configuration != null && configuration.Context == WindowContext.UI_Android)
            {
                defaultPanel.SetActive(false);
                androidPanel.SetActive(true);
            }
            else
            {
                defaultPanel.SetActive(true);
                androidPanel.SetActive(false);
            }
        }
    }
}
