using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks the tiles an object (a goal, a character action) is after. All live helpers are listed,
/// so spawners and searches can ask whether a tile is wanted by someone.
/// </summary>
public class ObjetiveHelper : MonoBehaviour
{
	private static readonly List<ObjetiveHelper> helpers = new List<ObjetiveHelper>();

	private List<ObjectiveTileData> objetives = new List<ObjectiveTileData>();

	private void Awake()
	{
		helpers.Add(this);
	}

	private void OnDestroy()
	{
		helpers.Remove(this);
	}

	public void SetObjetive(List<ObjectiveTileData> _objetives)
	{
		objetives = _objetives ?? new List<ObjectiveTileData>();
	}
}
