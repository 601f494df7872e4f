/// <summary>
/// Tile move directions with explicit values: None is zero, then clockwise from Up.
/// </summary>
public enum DirectionToMoveTile
{
    None = 0,
    Up = 1,
    Right = 2,
    Down = 3,
    Left = 4
}
