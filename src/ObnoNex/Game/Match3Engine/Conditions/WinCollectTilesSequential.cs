/// <summary>
/// The level data's ordered collection goal (WinCollectSequentialSerializer): the pairs keep the
/// level file's order and are collected in it.
/// </summary>
public class WinCollectTilesSequential : SequenceWinCondition
{
	public override string messageError
	{
		get { return CheckErrors() ? "WinCollectTilesSequential: no tiles to collect" : string.Empty; }
	}
}
