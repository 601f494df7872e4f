namespace ObnoNex.PowerUps
{
    /// <summary>
    /// The Blaster power-up ("Blaster Action"): a shot (BlasterDestroy) at the tile the player touches
    /// destroys it.
    /// </summary>
    public class BlasterPowerUpAction : TileTargetPowerUpAction
    {
        protected override void LaunchOn(AbstractTile tile)
        {
            LaunchEffect(tile, tile);
        }
    }
}
