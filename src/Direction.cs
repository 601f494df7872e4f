/// <summary>
/// Three direction options, with Cross declared after Horizontal and Vertical.
/// </summary>
public enum Direction
{
    Horizontal,
    Vertical,
    Cross
}
