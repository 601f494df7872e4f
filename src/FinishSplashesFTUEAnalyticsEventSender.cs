/*
 * Calls the inherited Send when SplashesLauncher raises OnFinishSplashes, subscribing in Awake and
 * unsubscribing in OnDestroy so the static event drops this component.
 */
using UnityEngine;
using ElmeNex.Engine.Splashes;

public class FinishSplashesFTUEAnalyticsEventSender : AbstractFTUEAnalyticsEventSender
{
	private void Awake()
	{
		SplashesLauncher.OnFinishSplashes += HandleOnFinishSplashes;
	}
	
	private void OnDestroy()
	{
		SplashesLauncher.OnFinishSplashes -= HandleOnFinishSplashes;
	}
	

	private void HandleOnFinishSplashes ()
	{
		Send();
	}
}
