namespace ObnoNex.PowerUps
{
    /// <summary>
    /// The droid's power-up ("Droid Action"): from the tile the player touches, a chain links the tiles of
    /// its colour one by one and destroys them all at once (LinkAndDestroyEffect).
    /// </summary>
    public class DroidPowerUpAction : TileTargetPowerUpAction
    {
        protected override bool CanTarget(AbstractTile tile)
        {
            return base.CanTarget(tile) && tile.canHaveColor && tile.tileColor != 0;
        }

        protected override void LaunchOn(AbstractTile tile)
        {
            LaunchEffect(tile);
        }
    }
}
