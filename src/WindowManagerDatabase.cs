using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-window configuration: type, prefab path, id, connections, level, history and reset flags,
/// preload lists, priority, dismissal, allowed and forbidden windows, queue behaviour, effect and
/// animations.
/// </summary>
[System.Serializable]
public class WindowData
{
    public WindowType windowType;
    public string prefabPath;
    public WindowId windowId;
    /// <summary>
    /// Has no initializer, unlike the other lists.
    /// </summary>
    public List<WindowId> connections;
    public int level;
    public bool cantGoBack;
    public bool clearHistory;
    public bool resetAtHide;
    public int priority;
    public bool canBeDismissed;
    public NavigationQueueAction NavigationQueueAction;
    public string effect;
    /// <summary>
    /// The initializers give empty lists to Unity-deserialized instances, but the constructor
    /// overwrites them with its arguments, so passing null leaves the list null.
    /// </summary>
    public List<GUIAnimation> animations = new List<GUIAnimation>();
    public List<WindowId> specificPreload = new List<WindowId>();
    public List<WindowId> allowedWindows = new List<WindowId>();
    public List<WindowId> forbiddenWindows = new List<WindowId>();

    public WindowData(WindowType windowType, string prefabPath, WindowId windowId, List<GUIAnimation> animations,
        List<WindowId> connections, int level, bool cantGoBack, bool clearHistory, bool resetAtHide, List<WindowId> specificPreload,
        int priority, bool canBeDismissed, List<WindowId> allowedWindows, List<WindowId> forbiddenWindows, NavigationQueueAction NavigationQueueAction, string effect)
    {
        this.windowType = windowType;
        this.prefabPath = prefabPath;
        this.windowId = windowId;
        this.animations = animations;
        this.connections = connections;
        this.level = level;
        this.cantGoBack = cantGoBack;
        this.clearHistory = clearHistory;
        this.resetAtHide = resetAtHide;
        this.specificPreload = specificPreload;
        this.priority = priority;
        this.canBeDismissed = canBeDismissed;
        this.allowedWindows = allowedWindows;
        this.forbiddenWindows = forbiddenWindows;
        this.NavigationQueueAction = NavigationQueueAction;
        this.effect = effect;
    }
}
/// <summary>
/// Asset that holds the canvas prefab and every WindowData entry.
/// </summary>
[System.Serializable]
public class WindowManagerDatabase : ScriptableObject
{
    public GameObject canvas;
    public List<WindowData> WindowsData = new List<WindowData>();
}
