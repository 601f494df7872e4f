/*
 * On Start, it replaces the renderer's first material with one picked at random from materials.
 */
using UnityEngine;

public class RandomMaterialChooser : MonoBehaviour 
{
	public Material[]	materials;

	protected Renderer	myRenderer;

	public void Start ()
	{
		myRenderer = GetComponent<Renderer> ();

		if (materials != null && materials.Length > 0 && myRenderer != null)
		{
			// The integer upper bound is exclusive, so every index from 0 to Length-1 can be
			// picked.
			int randomIndex = Random.Range (0, materials.Length);
			Material[] addMats = myRenderer.materials;
			addMats[0] = materials[randomIndex];
			// The edited array is assigned back so that the renderer uses it.
			myRenderer.materials = addMats;
		}
	}
}
