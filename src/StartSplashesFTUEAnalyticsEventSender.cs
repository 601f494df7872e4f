/*
 * Calls the inherited Send when SplashesLauncher raises OnStartSplashes, holding the static
 * subscription only between Awake and OnDestroy.
 */
using UnityEngine;
using ElmeNex.Engine.Splashes;

public class StartSplashesFTUEAnalyticsEventSender : AbstractFTUEAnalyticsEventSender
{
	private void Awake()
	{
		SplashesLauncher.OnStartSplashes += HandleOnStartSplashes;
	}
	
	private void OnDestroy()
	{
		SplashesLauncher.OnStartSplashes -= HandleOnStartSplashes;
	}

	private void HandleOnStartSplashes ()
	{
		Send();
	}
}
