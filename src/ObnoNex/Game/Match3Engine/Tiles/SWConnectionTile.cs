using System;

/// <summary>
/// Connection tile (coins): it falls with the board and is taken when it reaches its exit or is
/// destroyed; OnDestroyed tells the level each time one goes.
/// </summary>
public class SWConnectionTile : SpecialTile
{
    public static event Action<SWConnectionTile> OnDestroyed;

    protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
    {
        bool wasDestroying = isDestroying;
        base.TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);

        if (!wasDestroying && OnDestroyed != null)
        {
            OnDestroyed(this);
        }
    }
}
