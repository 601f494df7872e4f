/*
 * Always runs: the condition reports true without checking any state, and the action turns on the
 * map's path drawer and completes in the same call.
 */
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.Maps;

public class EnablePathDrawer : FlowAction
{
    protected override void Init()
    {
    }

    protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        hasToRun(true);
        yield return null;
    }

    protected override void Action()
    {
        Singleton<MapController>.Instance.pathDrawer.SetPathDrawerActive(true);
        ActionCompleted();
    }
}
