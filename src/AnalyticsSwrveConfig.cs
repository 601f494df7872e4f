/*
 * Serializable Swrve analytics settings, holding separate game ID, API key and platform config
 * fields for development and production.
 */
using System;

[Serializable]
public class AnalyticsSwrveConfig
{
	public SwrveUnity.SwrveConfig platformConfig;

	public SwrveUnity.SwrveConfig production_platformConfig;

	/// <summary>
	/// Unity's inspector shows the fields after this under a "Development" heading.
	/// </summary>
	[UnityEngine.Header("Development")]
	public bool enabled = true;

	public int gameId = -1;

	public string apiKey = string.Empty;

	[UnityEngine.Header("Production")]
	public int production_gameId = -1;

	public string production_apiKey = string.Empty;

	public bool pushNotifications = true;
}
