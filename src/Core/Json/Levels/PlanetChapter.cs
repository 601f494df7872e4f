/*
 * Planet chapter whose highest tier defaults to MASTER.
 */
namespace Core.Json.Levels
{
	[System.Serializable]
	public class PlanetChapter : AbstractChapter
	{
		public PlanetChapter() : base()
		{
			maxTier = ChapterMaxTierType.MASTER;
		}
	}
}
