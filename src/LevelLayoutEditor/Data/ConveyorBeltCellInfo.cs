/*
 * Describes one conveyor belt cell: its grid position, the positions of its previous and next
 * cells, a sense value and teleport flags. It checks that all links are set and converts itself
 * into the engine's cell configuration.
 */
namespace LevelLayoutEditor.Data
{
   using UnityEngine;
   using ObnoNex.Game.Match3Engine.Tiles.StarWarsTiles.Controllers;

   [System.Serializable]
   public class ConveyorBeltCellInfo
   {
      public int Row;
      public int Col;
      public int NextRow;
      public int NextCol;
      public int PrevRow;
      public int PrevCol;
      public int Sense;
      public bool IsTeleport;
      public bool CanBeTeleport;

      /// <summary>
      /// Puts Col in x and Row in y, so the vector reads as column, row.
      /// </summary>
      public Vector2 Pos
      {
         get
         {
            return new Vector2(this.Col, this.Row);
         }
      }
      /// <summary>
      /// A cell counts as valid only if none of its four neighbour coordinates is -1 and Sense is
      /// non-zero; for example, a cell with PrevRow -1 is invalid even if all else is set.
      /// </summary>
      public bool IsValid()
      {
         return (this.PrevCol != -1) && (this.PrevRow != -1) && (this.NextRow != -1) && (this.NextCol != -1) && (this.Sense != 0);
      }

      /// <summary>
      /// Copies every field except CanBeTeleport, which stays only on this data object.
      /// </summary>
      public ConveyorBeltConfiguration.ConveyorBeltCellConfiguration ToGameOject()
      {
         return new ConveyorBeltConfiguration.ConveyorBeltCellConfiguration()
         {
            Row = this.Row,
            Col = this.Col,
            NextRow = this.NextRow,
            NextCol = this.NextCol,
            PrevRow = this.PrevRow,
            PrevCol = this.PrevCol,
            Sense = this.Sense,
            IsTeleport = this.IsTeleport
         };
      }
   }
}
