/*
 * Sets the time-up popup image to the events controller's coming-soon sprite during static
 * configuration.
 */
using ObnoNex.AppManager;

public class EventTimeUpViewConfigurator : WindowViewConfigurator
{
    public UnityEngine.UI.Image popupImage;

    protected internal override void StaticConfigure()
    {
        popupImage.sprite = DordaTo.Instance.eventsController.comingSoonImage;
    }
}
