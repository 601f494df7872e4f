using UnityEngine;

/// <summary>
///     Allows the Game to turn off the whole Debugger class.
/// </summary>
public class DisableDebugger : MonoBehaviour 
{
    /// <summary>
    /// Runs in Awake so the debugger is off before other Start methods run.
    /// </summary>
    void Awake ()
    {
        DebugTools.Debugger.Enabled = false;
    }
}
