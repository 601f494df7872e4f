/// <summary>
/// One request made to the WindowManager (NavigateTo, Back or ClosePopup). The manager returns it
/// so the caller can see whether it was run, is still waiting or was dropped.
/// </summary>
public class NavigationAction
{
    public enum ActionType
    {
        NavigateTo,
        Back,
        ClosePopup,
    }

    public enum ActionState
    {
        Waiting,
        Running,
        Done,
        Discarded,
    }

    public ActionType Type { get; private set; }
    public WindowId WindowId { get; private set; }
    public WindowViewConfiguration Configuration { get; private set; }
    public NavigationActionPriority Priority { get; private set; }
    public bool CloseCurrentPopup { get; private set; }
    public ActionState State { get; internal set; }

    public bool IsDone { get { return State == ActionState.Done; } }
    public bool IsDiscarded { get { return State == ActionState.Discarded; } }

    public NavigationAction(ActionType type, WindowId windowId, WindowViewConfiguration configuration,
        NavigationActionPriority priority, bool closeCurrentPopup = false)
    {
        Type = type;
        WindowId = windowId;
        Configuration = configuration;
        Priority = priority;
        CloseCurrentPopup = closeCurrentPopup;
        State = ActionState.Waiting;
    }

    public override string ToString()
    {
        return Type + "(" + WindowId + ", " + Priority + ") " + State;
    }
}
