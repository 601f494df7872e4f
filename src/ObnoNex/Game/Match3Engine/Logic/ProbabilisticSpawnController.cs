using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Chooses the colours of new tiles. The board uses its first maximumNumBoardColors generic colours;
/// each has the same chance unless a custom probability list is set (one weight per colour index).
/// GetRandomTileColor returns an index into RuleEntry.genericColors.
/// </summary>
public class ProbabilisticSpawnController : MonoBehaviour
{
	private List<float> customColorProbability;

	/// <summary>
	/// A null or empty list goes back to equal chances.
	/// </summary>
	public void SetCustomColorProbability(List<float> colorProbability)
	{
		customColorProbability = (colorProbability != null && colorProbability.Count > 0) ? new List<float>(colorProbability) : null;
	}

	public int NumColors
	{
		get
		{
			int numColors = RuleEntry.genericColors != null ? RuleEntry.genericColors.Length : 0;
			if (Match3Manager.IsInstanceValid && Match3Manager.Instance.ActiveBoard != null && Match3Manager.Instance.ActiveBoard.boardRenderer != null)
			{
				int boardColors = Match3Manager.Instance.ActiveBoard.boardRenderer.maximumNumBoardColors;
				if (boardColors > 0)
				{
					numColors = Mathf.Min(numColors, boardColors);
				}
			}
			return Mathf.Max(numColors, 1);
		}
	}

	public int GetRandomTileColor()
	{
		return GetRandomTileColor(null);
	}

	/// <summary>
	/// Colour indices in excluded are not picked, unless every colour is excluded.
	/// </summary>
	public int GetRandomTileColor(ICollection<int> excludedIndices)
	{
		int numColors = NumColors;
		float total = 0f;
		for (int i = 0; i < numColors; i++)
		{
			total += GetWeight(i, excludedIndices);
		}

		if (total <= 0f)
		{
			if (excludedIndices != null && excludedIndices.Count > 0)
			{
				return GetRandomTileColor(null);
			}
			return Random.Range(0, numColors);
		}

		float pick = Random.Range(0f, total);
		for (int i = 0; i < numColors; i++)
		{
			float weight = GetWeight(i, excludedIndices);
			if (weight <= 0f)
			{
				continue;
			}
			if (pick < weight)
			{
				return i;
			}
			pick -= weight;
		}
		return numColors - 1;
	}

	private float GetWeight(int index, ICollection<int> excludedIndices)
	{
		if (excludedIndices != null && excludedIndices.Contains(index))
		{
			return 0f;
		}
		if (customColorProbability == null)
		{
			return 1f;
		}
		return index < customColorProbability.Count ? Mathf.Max(0f, customColorProbability[index]) : 0f;
	}

	/// <summary>
	/// A random generic colour value (not an index), through the level's controller when there is one.
	/// </summary>
	public static int GetRandomGenericColor(ICollection<int> excludedColors = null)
	{
		int[] colors = RuleEntry.genericColors;
		if (colors == null || colors.Length == 0)
		{
			return 1;
		}

		List<int> excludedIndices = null;
		if (excludedColors != null && excludedColors.Count > 0)
		{
			excludedIndices = new List<int>();
			for (int i = 0; i < colors.Length; i++)
			{
				if (excludedColors.Contains(colors[i]))
				{
					excludedIndices.Add(i);
				}
			}
		}

		int index;
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.probabilisticSpawnController != null)
		{
			index = Match3Manager.Instance.probabilisticSpawnController.GetRandomTileColor(excludedIndices);
		}
		else
		{
			index = Random.Range(0, colors.Length);
		}
		return colors[Mathf.Clamp(index, 0, colors.Length - 1)];
	}
}
