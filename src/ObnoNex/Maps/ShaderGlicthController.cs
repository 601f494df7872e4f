/*
 * Copies six inspector float values into every material of the skinned mesh renderer each frame,
 * so changes made at runtime show at once.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace ObnoNex.Maps { 

public class ShaderGlicthController : MonoBehaviour {
	[Header("References")]
	public SkinnedMeshRenderer skinnedMeshRenderer;
	Material[] materials;

	[Header("Settings")]
	public float multiplicador 		= 90.0f;
	public float velocity 			= 1.0f;
	public float fresnel 			= 3.2f;
	public float distance 			= 85.0f;
	public float fadeDistance 		= 177.0f;
	public float fallOff 			= 2.9f;

	void Reset() {
		if ( skinnedMeshRenderer == null ) {
			skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
		}
	}
	
	void Awake() {
		// Reading materials gives this renderer its own material instances, so the values set here
		// affect only this renderer; the renderer must be assigned before Awake.
		materials = skinnedMeshRenderer.materials;
	}

	void Update () {
		for ( int i = 0; i < materials.Length; i++ ) {
			materials[i].SetFloat( "_Multiplicador", multiplicador );
			materials[i].SetFloat( "_Velocity", velocity );
			materials[i].SetFloat( "_Fresnel", fresnel );
			materials[i].SetFloat( "_Distance", distance );
			materials[i].SetFloat( "_FadeDistance", fadeDistance );
			materials[i].SetFloat( "_FallOff", fallOff );
		}
	}
}

}
