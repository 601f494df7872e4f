/*
 * Passes the first three window parameters, unchanged, to Configure on the
 * LevelInfoPopUpWindowView on the same GameObject.
 */
using UnityEngine;

namespace ObnoNex.UI.Windows
{
    public class LevelInfoPopUpWindowConfigurator : WindowViewConfigurator
    {

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            LevelInfoPopUpWindowView component = base.GetComponent<LevelInfoPopUpWindowView>();

            // Needs at least three parameters and the view component on this GameObject; otherwise
            // this line throws.
            component.Configure(configuration.parameters[0], configuration.parameters[1], configuration.parameters[2]);
        }
    }
}
