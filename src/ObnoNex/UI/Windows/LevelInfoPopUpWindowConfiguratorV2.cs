/*
 * On dynamic configuration, ignores the passed configuration and has the view component on the
 * same object configure itself from shared state.
 */
namespace ObnoNex.UI.Windows
{
    public class LevelInfoPopUpWindowConfiguratorV2 : WindowViewConfigurator
    {
        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            var configurator = this.GetComponent<LevelInfoPopUpWindowViewV2>();
            configurator.Configure();
        }
    }
}
