/// <summary>
/// The level data's drop goal (SWDropWinSerializer): collected scrap flies to its goal frame.
/// </summary>
public class SWDropWinCondition : DropWinCondition
{
	protected override bool TilesFlyToUI
	{
		get { return true; }
	}
}
