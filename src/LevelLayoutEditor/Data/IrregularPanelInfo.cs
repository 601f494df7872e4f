/*
 * Describes an irregular caged panel by its bounding rows and columns, lives, layer, a counter
 * offset and the list of cells it covers. ToGameOject turns this into an
 * IrregularCagePanelConfiguration, resolving each cell to the board piece component at that
 * position.
 */
namespace LevelLayoutEditor.Data
{
   using System.Collections.Generic;
   using JsonFx.Json;
   using UnityEngine;

   [System.Serializable]
   public class IrregularPanelInfo
   {
      public int MinRow;
      public int MinCol;
      public int MaxRow;
      public int MaxCol;
      public int Lives;
      public int Layer;
      /// <summary>
      /// The offset is stored as three floats; the property below packs and unpacks them as a
      /// Vector3.
      /// </summary>
      public float CounterPositionOffset_X;
      public float CounterPositionOffset_Y;
      public float CounterPositionOffset_Z;
      public List<CellPos> Cells;

      /// <summary>
      /// Ignored by JsonFx, so only the three float fields appear in the JSON.
      /// </summary>
      [JsonIgnore]
      public Vector3 CounterPositionOffset
      {
         get { return new Vector3(this.CounterPositionOffset_X, this.CounterPositionOffset_Y, this.CounterPositionOffset_Z); }
         set 
         { 
            this.CounterPositionOffset_X = value.x;
            this.CounterPositionOffset_Y = value.y;
            this.CounterPositionOffset_Z = value.z;
         }
      }

      public IrregularCagePanelConfiguration ToGameOject(GameObject[,] _boardPiecesGOs)
      {
         // A panel with no cells gives null instead of a configuration.
         if (this.Cells.Count == 0) return null;

         IrregularCagePanelConfiguration irregularCagePanelConfiguration = new IrregularCagePanelConfiguration();
         // Zones are always switched off; the panel is defined only by its piece list.
         irregularCagePanelConfiguration.useZones = false;
         irregularCagePanelConfiguration.minRow = this.MinRow;
         irregularCagePanelConfiguration.maxRow = this.MaxRow;
         irregularCagePanelConfiguration.minCol = this.MinCol;
         irregularCagePanelConfiguration.maxCol = this.MaxCol;
         irregularCagePanelConfiguration.lives = this.Lives;
         irregularCagePanelConfiguration.layer = this.Layer;
         irregularCagePanelConfiguration.uiCounterPositionOffset = this.CounterPositionOffset;
         // The capacity matches the cell count, but the final count can be smaller because empty
         // board slots are skipped.
         irregularCagePanelConfiguration.pieces = new List<AbstractBoardPiece>(this.Cells.Count);

         foreach (CellPos _cp in this.Cells)
         {
            // Row and Col index the board array directly, so every cell must lie within its
            // bounds.
            GameObject _go_current = _boardPiecesGOs[_cp.Row, _cp.Col];
            if (_go_current == null)
            {
               continue;
            }
            irregularCagePanelConfiguration.pieces.Add(_go_current.GetComponent<AbstractBoardPiece>());
         }

         return irregularCagePanelConfiguration;
      }
   }
}
