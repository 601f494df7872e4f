/*
 * Waits delay seconds in a coroutine and then has the path drawer initialise its nodes.
 */
using ElmeNex.Core.Utils;
using System.Collections;
using UnityEngine;

using ObnoNex.Maps;

public class InitNodes : FlowAction
{
    public float delay;
    public bool waitForDelay;

    public InitNodes()
    {
    }

    protected override void Init()
    {
    }

    protected override System.Collections.IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        hasToRun.Invoke(true);
        yield return null;
    }

    protected override void Action()
    {
        StartCoroutine(InitNodesAction());
        // With waitForDelay false, the action completes at once while node setup still happens
        // later. With it true, completion waits until the coroutine has called InitNodes.
        if (!waitForDelay)
            ActionCompleted();
    }

    private IEnumerator InitNodesAction()
    {
        yield return new WaitForSeconds(delay);
        Singleton<MapController>.Instance.pathDrawer.InitNodes();

        if (waitForDelay)
            ActionCompleted();
    }
}
