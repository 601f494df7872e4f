/*
 * Base for per-window behaviour. Init stores the window and hooks seven of its logic events to
 * virtual methods, and Terminate removes those hooks. Depending on WindowManagerSettings,
 * Terminate also stops coroutines and cancels invokes. Subclasses override only the hooks they
 * need, because the defaults are empty. Init and Terminate should receive the same window, since
 * unsubscribing only affects the window that is passed in.
 */
using DebugTools;
using UnityEngine;

public abstract class WindowLogic : MonoBehaviour
{
    public Window Window { get; private set; }

    public void Init(Window window)
    {
        Window = window;
        SubscribeToWindowEvents(window);
    }

    public void Terminate(Window window)
    {
        // The settings load lazily on first access.
        if (WindowManagerSettingsManager.Settings.stopAllCoroutines)
        {
            // Logs through the Window property, so Init must have run before Terminate when either
            // setting is on.
            Debugger.LogInfo(Window.WindowId + " Stopping all coroutines.");
            StopAllCoroutines();
        }
        if (WindowManagerSettingsManager.Settings.cancelAllInvokes)
        {
            Debugger.LogInfo(Window.WindowId + " Cancelling all invokes.");
            CancelInvoke();
        }
        // Unsubscribes from the window argument, not from the stored Window.
        UnsubscribeToWindowsEvents(window);
    }

    private void SubscribeToWindowEvents(Window window)
    {
        window.OnPreShowLogic += WindowPreShow;
        window.OnPreHideLogic += WindowPreHide;
        window.OnAnimationStartLogic += WindowAnimationStarted;
        window.OnAnimationEndLogic += WindowAnimationEnded;
        window.OnShowLogic += WindowShown;
        window.OnHideLogic += WindowHidden;
        window.OnVisibilityChangedLogic += VisibilityChanged;
    }

    private void UnsubscribeToWindowsEvents(Window window)
    {
        window.OnPreShowLogic -= WindowPreShow;
        window.OnPreHideLogic -= WindowPreHide;
        window.OnAnimationStartLogic -= WindowAnimationStarted;
        window.OnAnimationEndLogic -= WindowAnimationEnded;
        window.OnShowLogic -= WindowShown;
        window.OnHideLogic -= WindowHidden;
        window.OnVisibilityChangedLogic -= VisibilityChanged;
    }

    /// <summary>
    /// Translates visibility changes into the foreground and background hooks. Any other value
    /// calls no hook.
    /// </summary>
    private void VisibilityChanged(Window window, Window.WindowVisibility visibility)
    {
        switch (visibility)
        {
            case global::Window.WindowVisibility.Foreground:
                WindowOnForeground(window);
                break;
            case global::Window.WindowVisibility.Background:
                WindowOnBackground(window);
                break;
        }
    }


    protected virtual void WindowPreShow(Window window, bool forward)
    {
    }

    protected virtual void WindowPreHide(Window window, bool forward)
    {
    }

    protected virtual void WindowAnimationStarted(Window window, GUIAnimationContext guiAnimationContext)
    {

    }

    protected virtual void WindowAnimationEnded(Window window, GUIAnimationContext guiAnimationContext)
    {

    }

    protected virtual void WindowShown(Window window)
    {
    }

    protected virtual void WindowHidden(Window window)
    {
    }

    protected virtual void WindowOnForeground(Window window)
    {
    }

    protected virtual void WindowOnBackground(Window window)
    {
    }
}
