/*
 * Closes the rules popup, then opens the level info of the map button for the next level of the
 * current event chapter.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using UnityEngine;

public class EventRulesPopupWindowLogic : StarWarsWindowLogic {

	public void ClosePopup()
	{
		Singleton<WindowManager>.Instance.ClosePopup(WindowId.EventRulesPopup, NavigationActionPriority.ExecuteWhenReady);
		MapController.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(DordaTo.Instance.memoryCard.GetProgression.GetNextLevelFromChapter(DordaTo.Instance.eventsController.CurrentEventChapterName)).OpenButtonLevelInfo();
	}
}
