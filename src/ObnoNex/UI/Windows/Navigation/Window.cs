using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A screen or popup the WindowManager has created: its id and database entry, its GameObject,
/// its logic and view components, and the hooks its WindowLogics subscribe to. The manager raises
/// the hooks in this order when showing: OnPreShowLogic, OnAnimationStartLogic, OnAnimationEndLogic,
/// OnShowLogic, then OnVisibilityChangedLogic(Foreground); and when hiding: OnPreHideLogic,
/// OnAnimationStartLogic, OnAnimationEndLogic, OnHideLogic.
/// A handler that throws is logged and does not stop the others.
/// </summary>
public class Window
{
    public enum WindowVisibility
    {
        Hidden,
        Foreground,
        Background,
    }

    public event Action<Window, bool> OnPreShowLogic;
    public event Action<Window, bool> OnPreHideLogic;
    public event Action<Window, GUIAnimationContext> OnAnimationStartLogic;
    public event Action<Window, GUIAnimationContext> OnAnimationEndLogic;
    public event Action<Window> OnShowLogic;
    public event Action<Window> OnHideLogic;
    public event Action<Window, WindowVisibility> OnVisibilityChangedLogic;

    public WindowId WindowId { get; private set; }
    public WindowData Data { get; private set; }
    public GameObject GameObject { get; private set; }
    public WindowVisibility Visibility { get; private set; }

    /// <summary>
    /// The first logic and view configurator on the window's root (null when it has none).
    /// </summary>
    public WindowLogic WindowLogic { get; private set; }
    public WindowViewConfigurator WindowViewConfigurator { get; private set; }
    public WindowAnimator WindowAnimator { get; private set; }

    private readonly List<WindowLogic> logics = new List<WindowLogic>();
    private readonly List<WindowViewConfigurator> configurators = new List<WindowViewConfigurator>();

    public bool IsPopup
    {
        get { return Data.windowType == WindowType.Popup; }
    }

    /// <summary>
    /// False once the window's GameObject has been destroyed (by the manager or by a scene change).
    /// </summary>
    public bool IsAlive
    {
        get { return GameObject != null; }
    }

    public Window(WindowData data, GameObject gameObject)
    {
        WindowId = data.windowId;
        Data = data;
        GameObject = gameObject;
        Visibility = WindowVisibility.Hidden;
        gameObject.GetComponents<WindowLogic>(logics);
        gameObject.GetComponents<WindowViewConfigurator>(configurators);
        WindowLogic = logics.Count > 0 ? logics[0] : null;
        WindowViewConfigurator = configurators.Count > 0 ? configurators[0] : null;
        WindowAnimator = gameObject.GetComponent<WindowAnimator>();
    }

    /// <summary>
    /// The component of that type on the window's root, else the first one below it (inactive
    /// children included); null if none.
    /// </summary>
    public T GetWindowComponent<T>() where T : Component
    {
        if (GameObject == null)
        {
            return null;
        }
        T component = GameObject.GetComponent<T>();
        if (component == null)
        {
            component = GameObject.GetComponentInChildren<T>(true);
        }
        return component;
    }

    public override string ToString()
    {
        return WindowId + (IsPopup ? " (popup)" : " (window)");
    }

    #region Manager side
    /// <summary>
    /// Subscribes the logics to the hooks and gives the configurators their window, then runs their
    /// StaticConfigure.
    /// </summary>
    internal void Setup()
    {
        for (int i = 0; i < logics.Count; i++)
        {
            logics[i].Init(this);
        }
        for (int i = 0; i < configurators.Count; i++)
        {
            Call(() => configurators[i].ApplyStaticConfiguration(this));
        }
    }

    internal void Configure(WindowViewConfiguration configuration)
    {
        for (int i = 0; i < configurators.Count; i++)
        {
            if (configurators[i] != null)
            {
                Call(() => configurators[i].ApplyConfiguration(this, configuration));
            }
        }
    }

    /// <summary>
    /// Unsubscribes the logics before the window's GameObject is destroyed.
    /// </summary>
    internal void Terminate()
    {
        for (int i = 0; i < logics.Count; i++)
        {
            if (logics[i] != null)
            {
                WindowLogic logic = logics[i];
                Call(() => logic.Terminate(this));
            }
        }
    }

    internal void RaisePreShow(bool forward)
    {
        Raise(OnPreShowLogic, h => h(this, forward));
    }

    internal void RaisePreHide(bool forward)
    {
        Raise(OnPreHideLogic, h => h(this, forward));
    }

    internal void RaiseAnimationStart(GUIAnimationContext context)
    {
        Raise(OnAnimationStartLogic, h => h(this, context));
    }

    internal void RaiseAnimationEnd(GUIAnimationContext context)
    {
        Raise(OnAnimationEndLogic, h => h(this, context));
    }

    internal void RaiseShow()
    {
        Raise(OnShowLogic, h => h(this));
    }

    internal void RaiseHide()
    {
        Visibility = WindowVisibility.Hidden;
        Raise(OnHideLogic, h => h(this));
    }

    internal void SetVisibility(WindowVisibility visibility)
    {
        if (Visibility == visibility)
        {
            return;
        }
        Visibility = visibility;
        Raise(OnVisibilityChangedLogic, h => h(this, visibility));
    }

    /// <summary>
    /// Calls every handler of the event, each guarded, so one failing handler cannot leave the
    /// manager half-way through a transition.
    /// </summary>
    internal static void Raise<T>(T handlers, Action<T> call) where T : Delegate
    {
        if (handlers == null)
        {
            return;
        }
        foreach (Delegate handler in handlers.GetInvocationList())
        {
            T single = (T)handler;
            Call(() => call(single));
        }
    }

    internal static void Call(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
    #endregion
}

/// <summary>
/// A window opened over the current screen, kept on the WindowManager's popup stack.
/// </summary>
public class PopupWindow : Window
{
    /// <summary>
    /// The popup's view component on its root (null when the popup has none).
    /// </summary>
    public PopupWindowView PopupWindowView { get; private set; }

    public PopupWindow(WindowData data, GameObject gameObject) : base(data, gameObject)
    {
        PopupWindowView = gameObject.GetComponent<PopupWindowView>();
        if (PopupWindowView != null)
        {
            PopupWindowView.PopupWindow = this;
        }
    }
}
