/*
 * Wraps the analytics section of the JSON data, exposing its FTUE configuration and replacing it
 * in place, logging the new version whenever it is set.
 */
using UnityEngine;
using System;
using JsonFx.Json;
using ElmeNex.Core.Utils;

namespace Core.Json.Areas 
{
	public class Analytics 
	{
		private AnalyticsDataJson data;

		public Analytics(AnalyticsDataJson data)
		{
			this.data = data;
		}

		public FTUEConfig GetFTUEConfig()
		{
			return data.ftueConfig;
		}

		public void SetFTUEConfig(FTUEConfig ftueConfig)
		{
			data.ftueConfig = ftueConfig;
			Debug.Log("FTUE Config Updated to Version " + ftueConfig.ftueVersion, Color.green, Debug.Priority.High);
		}
	}
}
