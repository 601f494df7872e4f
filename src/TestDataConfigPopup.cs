/*
 * Opens the data conflict popup with fixed sample coin and level values for local and cloud data,
 * leaving both dates at their default values.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.UI.PopUps;
using UnityEngine;

public class TestDataConfigPopup : MonoBehaviour
{
	public void LaunchDataConflictPopup()
	{
		DataConflictPopupInfo info = new DataConflictPopupInfo
		{
			localHardCoins = 30,
			localLastLevel = 8,
			cloudHardCoins = 20,
			cloudLastLevel = 2
		};
		WindowViewConfiguration configuration = new WindowViewConfiguration(new List<object>
		{
			info
		});
		Singleton<WindowManager>.Instance.NavigateTo(WindowId.DataConflictPopup, configuration, NavigationActionPriority.ExecuteWhenReady);
	}
}
