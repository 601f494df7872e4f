using UnityEngine;

/// <summary>
/// Property attribute for mission rewards.
/// </summary>
public class ItemRewardAttribute : PropertyAttribute
{
	/// <summary>
	/// Marker only. A property drawer has to supply the inspector behaviour.
	/// </summary>
	public ItemRewardAttribute () {}
}
