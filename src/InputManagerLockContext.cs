/// <summary>
/// Input manager lock contexts, each with an explicit value from zero to four.
/// </summary>
public enum InputManagerLockContext
{
    WindowManagerAnimating = 0,
    DroidBayMainAnimatingTop = 1,
    CheckingInternet = 2, 
    Purchasing = 3,
    MapFlowAction = 4
}
