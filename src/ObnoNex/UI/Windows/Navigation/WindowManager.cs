using System;
using System.Collections;
using System.Collections.Generic;
using DebugTools;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Opens and closes the game's screens and popups. Screens (WindowType.Window) replace each other
/// and are kept in a back history; popups open over the current screen on a popup stack.
///
/// Requests (NavigateTo, Back, ClosePopup) run one at a time. While a transition plays the manager
/// is not ready: an ExecuteIfReady request made then is dropped, an ExecuteWhenReady one waits its
/// turn; one made by a window's hidden hooks, once that window has finished hiding, waits its turn too. A popup whose database entry says Enqueue waits until no popup is open.
///
/// A window is the one placed in a loaded scene (a GameObject named after its WindowId carrying a
/// window logic or view), else the instance already made, else a copy, under the manager's canvas,
/// of the prefab at its WindowManagerDatabase entry's path (default: settings.windowsPath/Id).
/// Animations last the time of their GUIAnimation (or the settings' default) in real time, so a
/// popup that stops the game's time as it opens (a store) still opens and closes.
/// </summary>
public class WindowManager : Singleton<WindowManager>
{
    #region Events
    public event Action<Window, bool> OnWindowPreShow;
    public event Action<Window> OnWindowShown;
    public event Action<Window> OnWindowHidden;
    public event Action<Window, GUIAnimationContext> OnWindowAnimationStart;
    public event Action<Window, GUIAnimationContext> OnWindowAnimationEnd;

    /// <summary>
    /// Raised with the new value each time IsReady changes.
    /// </summary>
    public event Action<bool> OnStateChanged;
    #endregion

    #region Fields
    private const string DEFAULT_WINDOWS_PATH = "Windows";

    private WindowManagerSettings settings;
    private WindowManagerDatabase database;
    private Canvas canvas;

    private readonly Dictionary<WindowId, Window> instances = new Dictionary<WindowId, Window>();
    private readonly HashSet<Window> sceneWindows = new HashSet<Window>();
    private readonly List<Window> history = new List<Window>();
    private readonly List<PopupWindow> popupStack = new List<PopupWindow>();
    private readonly List<NavigationAction> queue = new List<NavigationAction>();
    private readonly List<NavigationAction> deferred = new List<NavigationAction>();

    private bool busy;
    private bool processing;
    private bool instantTransitions;
    private bool lastReady;
    private bool raisingHidden;
    #endregion

    #region Properties
    public bool Initialized { get; private set; }

    /// <summary>
    /// True when initialized, no transition is playing and no request is waiting its turn.
    /// </summary>
    public bool IsReady
    {
        get { return Initialized && !busy && queue.Count == 0; }
    }

    /// <summary>
    /// The screen on display (the popups are over it), or null before Init.
    /// </summary>
    public Window CurrentWindow
    {
        get { return history.Count > 0 ? history[history.Count - 1] : null; }
    }

    /// <summary>
    /// The top popup, or null when no popup is open.
    /// </summary>
    public PopupWindow CurrentPopup
    {
        get
        {
            PrunePopups();
            return popupStack.Count > 0 ? popupStack[popupStack.Count - 1] : null;
        }
    }

    /// <summary>
    /// The open popups, bottom first. Read-only for callers: close popups through ClosePopup.
    /// </summary>
    public List<PopupWindow> PopupStack
    {
        get
        {
            PrunePopups();
            return popupStack;
        }
    }

    /// <summary>
    /// The canvas the windows are made under (its worldCamera is the UI camera).
    /// </summary>
    public Canvas Canvas
    {
        get
        {
            if (canvas == null)
            {
                CreateCanvas();
            }
            return canvas;
        }
    }
    #endregion

