/*
 * One tile goal or tally for the collect-tiles mission: a tile type, a color (0 matches any color
 * in the mission's slot matching), a count and an optional icon.
 */
namespace Core.Json.MissionsV2.CustomMissions
{
	[global::System.Serializable]
	public class CollectTileData
	{
		public int tileType;

		public int color;

		public int count;

		public global::System.String icon;

		public CollectTileData()
		{
		}

		public CollectTileData(int tileType, int count)
		{
			this.tileType = tileType;
			color = 0;
			this.count = count;
		}

		public CollectTileData(int tileType, int color, int count)
		{
			this.tileType = tileType;
			this.color = color;
			this.count = count;
		}
	}
}
