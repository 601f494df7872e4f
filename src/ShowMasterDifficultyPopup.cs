using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using System.Collections;
using UnityEngine;

/// <summary>
/// Flow step that shows the master difficulty popup once, in the configured chapter, after the
/// player has finished at least one of its levels.
/// </summary>
public class ShowMasterDifficultyPopup : FlowAction {

	const string PP_PARAM_SHOWED_MASTERDIFFICULTY_PARAM = "ShowedMasterDifficulty";

	const WindowId winId = WindowId.MasterMissionPopup;

	/// <summary>
	/// Unsubscribes in case the object is destroyed while the popup is still open.
	/// </summary>
	void OnDestroy () 
	{
		if (WindowManager.IsInstanceValid) {
			WindowManager.Instance.OnWindowHidden -= HandleOnWindowHidden;
		}
	}

	protected override void Init () { }

	protected override IEnumerator CheckCondition (System.Action<bool> hasToRun) {

		string currentChapterName = DordaTo.Instance.memoryCard.user.GetCurrentMap ();

		hasToRun (CanShow(currentChapterName));

		yield return null;
	}

	protected override void Action () {
		string currentChapterName = DordaTo.Instance.memoryCard.user.GetCurrentMap ();

		// Marked as shown before opening, so an interrupted popup is not shown again.
		SetShowed (currentChapterName);

		WindowManager.Instance.OnWindowHidden += HandleOnWindowHidden;

		WindowManager.Instance.NavigateTo (WindowId.MasterMissionPopup, null, NavigationActionPriority.ExecuteWhenReady);
	}

	void HandleOnWindowHidden (Window window)
	{
		if (window.WindowId == WindowId.MasterMissionPopup)
		{
			WindowManager.Instance.OnWindowHidden -= HandleOnWindowHidden;
			ActionCompleted ();
		}
	}

	private bool CanShow(string chapterName) {
		// If the masterdifficulty popup chapter is not the current chapter you are in, it returns false.
		// If the popup hasn't been seen, you have any level of masterdifficulty unlocked and you match all the
		// conditions, you can see the masterdifficulty popup
		// It is necessary to include a row on tpp_Settings.JSON with the chapter name and another one
		// with the number of the level of the chapter you want to show the masterdifficulty in (following a correlative order)
		bool canShow = false;

		string showedChapter = PlayerPrefs.GetString (PP_PARAM_SHOWED_MASTERDIFFICULTY_PARAM, string.Empty);

		if (chapterName == DordaTo.Instance.configuration.settings.MasterDifficultyPopupChapter) {
			if(string.IsNullOrEmpty(showedChapter) || showedChapter != DordaTo.Instance.configuration.settings.MasterDifficultyPopupChapter) {
				// FarthestLevelFinished returns 0 or more once any level is finished.
				if(DordaTo.Instance.memoryCard.GetProgression.FarthestLevelFinished(DordaTo.Instance.memoryCard.user.GetCurrentMap(), "coreMemories") >= 0) {
					canShow = true;
				}
			}
		}

		return canShow;
	}

	private void SetShowed(string chapterName) {
		string showedChapter = PlayerPrefs.GetString (PP_PARAM_SHOWED_MASTERDIFFICULTY_PARAM, string.Empty);

		// The latest chapter shown is stored, replacing any earlier one.
		if (showedChapter != chapterName) {
			PlayerPrefs.SetString(PP_PARAM_SHOWED_MASTERDIFFICULTY_PARAM, chapterName);
		}
	}
}
