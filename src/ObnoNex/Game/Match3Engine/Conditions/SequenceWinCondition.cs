/// <summary>
/// Collection in order: only the first pair that is not complete counts, so the targets must be
/// collected one after another.
/// </summary>
public abstract class SequenceWinCondition : WinCollectTiles
{
	/// <summary>
	/// Index of the pair being collected; the pair count when all are done.
	/// </summary>
	public int CurrentStep
	{
		get
		{
			for (int i = 0; i < destroyTiles.Length; i++)
			{
				if (destroyTiles[i].current < destroyTiles[i].number)
				{
					return i;
				}
			}
			return destroyTiles.Length;
		}
	}

	protected override DestroyTilesPair GetPairForTile(AbstractTile tile)
	{
		int step = CurrentStep;
		if (step >= destroyTiles.Length)
		{
			return null;
		}
		return TileMatchesPair(tile, destroyTiles[step]) ? destroyTiles[step] : null;
	}
}
