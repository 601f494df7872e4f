/*
 * Serializable abstract base for analytics settings; enabled defaults to true.
 */
using System;

[Serializable]
public abstract class IAnalyticsConfig {
	public bool enabled = true;
}
