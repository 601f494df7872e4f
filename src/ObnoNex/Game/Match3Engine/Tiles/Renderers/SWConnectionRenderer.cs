namespace ObnoNex.Game.Match3Engine.Tiles.Renderers
{
	/// <summary>
	/// Renderer of a connection tile (coins): the animations it plays when it connects to its group,
	/// when the group breaks, and when it leaves the board; each kind of connection tile plays its own.
	/// </summary>
	public class SWConnectionRenderer : SWNormalRenderer
	{
		public virtual void DoConnectAnim()
		{
		}

		public virtual void DoDisconnectAnim()
		{
		}

		public virtual void DoEffectOnExitAnim()
		{
		}

		public virtual void DoEffectBeforeExitAnim()
		{
		}
	}
}
