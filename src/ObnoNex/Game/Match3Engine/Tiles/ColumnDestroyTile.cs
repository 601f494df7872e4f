/// <summary>
/// Line clearer of its column.
/// </summary>
public class ColumnDestroyTile : DirectionalDestroyTile
{
    public ColumnDestroyTile()
    {
        direction = Direction.Vertical;
    }
}
