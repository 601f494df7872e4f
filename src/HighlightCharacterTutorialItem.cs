using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

/// <summary>
/// This tutorial item highlights an style of a specified character.
/// </summary>
public class HighlightCharacterTutorialItem : AbstractTutorialItem
{
	// Properties //

	/// <summary>
	/// The name of the character that is to be highlighted.
	/// </summary>
	public string characterName;

	/// <summary>
	/// Highlights the character by name; the item reports done at once and does not wait for any
	/// visual effect.
	/// </summary>
	public override void PlayTutorial()
	{
		Singleton<TutorialWorldRepresentationController>.Instance.HighlightCharacter(characterName);
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
