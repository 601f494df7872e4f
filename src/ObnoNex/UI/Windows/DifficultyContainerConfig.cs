/*
 * Pairs a difficulty value with the reward container used for it, for serialized setup.
 */
using System;
using ObnoNex.blackBoard;
using ObnoNex.UI.Planet;

namespace ObnoNex.UI.Windows
{
	[Serializable]
	public class DifficultyContainerConfig
	{
		public BlackBoard.DifficultEnum difficulty;
		public LevelInfoRewardContainerV2 rewardContainer;
	}
}
