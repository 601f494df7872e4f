/*
 * A window view configurator whose dynamic configuration does nothing, so any parameters passed
 * when opening it are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

namespace ObnoNex.UI.Windows
{
    public class CyteraProductsWindowConfigurator : WindowViewConfigurator
    {
        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {

        }
    }
}
