/// <summary>
/// A character action that shows its progress in a HUD counter.
/// </summary>
public interface IUICounterOwner
{
    UICounter GetUICounter();
}
