namespace LevelLayoutEditor.Data
{
   /// <summary>
   /// Tiles that spread: after TurnsToReplicate moves in which no tile of type TileType (or of the
   /// prefab TileId) was hit, one of them grows into a neighbour cell, up to MaxTilesPerTurn a time.
   /// </summary>
   [System.Serializable]
   public sealed class ReplicatorGroupInfo
   {
      public string TileId;
      public int TileType;
      public int TileColor;
      public int TurnsToReplicate = 1;
      public int MaxTilesPerTurn = 1;

      public ReplicatorController.ReplicationGroup ToGameOject()
      {
         ReplicatorController.ReplicationGroup _group = new ReplicatorController.ReplicationGroup();
         _group.tilePrefabName = this.TileId;
         _group.tileType = this.TileType;
         _group.tileColor = this.TileColor;
         _group.turnsToReplicate = System.Math.Max(1, this.TurnsToReplicate);
         _group.maxTilesPerTurn = System.Math.Max(1, this.MaxTilesPerTurn);
         return _group;
      }
   }
}
