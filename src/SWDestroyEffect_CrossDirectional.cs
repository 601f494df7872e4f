using UnityEngine;
using ElmeNex.Core.Utils;

/// <summary>
/// Line clearer combined with line clearer: fires one horizontal and one vertical line clear from
/// the owner tile.
/// </summary>
public class SWDestroyEffect_CrossDirectional : SWDestroyEffect
{
    public GameObject directionalEffect; // Directional effect prefab (should have a SWDestroyEffect_Directional compoenent)
    protected override void Awake()
    {
        base.Awake();
        destroyEffectType = "Directional"; // I want the effect to destroy all the tiles destroyed by a normal directional
    }

    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        ownerTile = owner;
        destroyColor = ownerTile.tileColor;

        transform.position = ownerTile.transform.position;
        // Moves the swapped tile's points onto the owner and zeroes them so they are counted once;
        // with 10 and 20 the owner holds 30 and the other 0.
        ownerTile.numPoints += ownerTile.theOtherTileSwitched.numPoints; // (Bonus)  We give to the directional tile the points of the tile that was combined with
        ownerTile.theOtherTileSwitched.numPoints = 0; // but we don't want twice the same points, so we eliminate the points of the tile that was combined with

        transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);

        LogicChain();
    }

    /// <summary>
    /// Will create 2 directional effects in directions horizontal and vertical
    /// </summary>
    private void LogicChain()
    {
        Vector3 position = Vector3.zero;

        (ownerTile as DirectionalDestroyTile).direction = Direction.Horizontal;
        position = ownerTile.BoardPiece.transform.position;
        SpawnInitAndLaunchDirectionalEffect(position, 0f);

        (ownerTile as DirectionalDestroyTile).direction = Direction.Vertical;
        position = ownerTile.BoardPiece.transform.position;
        SpawnInitAndLaunchDirectionalEffect(position, 90f);

        // The placeholder is removed only after both line clears have been launched.
        Destroy(gameObject);
    }

    /// <summary>
    /// Spawns an init a directional destroy effect
    /// </summary>
    /// <param name="position">The position the destroy effect will be placed in.</param>
    /// <param name="effectAngle">Effect facing angle.</param>
    private void SpawnInitAndLaunchDirectionalEffect(Vector3 position, float effectAngle)
    {
        GameObject go = null;
        DestroyEffect swdir = null;

        go = Instantiate(directionalEffect) as GameObject;
        swdir = go.GetComponent<DestroyEffect>();

        // The angle goes to the spawned effect as its only extra parameter: 0 for the horizontal
        // clear, 90 for the vertical.
        swdir.InitAndLaunchEffect(ownerTile, effectAngle);
        go.transform.position = position;
    }
}
