using System;
using ObnoNex.blackBoard;

namespace Core.Json.Levels.CharactersSerializer
{
	/// <summary>
	/// Extra tiles a collecting character asks for at the expert (medium) and master (hard) tiers;
	/// -1 means none.
	/// </summary>
	[Serializable]
	public class CharactersRecipesOffset
	{
		public int mediumOffset = -1;
		public int hardOffset = -1;

		public int GetOffset(BlackBoard.DifficultEnum difficulty)
		{
			switch (difficulty)
			{
				case BlackBoard.DifficultEnum.Expert:
					return Math.Max(0, mediumOffset);
				case BlackBoard.DifficultEnum.Master:
					return Math.Max(0, hardOffset);
				default:
					return 0;
			}
		}
	}
}
