using System.Collections.Generic;
using UnityEngine;

namespace LevelLayoutEditor.Data
{
   /// <summary>
   /// Level data for a cell's tile spawner: an empty Id means no spawner. SpawnRule gives what it
   /// spawns (normal tiles of the board's colours when missing); Properties are written onto the
   /// TileSpawnerBehavior.
   /// </summary>
   [System.Serializable]
   public sealed class SpawnerInfo
   {
      public string Id;
      public SpawnerRuleInfo SpawnRule;
      public PropertiesInfo Properties;

      public SpawnerInfo()
      {
      }

      public void ToGameObject(TileSpawnerBehavior _spawner, Dictionary<string, GameObject> _tilesPrefabs, int[] _runtimeColors)
      {
         if (_spawner == null)
         {
            return;
         }

         if (this.SpawnRule != null && this.SpawnRule.Entries != null && this.SpawnRule.Entries.Count > 0)
         {
            _spawner.spawnRule = this.SpawnRule.ToGameObject(_tilesPrefabs, _runtimeColors);
         }

         if (this.Properties != null)
         {
            Utils.ApplyProperties<TileSpawnerBehavior>(_spawner.gameObject, this.Properties, _tilesPrefabs, _runtimeColors);
         }
      }
   }
}
