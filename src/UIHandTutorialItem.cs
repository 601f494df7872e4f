/*
 * Base for UI tutorials that show a hand and a highlight hole. It copies its inspector hand
 * settings into the popup configuration, and each subclass supplies the hand position in viewport
 * coordinates.
 */
using UnityEngine;
using ObnoNex.UI.PopUps;

public abstract class UIHandTutorialItem : UITutorialItem
{
	public bool hideHand = false;
	public bool hideHole = false;

	public float handRotation = 0f;

	[Header("Hand config")]
	public bool hasHoleOrHandHelper = true;
	public Vector2 handHoleFactorScale = Vector2.one;

	protected abstract Vector3 GetTargetViewportPosition();

	protected override UITutorialViewConfiguration GeneratePopupInfo ()
	{
		UITutorialViewConfiguration popUpInfo = base.GeneratePopupInfo();
		popUpInfo.hasHoleOrHandHelper = this.hasHoleOrHandHelper;
		// The target position is computed each time the configuration is built, so it reflects
		// where the target is at that moment.
		popUpInfo.handViewportPosition = this.GetTargetViewportPosition();
		popUpInfo.hideHand = this.hideHand;
		popUpInfo.hideHole = this.hideHole;
		popUpInfo.handHoleFactorScale = this.handHoleFactorScale;
		popUpInfo.handRotation = this.handRotation;
		return popUpInfo;
	}
}
