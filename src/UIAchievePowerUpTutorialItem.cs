/*
 * Tutorial step that opens the power-up reward popup with its configured info and reports itself
 * finished at once.
 */
using UnityEngine;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI;
using ObnoNex.UI.PopUps;
using ObnoNex.Ads;


public class UIAchievePowerUpTutorialItem : AbstractTutorialItem
{
	public PowerUpAchieveInfo popUpInfo;

	public override void PlayTutorial()
	{
		LaunchInformativePopUp();
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}

	protected void LaunchInformativePopUp()
	{
		// Under double reward the amount is scaled and rounded up, so 3 with a 1.5 multiplier
		// becomes 5; the result is written back into the popUpInfo field.
		if(AdsManager.ShouldApplyDoubleReward())
		{
			popUpInfo.earnedAmount = Mathf.CeilToInt(popUpInfo.earnedAmount * DordaTo.Instance.configuration.settings.GetRewardMultiplier());
		}

		WindowViewConfiguration viewConfiguration = new WindowViewConfiguration(new List<object>() { popUpInfo });
		WindowManager.Instance.NavigateTo(WindowId.PowerUpAchievePopup, viewConfiguration, NavigationActionPriority.ExecuteWhenReady);
	}
}
