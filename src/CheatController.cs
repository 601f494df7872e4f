using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;

/// <summary>
/// Development cheats for the debug UI: currencies, lives and map progress. They only work in
/// development builds.
/// </summary>
public class CheatController : MonoBehaviour
{
	public bool CheatsAllowed
	{
		get { return Debug.isDebugBuild; }
	}

	public void AddHardCoins(int amount)
	{
		if (CheatsAllowed)
		{
			Singleton<DordaTo>.Instance.currencyController.IncrementHardCoins(amount);
		}
	}

	public void AddSoftCoins(int amount)
	{
		if (CheatsAllowed)
		{
			Singleton<DordaTo>.Instance.currencyController.IncrementSoftCoins(amount);
		}
	}

	/// <summary>
	/// Marks every level of the map up to levelNumber (one-based) as won with the given stars.
	/// </summary>
	public void CompleteLevelsUpTo(string map, int levelNumber, int stars = 1)
	{
		if (!CheatsAllowed)
		{
			return;
		}
		var progression = Singleton<DordaTo>.Instance.memoryCard.planetProgression;
		if (!progression.ExistProgression(map, "coreMemories"))
		{
			progression.AddProgression(map, "coreMemories");
		}
		for (int i = 0; i < levelNumber; i++)
		{
			progression.AddOrUpdateProgression(map, "coreMemories", i, stars, 0);
		}
		Singleton<DordaTo>.Instance.SaveGame(true);
	}
}
