using System.Collections.Generic;

/// <summary>
/// What a navigation request passes to the window's view: a context and free parameters, read by
/// the WindowViewConfigurators in DynamicConfigure. A null parameter list becomes an empty one.
/// </summary>
public class WindowViewConfiguration
{
    public WindowContext Context;
    public List<object> parameters;

    public WindowViewConfiguration(List<object> parameters) : this(WindowContext.None, parameters)
    {
    }

    public WindowViewConfiguration(WindowContext context, List<object> parameters)
    {
        Context = context;
        this.parameters = parameters ?? new List<object>();
    }
}
