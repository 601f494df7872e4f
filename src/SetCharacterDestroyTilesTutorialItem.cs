using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

/// <summary>
/// This tutorial item sets the destroyed tiles amount of a specified character.
/// </summary>
public class SetCharacterDestroyTilesTutorialItem : AbstractTutorialItem
{
	// Properties //

	/// <summary>
	/// The name of the character.
	/// </summary>
	public string characterName;

	/// <summary>
	/// The amount of tiles that are destroyed.
	/// </summary>
	public int destroyTilesNum;

	/// <summary>
	/// Passes destroyTilesNum to the named character and finishes at once.
	/// </summary>
	public override void PlayTutorial()
	{
		Singleton<TutorialWorldRepresentationController>.Instance.SetCharacterDestroyCurrentTiles(characterName, destroyTilesNum);
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
