using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A weighted list of tiles to spawn. Each entry gives a tile type and a colour; colour 0 asks the
/// probabilistic spawn controller for one of the board's generic colours. An empty rule spawns nothing.
/// </summary>
[System.Serializable]
public class TileSpawnRule
{
	public List<RuleEntry> ruleEntries;

	/// <summary>
	/// The default rule spawns a normal tile of a random generic colour.
	/// </summary>
	public TileSpawnRule()
	{
		ruleEntries = new List<RuleEntry>();
		ruleEntries.Add(new RuleEntry());
	}

	public TileSpawnRule(List<RuleEntry> _ruleEntries)
	{
		ruleEntries = _ruleEntries ?? new List<RuleEntry>();
	}

	public bool HasEntries
	{
		get { return ruleEntries != null && ruleEntries.Count > 0; }
	}

	/// <summary>
	/// Picks an entry by weight (entries with no weight count as 1) and resolves its colour; a random
	/// colour avoids excludedColors when it can. False when the rule is empty.
	/// </summary>
	public bool GetTileToSpawn(out int tileType, out int tileColor, ICollection<int> excludedColors = null)
	{
		tileType = TileType.Normal;
		tileColor = 0;
		if (!HasEntries)
		{
			return false;
		}

		float total = 0f;
		foreach (RuleEntry entry in ruleEntries)
		{
			total += entry != null ? Weight(entry) : 0f;
		}

		RuleEntry chosen = null;
		float pick = Random.Range(0f, total);
		foreach (RuleEntry entry in ruleEntries)
		{
			if (entry == null)
			{
				continue;
			}
			chosen = entry;
			pick -= Weight(entry);
			if (pick < 0f)
			{
				break;
			}
		}

		if (chosen == null)
		{
			return false;
		}

		tileType = chosen.tileType;
		tileColor = chosen.tileColor;
		if (tileColor == 0)
		{
			tileColor = ProbabilisticSpawnController.GetRandomGenericColor(excludedColors);
		}
		return true;
	}

	private static float Weight(RuleEntry entry)
	{
		return entry.probability > 0f ? entry.probability : 1f;
	}
}
