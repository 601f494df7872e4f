/*
 * Marks the end of a flow: it always runs and completes as soon as Action is called, doing nothing
 * else.
 */
using ElmeNex.Core.Utils;

public class EndPoint : FlowAction
{
    public EndPoint() { }

    protected override void Init()
    { }

    protected override System.Collections.IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        hasToRun.Invoke(true);
        yield return null;
    }

    protected override void Action()
    {
        ActionCompleted();
    }
}
