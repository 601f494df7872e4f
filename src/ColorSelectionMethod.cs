/// <summary>
/// Two colour selection methods, ColorBased (zero, the default) and Generic.
/// </summary>
public enum ColorSelectionMethod
{
    ColorBased,
    Generic
}
