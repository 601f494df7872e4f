/*
 * Turns off the map window's top panel buttons and sets MapController's flow input lock, then
 * completes at once. EnableCounterButtonsInteractable reverses both.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;
using ObnoNex.AppManager;


using ObnoNex.Maps;
public class DisableCounterButtonsInteractable : FlowAction
{
    private MapMainViewConfigurator mapMain;

    public DisableCounterButtonsInteractable()
    {
    }

    protected override void Init()
    {
        mapMain = Singleton<WindowManager>.Instance.CurrentWindow.GetWindowComponent<MapMainViewConfigurator>();
    }

    protected override System.Collections.IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        hasToRun.Invoke(true);
        yield return null;
    }

    protected override void Action()
    {
        // The null check means the input lock is still set when Init found no configurator.
        if (mapMain != null)
        {
            mapMain.InteractableTopPanelButtons(false);
        }

        Singleton<MapController>.Instance.MapFlowInputLock = true;
        ActionCompleted();
    }
}
