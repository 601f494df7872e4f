/*
 * Sets float shader properties on the materials of child renderers, grouped by a context string.
 * Configure applies every entry whose context matches exactly, and Start does this for
 * autoConfigureContext when autoConfigure is set.
 */
using UnityEngine;

public class MaterialConfigurator : MonoBehaviour
{	
	[System.Serializable]
	public struct MaterialProperty
	{
		public string context;
		public string property;
		public float value;
	}

	public MaterialProperty[] materialProperties;
	public bool autoConfigure;
	public string autoConfigureContext;

	void Start ()
	{	
		if (autoConfigure)
		{
			Configure (autoConfigureContext);
		}
	}

	public void Configure (string _context)
	{
		foreach (MaterialProperty p in materialProperties)
		{
			if (p.context == _context)
			{
				ConfigMaterial (p);
			}
		}
	}

	protected void ConfigMaterial (MaterialProperty p)
	{
		// Renderers are fetched again for each matching entry, and inactive children are not
		// included.
		Renderer[] renderers = GetComponentsInChildren<Renderer> ();
		
		foreach (Renderer r in renderers)
		{
			foreach (Material m in r.materials)
			{
				m.SetFloat (p.property, p.value);
			}
		}
	}
}
