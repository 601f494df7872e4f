using System.Collections.Generic;
using UnityEngine;

namespace LevelLayoutEditor.Data
{
   /// <summary>
   /// Level data for the tile a cell starts with: Id is a key into the tile prefab dictionary
   /// ("SWTile_Empty" for no tile, "SWTile_Random" for a tile drawn from InitialTileSpawnRule when
   /// the board is set up). Color 0 keeps the prefab's colour, or draws one of the board's colours
   /// for a colourable tile without one; Properties are written onto the tile component.
   /// </summary>
   [System.Serializable]
   public sealed class TileInfo
   {
      public const string RANDOM_ID_TOKEN = "SWTile_Random";

      public string Id = RANDOM_ID_TOKEN;
      public int Color;
      public PropertiesInfo Properties;
      public SpawnerRuleInfo InitialTileSpawnRule;

      public TileInfo()
      {
      }

      /// <summary>
      /// The tile instance, placed on the board piece's spot under the same parent; null (logged)
      /// when its prefab is not loaded.
      /// </summary>
      public GameObject ToGameObject(int _row, int _col, GameObject _boardPieceInstance, Transform _parent, Dictionary<string, GameObject> _tilesPrefabs, int[] _runtimeColors)
      {
         GameObject _prefab;
         if (string.IsNullOrEmpty(this.Id) || _tilesPrefabs == null || !_tilesPrefabs.TryGetValue(this.Id, out _prefab) || _prefab == null)
         {
            Debug.LogError(string.Format("[TileInfo] - ToGameObject: Can´t find the Tile {0} on the list of prefabs", this.Id));
            return null;
         }

         GameObject _tileInstance = Utils.GetInstanceForPrefabAsChildOf(_prefab, Utils.GetInstanceName(_row, _col, this.Id), _parent);
         if (_tileInstance == null)
         {
            return null;
         }

         if (_boardPieceInstance != null)
         {
            _tileInstance.transform.localPosition = _boardPieceInstance.transform.localPosition;
         }

         AbstractTile _tile = _tileInstance.GetComponent<AbstractTile>();
         if (_tile != null)
         {
            if (this.Properties != null)
            {
               Utils.ApplyProperties<AbstractTile>(_tileInstance, this.Properties, _tilesPrefabs, _runtimeColors);
            }

            if (this.Color > 0)
            {
               _tile.tileColor = this.Color;
            }
            else if (_tile.canHaveColor && _tile.tileColor <= 0 && _runtimeColors != null && _runtimeColors.Length > 0)
            {
               _tile.tileColor = _runtimeColors[Random.Range(0, _runtimeColors.Length)];
            }
         }

         return _tileInstance;
      }
   }
}
