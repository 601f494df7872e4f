/*
 * Leaves a breadcrumb for each window shown and each level loaded. InitComponent subscribes to the
 * window manager's pre-show event and the level-loaded event, OnDestroy removes both, and
 * SendBreadCrum lets other code add free text.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;

public class ApteligentController : MonoBehaviour {

	public void InitComponent ()
	{
		if (WindowManager.IsInstanceValid)
			WindowManager.Instance.OnWindowPreShow+= OnWindowPreShow;
		
		Match3Logic.OnLevelLoaded+=HandleOnLevelLoaded;
	}

	void OnDestroy() {
		if (WindowManager.IsInstanceValid) 
			WindowManager.Instance.OnWindowPreShow-= OnWindowPreShow;
		Match3Logic.OnLevelLoaded-=HandleOnLevelLoaded;
	}


	void OnWindowPreShow(Window window, bool forward){
		if(window!=null)
		{
			string mssg = "WindowManager " + window.WindowId;
			switch (window.WindowId) {
			// The three level info popups also append the chapter name and level number, giving
			// e.g. "WindowManager LevelInfoPopup <chapter> 5"; every other window gets only its
			// id.
			case WindowId.LevelInfoPopup_simple:case WindowId.LevelInfoPopup:case WindowId.EventLevelInfoPopup:
				mssg=mssg +" "+ BlackBoard.Instance.chapterName+" "+BlackBoard.Instance.LevelNumber;
				break;
			}
			Crittercism.LeaveBreadcrumb(mssg);
		}

	}

	private void HandleOnLevelLoaded ()
	{
		Crittercism.LeaveBreadcrumb("Level loaded");
	}

	public void SendBreadCrum(string text){
		Crittercism.LeaveBreadcrumb(text);
	}
}
