/*
 * Serializable analytics settings: FTUE step names and a version string defaulting to "1".
 */
using System;

namespace Core.Json
{
	[Serializable]
	public class AnalyticsDataJson
	{
		public FTUEConfig ftueConfig;
	}

	[Serializable]
	public class FTUEConfig
	{
		public string[] ftueSteps;
		public string ftueVersion = "1";
	}
}
