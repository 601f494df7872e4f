/// <summary>
/// Which windows the window manager preloads or unloads (WindowManagerSettings): none, only the
/// ones a window lists (specificPreload), or all of them.
/// </summary>
public enum MemoryManagement
{
    None = 0,
    Specific = 1,
    All = 2,
}
