namespace ObnoNex.Game.Match3Engine.Tiles.StarWarsTiles.Tiles
{
    /// <summary>
    /// Coin: the connection tile the coin goals and the coin AI search look for.
    /// </summary>
    public class CoinTile : SWConnectionTile
    {
    }
}
