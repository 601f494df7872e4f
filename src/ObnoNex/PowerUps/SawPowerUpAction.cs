namespace ObnoNex.PowerUps
{
    /// <summary>
    /// The Saw power-up ("Saw Action"): from the tile the player touches, two saws
    /// (CrossDirectionalSawDestroy) clear its row and then its column; the touched tile goes with them.
    /// </summary>
    public class SawPowerUpAction : TileTargetPowerUpAction
    {
        private const string DESTROY_EFFECT_TYPE = "Saw";

        protected override void LaunchOn(AbstractTile tile)
        {
            // The saws start from the tile's piece and leave their owner to the caller.
            LaunchEffect(tile);
            if (!wasDestroyEffectCanceled && !tile.isDestroying)
            {
                tile.destroyedBy = DESTROY_EFFECT_TYPE;
                tile.Destroy(true, true, true, true);
            }
        }
    }
}
