using UnityEngine;

/// <summary>
/// Base for the components that fill a window's view. The WindowManager calls StaticConfigure once
/// when the window's instance is created, and DynamicConfigure with the request's
/// WindowViewConfiguration each time the window is shown, before its logic's pre-show hook.
/// </summary>
public class WindowViewConfigurator : MonoBehaviour
{
    /// <summary>
    /// The window this view belongs to; set before StaticConfigure runs.
    /// </summary>
    public Window Window { get; private set; }

    /// <summary>
    /// The configuration of the last time the window was shown; never null once shown.
    /// </summary>
    public WindowViewConfiguration Configuration { get; private set; }

    public bool IsStaticConfigured { get; private set; }

    protected internal virtual void StaticConfigure()
    {
    }

    protected virtual void DynamicConfigure(WindowViewConfiguration configuration)
    {
    }

    internal void ApplyStaticConfiguration(Window window)
    {
        Window = window;
        if (!IsStaticConfigured)
        {
            IsStaticConfigured = true;
            StaticConfigure();
        }
    }

    internal void ApplyConfiguration(Window window, WindowViewConfiguration configuration)
    {
        Window = window;
        Configuration = configuration;
        DynamicConfigure(configuration);
    }
}
