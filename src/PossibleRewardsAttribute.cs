using UnityEngine;

/// <summary>
/// Property attribute for board level requirements.
/// </summary>
public class PossibleRewardsAttribute : PropertyAttribute
{
	/// <summary>
	/// Marker only, used to choose a custom inspector drawer.
	/// </summary>
	public PossibleRewardsAttribute () {}
}
