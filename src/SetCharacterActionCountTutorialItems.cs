using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

/// <summary>
/// This tutorial item sets the specified character action count.
/// </summary>
public class SetCharacterActionCountTutorialItems : AbstractTutorialItem
{
	// Properties //

	/// <summary>
	/// The name of the character that is to be highlighted.
	/// </summary>
	public string characterName;

	/// <summary>
	/// The type of the action being set
	/// </summary>
	public CharacterActionType actionType;

	/// <summary>
	/// Action turns count.
	/// </summary>
	public int count;

	/// <summary>
	/// Indicates if the character will be highlighted on set
	/// </summary>
	public bool highlightCharacter = false;

	/// <summary>
	/// Sets the action count first; the optional highlight follows, and the item finishes at once.
	/// </summary>
	public override void PlayTutorial()
	{
		Singleton<TutorialWorldRepresentationController>.Instance.SetCharacterActionCount(characterName, actionType, count );

		if( highlightCharacter )
		{
			Singleton<TutorialWorldRepresentationController>.Instance.HighlightCharacter(characterName);
		}
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
