namespace ObnoNex.Game.Match3Engine.Tiles.StarWarsTiles.Controllers
{
	/// <summary>
	/// The tile a collect-tiles mission asks for in the level being played: its type and colour
	/// (0 = any colour), how many are already collected (saved) and how many the mission needs, and
	/// the atlas sprite name of its icon (without ".png").
	/// </summary>
	public class MissionTileData
	{
		public int tileType;
		public int tilesCollected;
		public int tilesToCollect;
		public int tileColor;
		public string tileSprite;

		public MissionTileData(int tileType, int tilesCollected, int tilesToCollect, int tileColor, string tileSprite)
		{
			this.tileType = tileType;
			this.tilesCollected = tilesCollected;
			this.tilesToCollect = tilesToCollect;
			this.tileColor = tileColor;
			this.tileSprite = tileSprite;
		}
	}
}
