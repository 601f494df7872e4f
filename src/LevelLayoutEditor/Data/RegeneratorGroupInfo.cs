using System.Collections.Generic;

namespace LevelLayoutEditor.Data
{
   /// <summary>
   /// Cells that get their tile back: TurnsToRegenerate moves after the tile of type TileType (or
   /// of the prefab TileId) on one of the Cells is gone, a new one appears there.
   /// </summary>
   [System.Serializable]
   public sealed class RegeneratorGroupInfo
   {
      public List<CellPos> Cells = new List<CellPos>();
      public string TileId;
      public int TileType;
      public int TileColor;
      public int TurnsToRegenerate = 1;
      public int MaxTilesPerTurn = 1;

      public RegeneratorController.RegenerationGroup ToGameOject()
      {
         RegeneratorController.RegenerationGroup _group = new RegeneratorController.RegenerationGroup();
         foreach (CellPos _cp in this.Cells)
         {
            _group.cells.Add(new BoardCoord(_cp.Row, _cp.Col));
         }
         _group.tilePrefabName = this.TileId;
         _group.tileType = this.TileType;
         _group.tileColor = this.TileColor;
         _group.turnsToRegenerate = System.Math.Max(1, this.TurnsToRegenerate);
         _group.maxTilesPerTurn = System.Math.Max(1, this.MaxTilesPerTurn);
         return _group;
      }
   }
}
