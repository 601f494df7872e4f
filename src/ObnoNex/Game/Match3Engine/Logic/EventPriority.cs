using System;

/// <summary>
/// Order in which stable-board handlers run: first by type (HIGH before NORMAL before LOW), then by
/// order (lower first). A new priority is NORMAL with order 0.
/// </summary>
[Serializable]
public class EventPriority : IComparable<EventPriority>
{
	public EventPriorityType type = EventPriorityType.NORMAL;
	public int order = 0;

	public EventPriority()
	{
	}

	public int CompareTo(EventPriority other)
	{
		if (other == null)
		{
			return -1;
		}
		int byType = ((int)type).CompareTo((int)other.type);
		return byType != 0 ? byType : order.CompareTo(other.order);
	}

	public override string ToString()
	{
		return string.Format("{0}:{1}", type, order);
	}
}
