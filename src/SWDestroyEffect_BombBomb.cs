using UnityEngine;
using ElmeNex.Core.Utils;

/// <summary>
/// Bomb combined with bomb: launches one larger bomb effect at the owner tile, then removes itself.
/// </summary>
public class SWDestroyEffect_BombBomb : SWDestroyEffect
{
    public GameObject bombEffect; // Bomb effect prefab (should have a SWDestroyEffect_Bomb compoenent)
    /// <summary>
    /// Passed on to the spawned bomb; 2 layers gives a 5x5 blast.
    /// </summary>
    public int numNeighborLayersToExplode = 2;


    protected override void Awake()
    {
        base.Awake();
        destroyEffectType = "Bomb"; // I want the effect to destroy all the tiles destroyed by a normal bomb
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        StopAllCoroutines();
    }

    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        ownerTile = owner;
        destroyColor = ownerTile.tileColor;
        
        transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);

        SpawnInitAndLaunchBombEffect(ownerTile.transform.position);

        // We don't need the effect placeholder anymore
        Destroy(gameObject);
    }

    /// <summary>
    /// Spawns an init a bomb destroy effect
    /// </summary>
    /// <param name="position">Position.</param>
    private void SpawnInitAndLaunchBombEffect(Vector3 position)
    {
        GameObject go = null;
        SWDestroyEffect_Bomb swdeb = null;

        go = Instantiate(bombEffect) as GameObject;
        swdeb = go.GetComponent<SWDestroyEffect_Bomb>();

        // Set before InitAndLaunchEffect, because the launch starts the collider scaling that
        // reads this value.
        swdeb.numNeighborLayersToExplode = numNeighborLayersToExplode;
        swdeb.InitAndLaunchEffect(ownerTile);
        // The bomb first places itself on the owner's board piece, and this line then moves it to
        // the given position.
        go.transform.position = position;
    }
}
