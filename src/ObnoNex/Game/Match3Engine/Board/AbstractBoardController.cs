using UnityEngine;

/// <summary>
/// A mechanic that acts on a whole board (spawners, battles, compactors…). It lives under the board
/// object; the board calls InitComponent once the board is built.
/// </summary>
public abstract class AbstractBoardController : MonoBehaviour
{
	protected Board board;

	public Board ParentBoard
	{
		get
		{
			if (board == null)
			{
				board = GetComponentInParent<Board>();
			}
			return board;
		}
	}

	public virtual void InitComponent()
	{
	}
}
