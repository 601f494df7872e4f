using System.Collections.Generic;
using Core.Json.Levels.WinConditionsSerializer;

/// <summary>
/// One goal of a level as the menus show it before and after playing (level info, objective and
/// remaining-goal panels): its title and one quantity with its thumbnail per objective. Built from
/// the level data's goal (AbstractWinConditionSerializer.GetData).
/// </summary>
public class GoalWinConditionData
{
	public string title;
	public bool showQuantity;
	public List<QuantitySprite> goals;

	public GoalWinConditionData()
	{
		title = string.Empty;
		goals = new List<QuantitySprite>();
	}

	public GoalWinConditionData(WinConditionData data) : this()
	{
		if (data == null)
		{
			return;
		}

		title = data.title;
		showQuantity = data.showQuantity;
		int count = data.quantity != null ? data.quantity.Length : 0;
		for (int i = 0; i < count; i++)
		{
			goals.Add(new QuantitySprite((data.thumbnails != null && i < data.thumbnails.Length) ? data.thumbnails[i] : null, data.quantity[i].ToString()));
		}
	}
}
