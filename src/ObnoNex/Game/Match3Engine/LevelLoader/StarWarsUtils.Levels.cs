using System.Collections.Generic;
using Core.Json.Levels;
using Core.Json.Levels.WinConditionsSerializer;
using UnityEngine;

namespace ObnoNex.Utils
{
	/// <summary>
	/// Level helpers of the game utilities.
	/// </summary>
	public partial class StarWarsUtils
	{
		/// <summary>
		/// The goals of each board of the level (key: the board's position in the level) at the
		/// current difficulty, in the level data's order.
		/// </summary>
		public static Dictionary<int, List<GoalWinConditionData>> GetLevelGoals(Map map, AbstractLevel level)
		{
			Dictionary<int, List<GoalWinConditionData>> goals = new Dictionary<int, List<GoalWinConditionData>>();
			if (level == null || level.puzzle == null)
			{
				return goals;
			}

			for (int boardIndex = 0; boardIndex < level.puzzle.Count; boardIndex++)
			{
				List<GoalWinConditionData> boardGoals = new List<GoalWinConditionData>();
				global::Core.Json.Levels.BoardData boardData = level.puzzle[boardIndex];
				if (boardData != null && boardData.Objectives != null)
				{
					foreach (KeyValuePair<string, AbstractWinConditionSerializer> objective in boardData.Objectives)
					{
						if (objective.Value == null)
						{
							continue;
						}
						try
						{
							boardGoals.Add(new GoalWinConditionData(objective.Value.GetData()));
						}
						catch (System.Exception e)
						{
							Debug.LogError(string.Format("[StarWarsUtils] GetLevelGoals: goal {0} of level {1}: {2}", objective.Key, level.description, e.Message));
						}
					}
				}
				goals.Add(boardIndex, boardGoals);
			}
			return goals;
		}
	}
}
