namespace LevelLayoutEditor.Data
{
   /// <summary>
   /// A rectangular cage panel over the board: its top-left cell, its size in cells, how many hits
   /// it takes, its layer (panels of higher layers cover lower ones) and its art variant.
   /// </summary>
   [System.Serializable]
   public sealed class SquarePanelInfo
   {
      public int OriginRow;
      public int OriginCol;
      public int HorizontalSize = 1;
      public int VerticalSize = 1;
      public int Lives = 1;
      public int Layer;
      public int Variant;
      public bool IsMagnetPriority;

      public CagePanelConfiguration ToGameOject()
      {
         CagePanelConfiguration _configuration = new CagePanelConfiguration();
         _configuration.originRow = this.OriginRow;
         _configuration.originColumn = this.OriginCol;
         // A size of 0 still covers its origin cell.
         _configuration.horizontalSize = System.Math.Max(1, this.HorizontalSize);
         _configuration.verticalSize = System.Math.Max(1, this.VerticalSize);
         _configuration.lives = System.Math.Max(1, this.Lives);
         _configuration.layer = this.Layer;
         _configuration.variant = this.Variant;
         _configuration.isMagnetPriority = this.IsMagnetPriority;
         return _configuration;
      }
   }
}
