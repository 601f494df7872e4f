// Stand-in for the Alpha Mask UI plug-in: holds the mask material whose "_Mask" texture the scripts set.
using UnityEngine;

public class AlphaMask : MonoBehaviour
{
	[SerializeField] private Material _material;

	public Material Material
	{
		get
		{
			if (_material == null)
				_material = new Material();
			return _material;
		}
	}
}
