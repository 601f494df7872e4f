using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks an object (a goal, a character action) as one that is after tiles. Its callers hand it those tiles;
/// nothing in the game reads them back.
/// </summary>
public class ObjetiveHelper : MonoBehaviour
{
	public void SetObjetive(List<ObjectiveTileData> _objetives)
	{
	}
}
