// Stand-in for 2D Toolkit's tk2dSlicedSprite: a holder of the sprite's dimensions on a MeshRenderer; nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dSlicedSprite : MonoBehaviour
{
	[SerializeField] private Vector2 _dimensions = new Vector2(50f, 50f);

	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; }
	}
}
