using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// The board's goals as one: met when every goal in winConditionsList is met. tier1 to tier3 are
/// the scores of one, two and three stars.
/// </summary>
public class MultipleWinConditions : AbstractWinCondition
{
	public int tier1;
	public int tier2;
	public int tier3;

	public List<AbstractWinCondition> winConditionsList = new List<AbstractWinCondition>();

	public override string messageError
	{
		get
		{
			string message = string.Empty;
			foreach (AbstractWinCondition winCondition in winConditionsList)
			{
				if (winCondition != null && !string.IsNullOrEmpty(winCondition.messageError))
				{
					message += winCondition.messageError + "\n";
				}
			}
			return message;
		}
	}

	public override void InitComponent()
	{
		// Goals removed by the loader or missing in the list are left out.
		winConditionsList.RemoveAll(winCondition => winCondition == null);
		foreach (AbstractWinCondition winCondition in winConditionsList)
		{
			winCondition.ownerCondition = this;
			winCondition.InitComponent();
		}

		base.InitComponent();
		CheckWin();
	}

	protected override void InitializeGoalInfo()
	{
		base.InitializeGoalInfo();
		foreach (AbstractWinCondition winCondition in winConditionsList)
		{
			winCondition.InitGoalInfo();
		}
	}

	public override object[] GetCondition()
	{
		List<object> conditions = new List<object>();
		foreach (AbstractWinCondition winCondition in winConditionsList)
		{
			conditions.AddRange(winCondition.GetCondition());
		}
		return conditions.ToArray();
	}

	public override AbstractWinCondition[] GetWinConditions()
	{
		return winConditionsList.ToArray();
	}

	public override bool CheckErrors()
	{
		foreach (AbstractWinCondition winCondition in winConditionsList)
		{
			if (winCondition.CheckErrors())
			{
				return true;
			}
		}
		return false;
	}

	public override bool Check()
	{
		// With no goals the first tier's score decides.
		if (winConditionsList.Count == 0)
		{
			return CurrentScore >= tier1;
		}

		foreach (AbstractWinCondition winCondition in winConditionsList)
		{
			if (!winCondition.Check())
			{
				return false;
			}
		}
		return true;
	}

	protected override void UpdateMinimumWinRequirement()
	{
	}

	public override float CalculateObjectiveProgress()
	{
		if (winConditionsList.Count == 0)
		{
			return tier1 > 0 ? Mathf.Clamp01((float)CurrentScore / tier1) : 1f;
		}

		float progress = 0f;
		foreach (AbstractWinCondition winCondition in winConditionsList)
		{
			progress += Mathf.Clamp01(winCondition.CalculateObjectiveProgress());
		}
		return progress / winConditionsList.Count;
	}

	/// <summary>
	/// Stars for a score: 0 under tier1, 1, 2 or 3 from each tier up.
	/// </summary>
	public int GetStars(int score)
	{
		if (score >= tier3)
		{
			return 3;
		}
		if (score >= tier2)
		{
			return 2;
		}
		return score >= tier1 ? 1 : 0;
	}

	protected static int CurrentScore
	{
		get
		{
			return (Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.scoreSystem != null) ? Singleton<Match3Manager>.Instance.scoreSystem.Score : 0;
		}
	}
}
