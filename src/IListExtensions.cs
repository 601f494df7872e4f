using System.Collections.Generic;

/// <summary>
/// List helpers the AI searches and actions call on their candidate lists.
/// </summary>
public static class IListExtensions
{
	/// <summary>
	/// Shuffles the list in place (Fisher-Yates, with the engine's random numbers, so a seeded run repeats).
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}
}
