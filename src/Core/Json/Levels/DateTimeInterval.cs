using System;

namespace Core.Json.Levels
{
	/// <summary>
	/// A span of dates: from startDateTime (included) to endDateTime (excluded).
	/// </summary>
	[Serializable]
	public class DateTimeInterval
	{
		public DateTime startDateTime;
		public DateTime endDateTime;

		public DateTimeInterval()
		{
		}

		public DateTimeInterval(DateTime _startDateTime, DateTime _endDateTime)
		{
			startDateTime = _startDateTime;
			endDateTime = _endDateTime;
		}

		public bool IsInRange(DateTime dateTime)
		{
			return dateTime >= startDateTime && dateTime < endDateTime;
		}

		public override string ToString()
		{
			return string.Format("[{0:u} - {1:u})", startDateTime, endDateTime);
		}
	}

	/// <summary>
	/// One period of an event: its dates, the one-based range of levels open in it, the levels set
	/// it plays and its variation.
	/// </summary>
	[Serializable]
	public class DateTimeLevelInterval
	{
		public DateTimeInterval dateTimeInterval;
		public int startLevel;
		public int endLevel;
		public int variation;
		public string levelsSet;

		public DateTimeLevelInterval()
		{
			dateTimeInterval = new DateTimeInterval();
			levelsSet = string.Empty;
		}
	}
}
