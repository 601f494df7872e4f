using System;
using UnityEngine;

namespace Core.Json
{
	/// <summary>
	/// Dynamic difficulty by retries: from minRetriesThreshold failed tries the level eases with
	/// minSeverity, growing to maxSeverity at maxRetriesThreshold. A threshold of -1 (not
	/// configured) turns it off.
	/// </summary>
	[Serializable]
	public class DynamicDifficultyConfiguration
	{
		public int minRetriesThreshold = -1;
		public float minSeverity = -1;
		public int maxRetriesThreshold = -1;
		public float maxSeverity = -1;

		public DynamicDifficultyConfiguration()
		{
		}

		public DynamicDifficultyConfiguration(int _minRetriesThreshold, float _minSeverity, int _maxRetriesThreshold, float _maxSeverity)
		{
			minRetriesThreshold = _minRetriesThreshold;
			minSeverity = _minSeverity;
			maxRetriesThreshold = _maxRetriesThreshold;
			maxSeverity = _maxSeverity;
		}

		public bool IsConfigured
		{
			get { return minRetriesThreshold >= 0 && maxRetriesThreshold >= minRetriesThreshold && minSeverity >= 0f && maxSeverity >= 0f; }
		}

		/// <summary>
		/// 0 below the minimum threshold, then from minSeverity to maxSeverity linearly with the
		/// retries, maxSeverity from the maximum threshold on.
		/// </summary>
		public float GetSeverity(int retries)
		{
			if (!IsConfigured || retries < minRetriesThreshold)
			{
				return 0f;
			}
			if (retries >= maxRetriesThreshold)
			{
				return maxSeverity;
			}
			float t = (float)(retries - minRetriesThreshold) / Mathf.Max(1, maxRetriesThreshold - minRetriesThreshold);
			return Mathf.Lerp(minSeverity, maxSeverity, t);
		}
	}

	/// <summary>
	/// Dynamic difficulty by time stuck on a level: from minHoursThreshold hours since its first
	/// try it eases with minSeverity, growing to maxSeverity at maxHoursThreshold hours.
	/// </summary>
	[Serializable]
	public class DynamicDifficultyConfigurationByTimeSpan
	{
		public float minHoursThreshold = -1;
		public float minSeverity = -1;
		public float maxHoursThreshold = -1;
		public float maxSeverity = -1;

		public bool IsConfigured
		{
			get { return minHoursThreshold >= 0f && maxHoursThreshold >= minHoursThreshold && minSeverity >= 0f && maxSeverity >= 0f; }
		}

		public float GetSeverity(TimeSpan timeStuck)
		{
			double hours = timeStuck.TotalHours;
			if (!IsConfigured || hours < minHoursThreshold)
			{
				return 0f;
			}
			if (hours >= maxHoursThreshold)
			{
				return maxSeverity;
			}
			float t = (float)((hours - minHoursThreshold) / Math.Max(0.0001, maxHoursThreshold - minHoursThreshold));
			return Mathf.Lerp(minSeverity, maxSeverity, t);
		}
	}
}
