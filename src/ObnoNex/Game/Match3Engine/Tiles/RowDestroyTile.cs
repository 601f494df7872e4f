/// <summary>
/// Line clearer of its row.
/// </summary>
public class RowDestroyTile : DirectionalDestroyTile
{
    public RowDestroyTile()
    {
        direction = Direction.Horizontal;
    }
}
