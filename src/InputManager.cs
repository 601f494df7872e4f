/*
 * Persistent singleton that gates every GUIInput action. It keeps a list of lock contexts and runs
 * an input's Action only while the list is empty and all of that input's restrictions pass. Each
 * add or remove recomputes State, which raises OnStateChanged. WindowManager readiness drives one
 * of the contexts, so input is locked while the WindowManager is not ready.
 */
using System;
using System.Collections.Generic;
using DebugTools;
using ElmeNex.Core.Utils;

public class InputManager : PersistentSingleton<InputManager>
{
    private InputManagerState _state;

    public enum InputManagerState
    {
        WaitingForInput = 0,
        InputLocked = 1,
    }
    public InputManagerState State
    {
        get { return _state; }
        private set
        {
            _state = value;
            // Raised on every assignment, even when the value is unchanged, and CheckContext
            // assigns on every add or remove.
            if (OnStateChanged != null) OnStateChanged(State);
        }
    }

    public List<InputManagerLockContext> LockedContexts
    {
        get; private set;
    }

    public delegate void InputManagerStateHandler(InputManagerState state);

    public event InputManagerStateHandler OnStateChanged;

    #region Init and Events

    private void Awake()
    {
        // Must run before any lock context is added or removed.
        LockedContexts = new List<InputManagerLockContext>();
        Singleton<WindowManager>.Instance.OnStateChanged += WindowManagerStateChanged;
    }

    private void WindowManagerStateChanged(bool isReady)
    {
        // For example, false then true adds and then removes WindowManagerAnimating. State returns
        // to WaitingForInput only if no other context is held.
        if (isReady) RemoveLockContext(InputManagerLockContext.WindowManagerAnimating);
        else AddLockContext(InputManagerLockContext.WindowManagerAnimating);
    }
    #endregion

    public void RegisterInput(GUIInput input)
    {
        switch (State)
        {
            case InputManagerState.WaitingForInput:
                Debugger.LogVerbose("Executing input action for: " + input.name);
                if (CheckAllCustomRestrictions(input))
                    input.Action();
                break;
            case InputManagerState.InputLocked:
                Debugger.LogInfo("Input locked");
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Checks run in list order and stop at the first failure, showing only that restriction's
    /// message. An empty list returns true.
    /// </summary>
    private bool CheckAllCustomRestrictions(GUIInput input)
    {
        bool ret = true;
        foreach (InputRestriction restriction in input.restrictions)
        {
            bool check = restriction.CheckRestriction();
            ret = ret && check;
            if (!check)
            {
                restriction.ShowLockedMessage();
                break;
            }
        }
        return ret;
    }

    public abstract class InputRestriction
    {
        public string lockedMessage;
        public abstract bool CheckRestriction();

        public void ShowLockedMessage()
        {
            Debugger.LogWarning(lockedMessage);
        }
    }

    public void AddLockContext(InputManagerLockContext context)
    {
        // Each context is stored at most once, so two adds of the same context are undone by a
        // single remove.
        if (!LockedContexts.Contains(context))
        {
            Debugger.LogDebug("Lock context added: " + context);
            LockedContexts.Add(context);
        }
        else
        {
            Debugger.LogDebug("Lock context: " + context + " was already active.");
        }
        // Runs even for a duplicate add, so OnStateChanged still fires.
        CheckContext();
    }

    public void RemoveLockContext(InputManagerLockContext context)
    {
        if (LockedContexts.Contains(context))
        {
            Debugger.LogDebug("Lock context removed: " + context);
            LockedContexts.Remove(context);
        }
        else
        {
            Debugger.LogInfo("Lock context: " + context + " wasn't active.");
        }
        CheckContext();
    }

    private void CheckContext()
    {
        if (LockedContexts.Count == 0)
        {
            State = InputManagerState.WaitingForInput;
            Debugger.LogDebug("Waiting for input");
        }
        else
        {
            State = InputManagerState.InputLocked;
            Debugger.LogDebug("Locked");
        }
    }
}
