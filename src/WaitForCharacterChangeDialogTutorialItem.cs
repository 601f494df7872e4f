/*
 * Keeps the step running until the character tutorial window switches to the configured dialog
 * index, then detaches. Listening starts in PlayTutorial, so a dialog change made before that does
 * not count.
 */
using ObnoNex.UI.Windows;

public class WaitForCharacterChangeDialogTutorialItem : AbstractTutorialItem
{
	public int dialogIndex;

	private bool tutorialFinished;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		CharacterTutorialWindowLogic.OnChangeDialog -= HandleOnOnChangeDialog;
	}

	public override void PlayTutorial()
	{
		CharacterTutorialWindowLogic.OnChangeDialog += HandleOnOnChangeDialog;
	}

	public override bool IsPlayingTutorial()
	{
		return !tutorialFinished;
	}

	private void HandleOnOnChangeDialog(int dialogIndex)
	{
		// The parameter shadows the field; this.dialogIndex is the configured target.
		if (dialogIndex == this.dialogIndex)
		{
			CharacterTutorialWindowLogic.OnChangeDialog -= HandleOnOnChangeDialog;
			tutorialFinished = true;
		}
	}
}
