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

	public List<ObjectiveTileData> Objetives { get { return objetives; } }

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

	/// <summary>
	/// Every objective of the live helpers.
	/// </summary>
	public static List<ObjectiveTileData> GetAllObjetives()
	{
		List<ObjectiveTileData> all = new List<ObjectiveTileData>();
		foreach (ObjetiveHelper helper in helpers)
		{
			if (helper != null)
			{
				all.AddRange(helper.objetives);
			}
		}
		return all;
	}

	public static bool IsObjetive(AbstractTile tile)
	{
		foreach (ObjetiveHelper helper in helpers)
		{
			if (helper == null)
			{
				continue;
			}
			foreach (ObjectiveTileData objetive in helper.objetives)
			{
				if (objetive.Matches(tile))
				{
					return true;
				}
			}
		}
		return false;
	}
}
