/*
 * Spawns a colour-specific destroy effect at the owner tile's position and rotation and parents it
 * under the manager's effects pool.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.StarWarsTiles.Effects
{
    public class HoloTriggerDestroyEffectController : TileDestroyEffect
    {
        public GameObject[] DestroyEffectsPrefabsArray;
        protected override void Start()
        {

            if (ownerTile != null)
            {
                // tileColor is treated as 1-based: colour 1 picks index 0, and colour 3 picks
                // index 2.
                GameObject effect = Instantiate(DestroyEffectsPrefabsArray[ownerTile.tileColor - 1], ownerTile.transform.position, ownerTile.transform.rotation);
                effect.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
            }

        }
    }
}
