using UnityEngine;

/// <summary>
/// Makes its board piece a spawner: whenever the piece is free the board's gravity driver asks it
/// for the next tile (TryGetTileToSpawn) and drops it in from above. forceStopSpawn holds every
/// spawner (an effect that must not see new tiles arrive sets it while it runs).
/// </summary>
public class TileSpawnerBehavior : MonoBehaviour
{
    public static bool forceStopSpawn;

    public TileSpawnRule spawnRule = new TileSpawnRule();

    /// <summary>
    /// Tiles spawned so far.
    /// </summary>
    public int SpawnedTiles { get; private set; }

    private void Awake()
    {
        // A new board is being built: nothing can still be holding the spawners.
        forceStopSpawn = false;
    }

    /// <summary>
    /// The next tile's type and colour from the spawn rule; false while spawning is stopped or the
    /// rule is empty.
    /// </summary>
    public virtual bool TryGetTileToSpawn(out int tileType, out int tileColor)
    {
        tileType = TileType.Normal;
        tileColor = 0;
        if (forceStopSpawn || !enabled || spawnRule == null)
        {
            return false;
        }

        if (!spawnRule.GetTileToSpawn(out tileType, out tileColor))
        {
            return false;
        }

        SpawnedTiles++;
        return true;
    }
}
