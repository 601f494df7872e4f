using System;

/// <summary>
/// Settings of the game's own analytics service (DMO): where batches of events are posted and how
/// many events wait before a batch is sent.
/// </summary>
[Serializable]
public class AnalyticsDMOConfig : IAnalyticsConfig
{
	public string url = string.Empty;
	public string appId = string.Empty;
	public int batchSize = 20;
	public int maxQueuedEvents = 500;
}