    #region Unity
    protected override void OnInstanceRegistered()
    {
        DontDestroyOnLoad(gameObject);
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Loads the settings and database, makes the canvas and shows initWindow at once (no
    /// animation), so the manager is ready when Init returns. Called again, it navigates to
    /// initWindow.
    /// </summary>
    public void Init(WindowId initWindow)
    {
        if (Initialized)
        {
            Debugger.LogWarning("[WindowManager] Init called twice; navigating to " + initWindow);
            NavigateTo(initWindow, null, NavigationActionPriority.ExecuteWhenReady);
            return;
        }

        settings = WindowManagerSettingsManager.Settings;
        if (settings == null)
        {
            settings = ScriptableObject.CreateInstance<WindowManagerSettings>();
            settings.windowsPath = DEFAULT_WINDOWS_PATH;
        }
        if (!string.IsNullOrEmpty(settings.databasePath))
        {
            database = Resources.Load(settings.databasePath, typeof(WindowManagerDatabase)) as WindowManagerDatabase;
        }
        if (database == null)
        {
            Debugger.LogWarning("[WindowManager] No window database at '" + settings.databasePath + "'; default entries are used.");
        }
        CreateCanvas();
        Initialized = true;

        if (settings.preloadManagement == MemoryManagement.All && database != null && database.WindowsData != null)
        {
            for (int i = 0; i < database.WindowsData.Count; i++)
            {
                if (database.WindowsData[i] != null && database.WindowsData[i].windowId != initWindow)
                {
                    GetOrCreateWindow(database.WindowsData[i].windowId);
                }
            }
        }

        if (initWindow != WindowId.None)
        {
            instantTransitions = true;
            try
            {
                Execute(new NavigationAction(NavigationAction.ActionType.NavigateTo, initWindow, null, NavigationActionPriority.ExecuteWhenReady));
            }
            finally
            {
                instantTransitions = false;
            }
        }
        ProcessQueue();
    }

    /// <summary>
    /// Opens the screen or popup with that id, configured with configuration (none: one without parameters).
    /// </summary>
    public NavigationAction NavigateTo(WindowId windowId, WindowViewConfiguration configuration = null,
        NavigationActionPriority priority = NavigationActionPriority.ExecuteWhenReady)
    {
        return Request(new NavigationAction(NavigationAction.ActionType.NavigateTo, windowId, configuration, priority));
    }

    /// <summary>
    /// Closes the top popup, or, with no popup open, returns to the previous screen of the history.
    /// A popup whose database entry says it can't be dismissed is only closed when closeCurrentPopup
    /// is true.
    /// </summary>
    public NavigationAction Back(bool closeCurrentPopup = false, NavigationActionPriority priority = NavigationActionPriority.ExecuteWhenReady)
    {
        return Request(new NavigationAction(NavigationAction.ActionType.Back, WindowId.None, null, priority, closeCurrentPopup));
    }

    /// <summary>
    /// Closes that popup wherever it is on the stack; one still waiting to open is cancelled.
    /// </summary>
    public NavigationAction ClosePopup(WindowId windowId, NavigationActionPriority priority = NavigationActionPriority.ExecuteWhenReady)
    {
        return Request(new NavigationAction(NavigationAction.ActionType.ClosePopup, windowId, null, priority));
    }

    /// <summary>
    /// The window with that id if it is the current screen or an open popup, else null.
    /// </summary>
    public Window GetActiveWindow(WindowId windowId)
    {
        PrunePopups();
        for (int i = popupStack.Count - 1; i >= 0; i--)
        {
            if (popupStack[i].WindowId == windowId)
            {
                return popupStack[i];
            }
        }
        Window current = CurrentWindow;
        if (current != null && current.WindowId == windowId && current.IsAlive)
        {
            return current;
        }
        return null;
    }
    #endregion

    #region Queue
    private NavigationAction Request(NavigationAction action)
    {
        if (action.Priority == NavigationActionPriority.ExecuteIfReady && !IsReady && !raisingHidden)
        {
            action.State = NavigationAction.ActionState.Discarded;
            Debugger.LogVerbose("[WindowManager] Not ready, dropped " + action);
            return action;
        }
        queue.Add(action);
        ProcessQueue();
        return action;
    }

    /// <summary>
    /// Runs the waiting requests in order until one starts a transition that takes time. Deferred
    /// popups run once the popup stack is empty, highest priority first.
    /// </summary>
    private void ProcessQueue()
    {
        if (processing)
        {
            return;
        }
        processing = true;
        try
        {
            while (Initialized && !busy)
            {
                NavigationAction next = null;
                if (queue.Count > 0)
                {
                    next = queue[0];
                    queue.RemoveAt(0);
                }
                else if (deferred.Count > 0 && PopupStack.Count == 0)
                {
                    next = TakeDeferred();
                }
                if (next == null)
                {
                    break;
                }
                Execute(next);
            }
        }
        finally
        {
            processing = false;
        }
        UpdateState();
    }

    private NavigationAction TakeDeferred()
    {
        int best = 0;
        for (int i = 1; i < deferred.Count; i++)
        {
            if (GetWindowData(deferred[i].WindowId).priority > GetWindowData(deferred[best].WindowId).priority)
            {
                best = i;
            }
        }
        NavigationAction action = deferred[best];
        deferred.RemoveAt(best);
        return action;
    }

    private void UpdateState()
    {
        bool ready = IsReady;
        if (ready != lastReady)
        {
            lastReady = ready;
            Window.Raise(OnStateChanged, h => h(ready));
        }
    }

    private void Execute(NavigationAction action)
    {
        action.State = NavigationAction.ActionState.Running;
        switch (action.Type)
        {
            case NavigationAction.ActionType.NavigateTo:
                ExecuteNavigateTo(action);
                break;
            case NavigationAction.ActionType.Back:
                ExecuteBack(action);
                break;
            case NavigationAction.ActionType.ClosePopup:
                PopupWindow popup = FindPopup(action.WindowId);
                if (popup == null)
                {
                    // A popup still waiting its turn to open is not opened any more.
                    deferred.RemoveAll(d => d.WindowId == action.WindowId && Cancel(d));
                    Finish(action);
                }
                else
                {
                    Run(action, ClosePopupRoutine(popup));
                }
                break;
        }
    }

    private void ExecuteNavigateTo(NavigationAction action)
    {
        WindowData data = GetWindowData(action.WindowId);
        if (action.WindowId == WindowId.None || !IsAllowed(data))
        {
            Discard(action, "not allowed from the window on display");
            return;
        }
        // Navigated with no configuration: the view gets one without parameters, as the configurators' guards expect.
        WindowViewConfiguration configuration = action.Configuration ?? new WindowViewConfiguration(null) { parameters = null };

        if (data.windowType == WindowType.Popup)
        {
            if (FindPopup(action.WindowId) != null)
            {
                Discard(action, "already open");
                return;
            }
            if (data.NavigationQueueAction == NavigationQueueAction.Enqueue && PopupStack.Count > 0)
            {
                action.State = NavigationAction.ActionState.Waiting;
                deferred.Add(action);
                return;
            }
            PopupWindow popup = GetOrCreateWindow(action.WindowId) as PopupWindow;
            Run(action, OpenPopupRoutine(popup, configuration));
        }
        else
        {
            Window window = GetOrCreateWindow(action.WindowId);
            if (window == CurrentWindow && window.IsAlive)
            {
                // Already on display: close the popups over it and configure it again.
                CloseAllPopupsAtOnce();
                Activate(window);
                window.Configure(configuration);
                Finish(action);
                return;
            }
            Run(action, ShowWindowRoutine(window, configuration, true));
        }
    }

    private void ExecuteBack(NavigationAction action)
    {
        PopupWindow top = CurrentPopup;
        if (top != null)
        {
            if (!action.CloseCurrentPopup && !top.Data.canBeDismissed)
            {
                Discard(action, top.WindowId + " can't be dismissed by back");
                return;
            }
            Run(action, ClosePopupRoutine(top));
            return;
        }
        if (history.Count < 2)
        {
            Discard(action, "no previous window");
            return;
        }
        Window previous = history[history.Count - 2];
        if (!previous.IsAlive)
        {
            instances.Remove(previous.WindowId);
            previous = GetOrCreateWindow(previous.WindowId);
            history[history.Count - 2] = previous;
        }
        Run(action, ShowWindowRoutine(previous, previous.WindowViewConfigurator != null && previous.WindowViewConfigurator.Configuration != null
            ? previous.WindowViewConfigurator.Configuration : new WindowViewConfiguration(new List<object>()), false));
    }

    private void Discard(NavigationAction action, string reason)
    {
        action.State = NavigationAction.ActionState.Discarded;
        Debugger.LogWarning("[WindowManager] " + action.Type + " " + action.WindowId + " dropped: " + reason);
    }

    private static bool Cancel(NavigationAction action)
    {
        action.State = NavigationAction.ActionState.Discarded;
        return true;
    }

    private void Finish(NavigationAction action)
    {
        if (action.State == NavigationAction.ActionState.Running)
        {
            action.State = NavigationAction.ActionState.Done;
        }
    }

    /// <summary>
    /// Runs a transition on this object's coroutines; without waits it ends before Run returns.
    /// </summary>
    private void Run(NavigationAction action, IEnumerator routine)
    {
        busy = true;
        UpdateState();
        StartCoroutine(RunRoutine(action, routine));
    }

    private IEnumerator RunRoutine(NavigationAction action, IEnumerator routine)
    {
        while (true)
        {
            bool more = false;
            Window.Call(() => more = routine.MoveNext());
            if (!more)
            {
                break;
            }
            yield return routine.Current;
        }
        Finish(action);
        busy = false;
        ProcessQueue();
    }

    private bool IsAllowed(WindowData target)
    {
        Window top = CurrentPopup;
        if (top == null)
        {
            top = CurrentWindow;
        }
        if (top == null)
        {
            return true;
        }
        if (top.Data.forbiddenWindows != null && top.Data.forbiddenWindows.Contains(target.windowId))
        {
            return false;
        }
        return top.Data.allowedWindows == null || top.Data.allowedWindows.Count == 0 || top.Data.allowedWindows.Contains(target.windowId);
    }
    #endregion

    #region Transitions
    /// <summary>
    /// Shows a screen: the popups over the current screen close, the current screen pre-hides, the
    /// new one is configured and pre-shows, both animate together, then the old one hides and the
    /// new one is shown and comes to the foreground.
    /// </summary>
    private IEnumerator ShowWindowRoutine(Window window, WindowViewConfiguration configuration, bool forward)
    {
        CloseAllPopupsAtOnce();
        Window current = CurrentWindow;
        if (current == window)
        {
            current = null;
        }

        // History: a screen that can't be gone back to is forgotten when left; going to a screen
        // already in the history cuts the history back to it.
        List<Window> before = new List<Window>(history);
        if (forward)
        {
            if (current != null && current.Data.cantGoBack)
            {
                history.Remove(current);
            }
            int index = history.IndexOf(window);
            if (index >= 0)
            {
                history.RemoveRange(index, history.Count - index);
            }
            if (window.Data.clearHistory)
            {
                history.Clear();
            }
            history.Add(window);
        }
        else
        {
            int index = history.IndexOf(window);
            history.RemoveRange(index + 1, history.Count - index - 1);
        }
        // A hidden screen the history forgets is released as one hidden outside the history is.
        for (int i = 0; i < before.Count; i++)
        {
            if (before[i] != current && !history.Contains(before[i]))
            {
                Release(before[i]);
            }
        }
        Activate(window);
        window.Configure(configuration);
        PreloadFor(window);

        if (current != null)
        {
            current.RaisePreHide(forward);
        }
        window.RaisePreShow(forward);
        Window.Raise(OnWindowPreShow, h => h(window, forward));

        GUIAnimation exitAnimation = null;
        float exitTime = 0f;
        if (current != null)
        {
            exitAnimation = StartAnimation(current, forward ? GUIAnimationContext.Exit : GUIAnimationContext.ExitReturning, out exitTime);
        }
        float entryTime;
        GUIAnimation entryAnimation = StartAnimation(window, forward ? GUIAnimationContext.Entry : GUIAnimationContext.EntryReturning, out entryTime);

        float wait = Mathf.Max(exitTime, entryTime);
        if (wait > 0f)
        {
            yield return new WaitForSecondsRealtime(wait);
        }

        if (current != null)
        {
            EndAnimation(current, exitAnimation);
            HideAndRelease(current);
        }
        EndAnimation(window, entryAnimation);
        window.RaiseShow();
        Window.Raise(OnWindowShown, h => h(window));
        window.SetVisibility(Window.WindowVisibility.Foreground);
    }

    /// <summary>
    /// Opens a popup over the current top window, which goes to the background.
    /// </summary>
    private IEnumerator OpenPopupRoutine(PopupWindow popup, WindowViewConfiguration configuration)
    {
        Window below = CurrentPopup;
        if (below == null)
        {
            below = CurrentWindow;
        }
        popupStack.Add(popup);
        Activate(popup);
        popup.Configure(configuration);
        if (below != null)
        {
            below.SetVisibility(Window.WindowVisibility.Background);
        }
        popup.RaisePreShow(true);
        Window.Raise(OnWindowPreShow, h => h(popup, true));

        float time;
        GUIAnimation animation = StartAnimation(popup, GUIAnimationContext.Entry, out time);
        if (time > 0f)
        {
            yield return new WaitForSecondsRealtime(time);
        }
        EndAnimation(popup, animation);
        popup.RaiseShow();
        Window.Raise(OnWindowShown, h => h(popup));
        popup.SetVisibility(Window.WindowVisibility.Foreground);
    }

    /// <summary>
    /// Closes a popup; when it was the top one, the window below comes back to the foreground.
    /// </summary>
    private IEnumerator ClosePopupRoutine(PopupWindow popup)
    {
        popup.RaisePreHide(false);
        float time;
        GUIAnimation animation = StartAnimation(popup, GUIAnimationContext.Exit, out time);
        if (time > 0f)
        {
            yield return new WaitForSecondsRealtime(time);
        }
        EndAnimation(popup, animation);

        bool wasTop = popupStack.Count > 0 && popupStack[popupStack.Count - 1] == popup;
        popupStack.Remove(popup);
        HideAndRelease(popup);
        if (wasTop)
        {
            Window top = CurrentPopup;
            if (top == null)
            {
                top = CurrentWindow;
            }
            if (top != null && top.IsAlive)
            {
                top.SetVisibility(Window.WindowVisibility.Foreground);
            }
        }
    }

    /// <summary>
    /// Closes every open popup without waiting for animations, top first (before a screen change).
    /// </summary>
    private void CloseAllPopupsAtOnce()
    {
        PrunePopups();
        while (popupStack.Count > 0)
        {
            PopupWindow popup = popupStack[popupStack.Count - 1];
            popup.RaisePreHide(false);
            float unused;
            GUIAnimation animation = StartAnimation(popup, GUIAnimationContext.Exit, out unused);
            EndAnimation(popup, animation);
            popupStack.Remove(popup);
            HideAndRelease(popup);
        }
    }

    private GUIAnimation StartAnimation(Window window, GUIAnimationContext context, out float duration)
    {
        GUIAnimation animation = null;
        if (window.WindowAnimator != null)
        {
            animation = window.WindowAnimator.GetAnimation(context);
        }
        if (animation == null && window.Data.animations != null)
        {
            animation = window.Data.animations.Find(a => a != null && a.context == context);
        }
        if (animation == null)
        {
            animation = new GUIAnimation(context, null, -1f);
        }
        duration = instantTransitions ? 0f : (animation.duration >= 0f ? animation.duration
            : (window.IsPopup ? settings.popupDefaultDuration : settings.navigationDefaultDuration));

        window.RaiseAnimationStart(context);
        Window.Raise(OnWindowAnimationStart, h => h(window, context));
        if (window.WindowAnimator != null)
        {
            Window.Call(() => window.WindowAnimator.AnimationStarted(animation));
        }
        return animation;
    }

    private void EndAnimation(Window window, GUIAnimation animation)
    {
        if (window.WindowAnimator != null)
        {
            Window.Call(() => window.WindowAnimator.AnimationEnded(animation));
        }
        window.RaiseAnimationEnd(animation.context);
        Window.Raise(OnWindowAnimationEnd, h => h(window, animation.context));
    }

    private void Activate(Window window)
    {
        if (!window.IsAlive)
        {
            return;
        }
        Window.Call(() =>
        {
            if (!sceneWindows.Contains(window))
            {
                window.GameObject.transform.SetAsLastSibling();
            }
            window.GameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Deactivates the window, raises its hidden hooks, then destroys its instance when the
    /// database or the unload settings ask for it (windows found in a scene are only deactivated).
    /// </summary>
    private void HideAndRelease(Window window)
    {
        if (window.IsAlive)
        {
            Window.Call(() => window.GameObject.SetActive(false));
        }
        raisingHidden = true;
        try
        {
            // A window destroyed with its scene has no logic left to run its hidden hooks.
            if (window.IsAlive)
            {
                window.RaiseHide();
            }
            Window.Raise(OnWindowHidden, h => h(window));
        }
        finally
        {
            raisingHidden = false;
        }
        Release(window);
    }

    /// <summary>
    /// Destroys the instance of a hidden window when the database or the unload settings ask for
    /// it; one found in a scene or still in the history is kept.
    /// </summary>
    private void Release(Window window)
    {
        if (!window.IsAlive || sceneWindows.Contains(window) || history.Contains(window))
        {
            return;
        }
        bool unload = window.Data.resetAtHide || settings.unloadManagement == MemoryManagement.All;
        if (!unload && settings.unloadManagement == MemoryManagement.Specific)
        {
            Window current = CurrentWindow;
            unload = current == null || current.Data.specificPreload == null || !current.Data.specificPreload.Contains(window.WindowId);
        }
        if (unload)
        {
            instances.Remove(window.WindowId);
            window.Terminate();
            Destroy(window.GameObject);
        }
    }

    private void PreloadFor(Window window)
    {
        if (settings.preloadManagement != MemoryManagement.Specific || window.Data.specificPreload == null)
        {
            return;
        }
        for (int i = 0; i < window.Data.specificPreload.Count; i++)
        {
            GetOrCreateWindow(window.Data.specificPreload[i]);
        }
    }
    #endregion

    #region Windows
    private PopupWindow FindPopup(WindowId windowId)
    {
        PrunePopups();
        for (int i = 0; i < popupStack.Count; i++)
        {
            if (popupStack[i].WindowId == windowId)
            {
                return popupStack[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Popups destroyed from outside (a scene change) leave the stack.
    /// </summary>
    private void PrunePopups()
    {
        for (int i = popupStack.Count - 1; i >= 0; i--)
        {
            if (!popupStack[i].IsAlive)
            {
                popupStack.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// The database entry of that window, or a default one: a popup when its id names a popup,
    /// made from the prefab settings.windowsPath/Id.
    /// </summary>
    private WindowData GetWindowData(WindowId windowId)
    {
        if (database != null && database.WindowsData != null)
        {
            for (int i = 0; i < database.WindowsData.Count; i++)
            {
                if (database.WindowsData[i] != null && database.WindowsData[i].windowId == windowId)
                {
                    return database.WindowsData[i];
                }
            }
        }
        string name = windowId.ToString();
        WindowType type = name.Contains("Popup") ? WindowType.Popup : WindowType.Window;
        string folder = settings != null && !string.IsNullOrEmpty(settings.windowsPath) ? settings.windowsPath : DEFAULT_WINDOWS_PATH;
        WindowData data = new WindowData(type, folder + "/" + name, windowId, new List<GUIAnimation>(), new List<WindowId>(), 0,
            type == WindowType.Window && (windowId == WindowId.Empty || windowId == WindowId.Splash), false, false,
            new List<WindowId>(), 0, true, new List<WindowId>(), new List<WindowId>(), NavigationQueueAction.Stack, null);
        if (database != null)
        {
            if (database.WindowsData == null)
            {
                database.WindowsData = new List<WindowData>();
            }
            database.WindowsData.Add(data);
        }
        return data;
    }

    /// <summary>
    /// A window placed in a loaded scene wins over an instance made from the prefab (a scene may
    /// carry its own version of a window, such as the in-game pause panel).
    /// </summary>
    private Window GetOrCreateWindow(WindowId windowId)
    {
        GameObject sceneObject = FindInScene(windowId);
        Window window;
        if (instances.TryGetValue(windowId, out window))
        {
            if (window.IsAlive && (sceneObject == null || window.GameObject == sceneObject))
            {
                return window;
            }
            instances.Remove(windowId);
            sceneWindows.Remove(window);
            if (window.IsAlive && !history.Contains(window) && !popupStack.Contains(window as PopupWindow))
            {
                window.Terminate();
                Destroy(window.GameObject);
            }
        }

        WindowData data = GetWindowData(windowId);
        GameObject gameObject = sceneObject;
        if (gameObject == null)
        {
            GameObject prefab = string.IsNullOrEmpty(data.prefabPath) ? null : Resources.Load(data.prefabPath, typeof(GameObject)) as GameObject;
            if (prefab != null)
            {
                Window.Call(() => gameObject = Instantiate(prefab, Canvas.transform));
            }
            if (gameObject == null)
            {
                Debugger.LogError("[WindowManager] No view for " + windowId + " at '" + data.prefabPath + "'; an empty one is used.");
                gameObject = new GameObject(windowId.ToString(), typeof(RectTransform));
                gameObject.transform.SetParent(Canvas.transform, false);
            }
            gameObject.name = windowId.ToString();
        }
        GameObject created = gameObject;
        Window.Call(() => created.SetActive(false));

        window = data.windowType == WindowType.Popup ? new PopupWindow(data, gameObject) : new Window(data, gameObject);
        instances[windowId] = window;
        if (sceneObject != null)
        {
            sceneWindows.Add(window);
        }
        window.Setup();
        return window;
    }

    /// <summary>
    /// A GameObject named after the window, carrying a window logic or view, in a loaded scene
    /// (not one of the manager's own instances).
    /// </summary>
    private GameObject FindInScene(WindowId windowId)
    {
        string name = windowId.ToString();
        Transform[] transforms = FindObjectsOfType<Transform>(true);
        for (int i = 0; i < transforms.Length; i++)
        {
            GameObject candidate = transforms[i].gameObject;
            if (candidate.name == name && (canvas == null || !candidate.transform.IsChildOf(canvas.transform))
                && (candidate.GetComponent<WindowLogic>() != null || candidate.GetComponent<WindowViewConfigurator>() != null))
            {
                return candidate;
            }
        }
        return null;
    }

    /// <summary>
    /// The canvas is the database's canvas prefab, else the one at settings.canvasPath, else a
    /// plain camera canvas; it lives under the manager, which is kept across scene loads.
    /// </summary>
    private void CreateCanvas()
    {
        if (canvas != null)
        {
            return;
        }
        GameObject prefab = database != null ? database.canvas : null;
        if (prefab == null && settings != null && !string.IsNullOrEmpty(settings.canvasPath))
        {
            prefab = Resources.Load(settings.canvasPath, typeof(GameObject)) as GameObject;
        }
        GameObject canvasObject = null;
        if (prefab != null)
        {
            Window.Call(() => canvasObject = Instantiate(prefab, transform));
        }
        if (canvasObject == null)
        {
            canvasObject = new GameObject("WindowsCanvas", typeof(RectTransform));
            canvasObject.transform.SetParent(transform, false);
        }
        canvas = canvasObject.GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = canvasObject.AddComponent<Canvas>();
        }
        if (canvas.worldCamera == null)
        {
            Camera uiCamera = canvasObject.GetComponentInChildren<Camera>(true);
            if (uiCamera == null)
            {
                GameObject cameraObject = new GameObject("UICamera");
                cameraObject.transform.SetParent(canvasObject.transform, false);
                uiCamera = cameraObject.AddComponent<Camera>();
                uiCamera.orthographic = true;
            }
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = uiCamera;
        }
    }
    #endregion
}
