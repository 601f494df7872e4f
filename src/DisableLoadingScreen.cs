/*
 * Tells an existing loading screen that the scene is ready and completes only when the loading
 * screen reports it has ended.
 */
using System.Collections;
using ObnoNex.Menu.Loading;

public class DisableLoadingScreen : FlowAction
{
    protected override void Init()
    {
    }

    protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        hasToRun(LoadingScreen.isInstanced());
        yield return null;
    }

    protected override void Action()
    {
        LoadingScreen.OnEndedLoadingScreen += OnEndedLoadingScreen;
        LoadingScreen.Instance.SetSceneReady();
    }

    void OnEndedLoadingScreen()
    {
        // Unsubscribing first keeps a later end event from completing this action a second time.
        LoadingScreen.OnEndedLoadingScreen -= OnEndedLoadingScreen;
        ActionCompleted();
    }
}
