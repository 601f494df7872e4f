/// <summary>
/// A Window replaces the current screen and is kept in the back history; a Popup opens over the
/// current screen and the popups already open, on the popup stack.
/// </summary>
public enum WindowType
{
    Window = 0,
    Popup = 1,
}

/// <summary>
/// Why a window was opened, read back by its logic and view through
/// WindowViewConfigurator.Configuration.Context. None when the caller gives no context.
/// </summary>
public enum WindowContext
{
    None = 0,
    Dialog_ExitApp,
    Dialog_QuitApp,
    Dialog_QuitLevel,
    Dialog_RetryLevel,
    Dialog_NoPossibleMatchedFound,
    DialogOk_PowerUpBought,
    Lose_OutOfMoves,
    Lose_QuitLevel,
    UI_Android,
    VideoRewardPopup,
    VideoRewardPopup_doubleDisabled,
    VideoRewardPopup_doubleEnabled,
    VideoRewardPopup_watchVideo,
}

/// <summary>
/// ExecuteIfReady runs the request at once when the manager is idle and drops it otherwise (a tap
/// during a transition does nothing). ExecuteWhenReady queues it behind the running transition and
/// the requests already queued.
/// </summary>
public enum NavigationActionPriority
{
    ExecuteIfReady = 0,
    ExecuteWhenReady = 1,
}

/// <summary>
/// What a popup request does while other popups are open (WindowData.NavigationQueueAction):
/// Stack opens it over them; Enqueue waits until no popup is open, higher WindowData.priority first.
/// </summary>
public enum NavigationQueueAction
{
    Stack = 0,
    Enqueue = 1,
}
