using UnityEngine;

/// <summary>
/// Base for the view component of a popup (the root of the popup's prefab). PopupWindow.PopupWindowView
/// gives it to code that needs the popup's view (cameras, backgrounds, panels).
/// </summary>
public class PopupWindowView : MonoBehaviour
{
    /// <summary>
    /// The popup this view belongs to, set by the WindowManager when the popup is created.
    /// </summary>
    public PopupWindow PopupWindow { get; internal set; }
}
