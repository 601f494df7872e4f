using System.Collections.Generic;
using UnityEngine;

namespace LevelLayoutEditor.Data
{
   /// <summary>
   /// A weighted list of tiles to spawn (a board piece's first tile, a spawner, a spawner
   /// controller). Each entry names its tile by prefab (TileId) or by TileType; Color 0 asks for one
   /// of the board's colours when the tile is spawned.
   /// </summary>
   [System.Serializable]
   public sealed class SpawnerRuleInfo
   {
      [System.Serializable]
      public sealed class RuleEntryInfo
      {
         public string TileId;
         public int TileType;
         public int Color;
         public float Probability = 1f;
      }

      public List<RuleEntryInfo> Entries = new List<RuleEntryInfo>();

      /// <summary>
      /// The tile prefabs the rule names, for the level's prefab list.
      /// </summary>
      public IEnumerable<string> TilePrefabNames
      {
         get
         {
            foreach (RuleEntryInfo _entry in this.Entries)
            {
               if (_entry != null && !string.IsNullOrEmpty(_entry.TileId))
               {
                  yield return _entry.TileId;
               }
            }
         }
      }

      /// <summary>
      /// The rule as the board uses it. A prefab that is not loaded leaves its entry out; a colour
      /// must be one of _runtimeColors (the board's colours) when they are given, else it becomes
      /// random.
      /// </summary>
      public TileSpawnRule ToGameObject(Dictionary<string, GameObject> _tilesPrefabs, int[] _runtimeColors)
      {
         List<RuleEntry> _entries = new List<RuleEntry>();
         foreach (RuleEntryInfo _entry in this.Entries)
         {
            if (_entry == null)
            {
               continue;
            }

            int _tileType = _entry.TileType;
            int _tileColor = _entry.Color;
            if (!string.IsNullOrEmpty(_entry.TileId))
            {
               GameObject _prefab;
               AbstractTile _tile = (_tilesPrefabs != null && _tilesPrefabs.TryGetValue(_entry.TileId, out _prefab) && _prefab != null) ? _prefab.GetComponent<AbstractTile>() : null;
               if (_tile == null)
               {
                  Debug.LogError(string.Format("[SpawnerRuleInfo] - ToGameObject: no tile prefab {0}", _entry.TileId));
                  continue;
               }
               _tileType = _tile.tileType;
            }
            if (_tileType <= 0)
            {
               _tileType = global::TileType.Normal;
            }
            if (_tileColor != 0 && _runtimeColors != null && _runtimeColors.Length > 0 && System.Array.IndexOf(_runtimeColors, _tileColor) < 0)
            {
               _tileColor = 0;
            }
            _entries.Add(new RuleEntry(_tileType, _tileColor, _entry.Probability > 0f ? _entry.Probability : 1f));
         }
         return new TileSpawnRule(_entries);
      }
   }
}
