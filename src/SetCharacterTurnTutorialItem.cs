using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

/// <summary>
/// This tutorial item sets the turn number of a specified character.
/// </summary>
public class SetCharacterTurnTutorialItem : AbstractTutorialItem
{
	// Properties //

	/// <summary>
	/// The name of the character.
	/// </summary>
	public string characterName;

	/// <summary>
	/// The turn number.
	/// </summary>
	public int turnNum;

	/// <summary>
	/// Passes turnNum to the named character and finishes at once.
	/// </summary>
	public override void PlayTutorial()
	{
		Singleton<TutorialWorldRepresentationController>.Instance.SetCharacterTurnNumber(characterName, turnNum);
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
