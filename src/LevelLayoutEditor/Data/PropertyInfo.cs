using System;
using JsonFx.Json;

namespace LevelLayoutEditor.Data
{
   /// <summary>
   /// One saved property of a board piece or tile: the member Name of its component and the Value
   /// written onto it (a number, a bool, a text, an enum name or a prefab name).
   /// </summary>
   [System.Serializable]
   public sealed class PropertyInfo
   {
      public string Name;
      public object Value;

      public PropertyInfo()
      {
      }

      /// <summary>
      /// Value read as a gravity direction, by name or number; Bottom when it is neither.
      /// </summary>
      [JsonIgnore]
      public Match3BoardPiece.TileGravityDirection GravityValue
      {
         get
         {
            if (this.Value is string)
            {
               Match3BoardPiece.TileGravityDirection _direction;
               if (Enum.TryParse<Match3BoardPiece.TileGravityDirection>((string)this.Value, true, out _direction))
               {
                  return _direction;
               }
            }
            else if (this.Value is IConvertible)
            {
               return (Match3BoardPiece.TileGravityDirection)Convert.ToInt32(this.Value);
            }
            return Match3BoardPiece.TileGravityDirection.Bottom;
         }
      }
   }
}
