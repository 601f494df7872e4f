/*
 * Shows map promotion interstitials when any exist. Init starts the request, and CheckCondition
 * polls each frame until it ends, then runs the step only if interstitials came back. Action
 * launches them and completes once the interstitial popup is hidden.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using System.Collections;

public class ShowMapPromotionInterstitial : FlowAction {

	/// <summary>
	/// The window whose hiding ends this step.
	/// </summary>
	private WindowId preregistrationId = WindowId.InterstitialPopup;

	protected override void Init () {
		if(DebugController.Instance.ShowLogs("LogPromotions"))
			Debug.Log("[ShowMapPromotionInterstitial] Init");

		DordaTo.Instance.promotionsController.RequestMapPromotions();
	}

	protected override IEnumerator CheckCondition (System.Action<bool> hasToRun) {
		if(DebugController.Instance.ShowLogs("LogPromotions"))
			Debug.Log("[ShowMapPromotionInterstitial] CheckCondition");

		// Yields a frame at a time until the request started in Init is no longer in progress.
		while(DordaTo.Instance.promotionsController.isRequestingMapPromotions) {
			yield return null;
		}

		bool thereIsPromotions = DordaTo.Instance.promotionsController.mapInterstitials.Count > 0;

		if(DebugController.Instance.ShowLogs("LogPromotions"))
			Debug.Log("[ShowMapPromotionInterstitial] HasToRun = " + thereIsPromotions);

		hasToRun(thereIsPromotions);

		yield return null;
	}

	protected override void Action () {
		// Subscribing before launching ensures a hide is not missed.
		WindowManager.Instance.OnWindowHidden += OnWindowHidden;
		DordaTo.Instance.promotionsController.LaunchMapInterstitials();
	}

	private void OnWindowHidden (Window window)
	{
		// Other windows are ignored and the handler stays subscribed until this popup hides.
		if (window.WindowId == preregistrationId) {
			WindowManager.Instance.OnWindowHidden -= OnWindowHidden;
			ActionCompleted();
		}
	}
}
