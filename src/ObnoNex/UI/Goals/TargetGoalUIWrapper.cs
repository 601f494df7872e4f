/*
 * Reads one board's goals from the BlackBoard singleton, where they are keyed by board index, and
 * builds a menu item for each QuantitySprite. ShowGoals can be called again for another board,
 * because each call first destroys the items it made before. Titles pass through DordaTo's
 * localization when it is available.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the goals of one board of the current level in a menu (level info, objective panel): one
/// item per objective, with its thumbnail and quantity, and the first goal's title.
/// </summary>
public class TargetGoalUIWrapper : MonoBehaviour
{
	public GameObject goalItemPrefab;
	public Transform goalsContent;
	public Text goalText;

	private readonly List<GameObject> items = new List<GameObject>();

	public void ShowGoals(int boardIndex)
	{
		// Old items go first, so a board with no goals leaves the panel empty instead of showing
		// stale items.
		ClearGoals();

		if (!Singleton<BlackBoard>.IsInstanceValid || Singleton<BlackBoard>.Instance.goals == null)
		{
			return;
		}

		List<GoalWinConditionData> goals;
		if (!Singleton<BlackBoard>.Instance.goals.TryGetValue(boardIndex, out goals) || goals == null)
		{
			return;
		}

		for (int i = 0; i < goals.Count; i++)
		{
			if (i == 0 && goalText != null)
			{
				goalText.text = Localize(goals[i].title);
			}
			// Every sprite of a goal becomes one item, and the goal's showQuantity applies to all
			// of them; goals with 2 and 3 sprites give 5 items.
			foreach (QuantitySprite quantitySprite in goals[i].goals)
			{
				AddItem(quantitySprite, goals[i].showQuantity);
			}
		}
	}

	private void AddItem(QuantitySprite quantitySprite, bool showQuantity)
	{
		if (goalItemPrefab == null || goalsContent == null)
		{
			return;
		}

		GameObject item = Instantiate(goalItemPrefab, goalsContent, false);
		item.SetActive(true);
		// The first Image and the first Text in the prefab's hierarchy, inactive ones included,
		// take the sprite and the quantity.
		Image image = item.GetComponentInChildren<Image>(true);
		if (image != null && quantitySprite.sprite != null)
		{
			image.sprite = quantitySprite.sprite;
		}
		Text quantity = item.GetComponentInChildren<Text>(true);
		if (quantity != null)
		{
			quantity.text = quantitySprite.quantity;
			quantity.gameObject.SetActive(showQuantity);
		}
		items.Add(item);
	}

	private void ClearGoals()
	{
		foreach (GameObject item in items)
		{
			if (item != null)
			{
				Destroy(item);
			}
		}
		items.Clear();
	}

	private static string Localize(string key)
	{
		if (string.IsNullOrEmpty(key) || !Singleton<DordaTo>.IsInstanceValid || Singleton<DordaTo>.Instance.localization == null)
		{
			// With no key or no localization, the raw key is shown.
			return key;
		}
		return Singleton<DordaTo>.Instance.localization.Get(key);
	}
}
