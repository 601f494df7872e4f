/*
 * Each frame writes intensity into _Intensity on one material slot and reapplies the colour
 * captured at Start, with alpha set to intensity clamped to 0–1, so 1.5 gives alpha 1 and -0.5
 * gives alpha 0.
 */
using UnityEngine;

public class EngineController : MonoBehaviour {

	public Renderer meshRenderer;
	[Range(-2, 2)]
	public float intensity;
	private Color startColor;
	public int materialIndex = 1;

	private void Reset()
	{
		meshRenderer = GetComponent<MeshRenderer>();
	}

	void Start () 
	{
		startColor = meshRenderer.materials[materialIndex].GetColor("_Color");
	}

	void Update()
	{
		if(meshRenderer == null)
		{
			return;
		}
		if(meshRenderer.materials == null)
		{
			return;
		}
		if(meshRenderer.materials.Length <= 0)
		{
			return;
		}
		
		meshRenderer.materials[materialIndex].SetFloat("_Intensity", intensity);
		meshRenderer.materials[materialIndex].SetColor("_Color", new Color(startColor.r, startColor.g, startColor.b, Mathf.Clamp01(intensity)));
    }
}
