/*
 * Abstract tutorial item that holds a board config kept out of the Inspector, with an empty base
 * PlayTutorial.
 */
using UnityEngine;

public abstract class AbstractBoardTutorialItem : AbstractTutorialItem
{
	[HideInInspector]
	public TutorialBoardConfig tutorialBoardConfig;

	#region public
	public override void PlayTutorial()
	{

	}
	#endregion
}
