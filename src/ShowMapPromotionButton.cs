/*
 * Asks the promotions controller for map promotions and completes at once, without waiting for the
 * request to finish.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using System.Collections;

public class ShowMapPromotionButton : FlowAction {
	protected override void Init () {}

	protected override IEnumerator CheckCondition (System.Action<bool> hasToRun) {
		hasToRun(true);

		yield return null;
	}

	protected override void Action () {
		DordaTo.Instance.promotionsController.RequestMapPromotions();

		ActionCompleted ();
	}
}
