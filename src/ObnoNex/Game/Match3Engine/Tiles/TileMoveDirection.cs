/// <summary>
/// Direction a tile is moved in by the player (a switch with the neighbour that way).
/// </summary>
public enum TileMoveDirection
{
    Top = 0,
    Right = 1,
    Bottom = 2,
    Left = 3
}
