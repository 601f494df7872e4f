/*
 * Hooked to a UI event, it asks the window manager to navigate back, forced when force is set.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

public class BackButton : MonoBehaviour
{
    public bool force;

    public void Back()
    {
        Singleton<WindowManager>.Instance.Back(force, NavigationActionPriority.ExecuteIfReady);
    }
}
