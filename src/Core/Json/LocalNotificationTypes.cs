using System;

namespace Core.Json
{
	/// <summary>
	/// How often a scheduled local notification repeats.
	/// </summary>
	public enum LocalNotificationRepetitionType
	{
		NONE = 0,
		HOUR = 1,
		DAY = 2,
		WEEK = 3
	}

	/// <summary>
	/// What fills each placeholder of a notification message: the selected droid's name or the
	/// player's map.
	/// </summary>
	public enum LocalNotificationFormatSourceType
	{
		NONE = 0,
		DROID_NAME = 1,
		MAP = 2
	}

	/// <summary>
	/// Localization key of the name a chapter is given in notifications.
	/// </summary>
	[Serializable]
	public class NotificationChapterConversion
	{
		public string chapterName;
		public string notificationMapName;
	}

	/// <summary>
	/// Localization key of the name a droid is given in notifications.
	/// </summary>
	[Serializable]
	public class NotificationDroidConversion
	{
		public string droidName;
		public string notificationDroidName;
	}
}
