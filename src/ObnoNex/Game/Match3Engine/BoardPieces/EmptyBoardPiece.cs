/// <summary>
/// A hole of the board: it never holds a playable tile and nothing falls into it. A portal opens once
/// the game starts (AllowTileFalling is set), yet tiles still don't land in it: the entry portal takes
/// the tile waiting above its exit portal and drops it below itself.
/// </summary>
public class EmptyBoardPiece : Match3BoardPiece
{
	public override void Awake()
	{
		base.Awake();
		isEmpty = true;
		allowTileFalling = false;
	}

	public override bool IsEmpty
	{
		get { return true; }
		set { }
	}

	public override bool AllowTileFalling
	{
		get { return false; }
		set { base.AllowTileFalling = value; }
	}
}

/// <summary>
/// The invisible piece a character stands on when it takes part in the board (it holds the
/// character's auxiliary tile, so effects and searches can aim at the character). It is not part
/// of the board data.
/// </summary>
public class CharacterEmptyBoardPiece : EmptyBoardPiece
{
}
