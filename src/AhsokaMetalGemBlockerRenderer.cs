using UnityEngine;
using ElmeNex.Core.Utils;

/// <summary>Ahsoka's version of MetalGemRender with different blow up effect</summary>
public class AhsokaMetalGemBlockerRenderer : MetalGemBlockerRenderer
{
	/// <summary>
	/// Uses the particle for the current layer count, parented to fxPool and turned 180 degrees on
	/// Y; it is removed after 3 s.
	/// </summary>
	protected override void InstantiateEffect()
	{
		
		GameObject tmp;
		tmp = Instantiate(multiParticleBreak[layers]) as GameObject;
		//custom FX PARENT
		tmp.transform.parent = Singleton<Match3Manager>.Instance.fxPool;
		
		tmp.transform.position = this.transform.position;
		
		tmp.transform.localScale = this.transform.localScale;
		
		tmp.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		tmp.SetActive(true);

		Destroy(tmp, 3.0f);
	}
}
