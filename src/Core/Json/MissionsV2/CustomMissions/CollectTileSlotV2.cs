/*
 * Save-game form of a tile tally, holding type, color and count but no icon.
 */
namespace Core.Json.MissionsV2.CustomMissions
{
	[System.Serializable]
	public class CollectTileSlotV2
	{
		public int tileType;

		public int color;

		public int count;
	}
}
