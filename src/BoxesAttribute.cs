using UnityEngine;

/// <summary>
/// When a int[][] is serialized to the inspector by default its a bunch of arrays nested inside each other.
/// Using this attribute, you can get the int[] to be displayed as nested boxes.
/// </summary>
public class BoxesAttribute : PropertyAttribute
{
	/// <summary>
	/// Marker only. Its drawing depends on a property drawer registered for this type.
	/// </summary>
	public BoxesAttribute () {}
}
