using UnityEngine;

/// <summary>
/// Draws a board piece. It lives under the piece's object; the piece calls InitComponent after
/// creating it.
/// </summary>
public abstract class PieceRenderer : MonoBehaviour
{
	public virtual void InitComponent()
	{
	}

	/// <summary>
	/// Shows the layers left on a layered piece; with no layers left the renderer is hidden.
	/// </summary>
	public virtual void UpdateLayers(int numLayers, int initialNumLayers)
	{
		gameObject.SetActive(numLayers > 0);
	}
}

/// <summary>
/// A piece renderer drawn with one sprite.
/// </summary>
public class PieceSpriteRenderer : PieceRenderer
{
	[SerializeField]
	protected SpriteRenderer spriteRenderer;
}
