/*
 * Makes the map window's top panel buttons interactable again and clears MapController's flow
 * input lock, completing immediately. It undoes what DisableCounterButtonsInteractable sets.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;
using ObnoNex.AppManager;


using ObnoNex.Maps;
public class EnableCounterButtonsInteractable : FlowAction
{
    private MapMainViewConfigurator mapMain;

    public EnableCounterButtonsInteractable()
    {
    }

    protected override void Init()
    {
        // The configurator is looked up only when the current window is MapMain. Otherwise mapMain
        // keeps its previous value, null on a new instance, and Action only clears the input lock.
        if (Singleton<WindowManager>.Instance.CurrentWindow.WindowId == WindowId.MapMain)
        {
            mapMain = Singleton<WindowManager>.Instance.CurrentWindow.GetWindowComponent<MapMainViewConfigurator>();
        }
    }

    protected override System.Collections.IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        hasToRun.Invoke(true);
        yield return null;
    }

    protected override void Action()
    {
        if (mapMain != null)
        {
            mapMain.InteractableTopPanelButtons(true);
        }

        Singleton<MapController>.Instance.MapFlowInputLock = false;
        ActionCompleted();
    }
}
