/*
 * Holds a conveyor belt as an ordered list of cells plus an index used to pick an editor colour.
 * ToGameOject copies each cell into a new ConveyorBeltConfiguration in list order, and GetColor
 * maps the index to a fixed colour.
 */
namespace LevelLayoutEditor.Data
{
   using System.Collections.Generic;
   using UnityEngine;
   using ObnoNex.Game.Match3Engine.Tiles.StarWarsTiles.Controllers;

   [System.Serializable]
   public class ConveyorBeltInfo
   {
      public List<ConveyorBeltCellInfo> cells;
      /// <summary>
      /// Drives GetColor only; nothing else here reads it.
      /// </summary>
      public int cont;

      public ConveyorBeltConfiguration ToGameOject()
      {
         ConveyorBeltConfiguration _conveyorBeltConfiguration = new ConveyorBeltConfiguration();

         // Cells keep their list order; each field is copied inline, the same set
         // ConveyorBeltCellInfo.ToGameOject copies, so CanBeTeleport is again left out.
         foreach (ConveyorBeltCellInfo _cell in this.cells)
         {
            ConveyorBeltConfiguration.ConveyorBeltCellConfiguration _conveyorBeltCellConfiguration = new ConveyorBeltConfiguration.ConveyorBeltCellConfiguration();
            _conveyorBeltCellConfiguration.Row = _cell.Row;
            _conveyorBeltCellConfiguration.Col = _cell.Col;
            _conveyorBeltCellConfiguration.NextRow = _cell.NextRow;
            _conveyorBeltCellConfiguration.NextCol = _cell.NextCol;
            _conveyorBeltCellConfiguration.PrevRow = _cell.PrevRow;
            _conveyorBeltCellConfiguration.PrevCol = _cell.PrevCol;
            _conveyorBeltCellConfiguration.Sense = _cell.Sense;
            _conveyorBeltCellConfiguration.IsTeleport = _cell.IsTeleport;
            _conveyorBeltConfiguration.cells.Add(_conveyorBeltCellConfiguration);
         }

         return _conveyorBeltConfiguration;
      }

      /// <summary>
      /// Indices 0 to 8 map to fixed colours; for example 3 gives blue, and any other value,
      /// negative or above 8, gives black.
      /// </summary>
      public Color GetColor()
      {
         if (this.cont == 0)
        {
            return Color.red;
        }
        else if (this.cont == 1)
        {
            return Color.green;
        }
        else if (this.cont == 2)
        {
            return Color.yellow;
        }
        else if (this.cont == 3)
        {
            return Color.blue;
        }
        else if (this.cont == 4)
        {
            return Color.magenta;
        }
        else if (this.cont == 5)
        {
            return Color.white;
        }
        else if (this.cont == 6)
        {
            return Color.cyan;
        }
        else if (this.cont == 7)
        {
            return Color.gray;
        }
        else if (this.cont == 8)
        {
            // Index 8 yields Unity's fully transparent colour.
            return Color.clear;
        }
        else
        {
            return Color.black;
        }
      }
   }
}
