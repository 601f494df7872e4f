using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

namespace ObnoNex.UI.Windows
{
    /// <summary>
    /// Configurator for the messages popup; it applies no per-show configuration.
    /// </summary>
    public class MessagesWindowConfigurator : WindowViewConfigurator
    {
        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {

        }
    }
}
