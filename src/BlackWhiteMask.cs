/*
 * Renders a mask camera into a render texture and gives a renderer a material copy whose alpha
 * texture is that render texture. PlayEffect runs Clean, then picks or creates the texture, builds
 * the material and applies both; each step uses the appliedRenderTexture or generatedMaterial that
 * the previous one set. The first Apply remembers the renderer's shared material for
 * RestoreToOriginal. Start, OnEnable and OnDisable act according to their flags, and OnDestroy
 * runs Clean.
 */
using UnityEngine;

public class BlackWhiteMask : MonoBehaviour {
	private const string SHADER_NAME_TRANSPARENT_ALPHA   = "Unlit/UnlitTransparentSeparatedAlpha";
	private const string MATERIAL_PARAM_ALPHA_TEXTURE = "_Alpha";
	private const string MATERIAL_PARAM_MAIN_TEXTURE = "_MainTex";

	private const int RENDER_TEXTURE_DEPTH = 16;

	[Header("Base references")]
	public Camera cameraMask;
	public Renderer rendererToApplyMask;
	public RenderTexture preconfiguredRenderTexture;

	private Material originalRendererMaterial;
	private Material generatedMaterial;
	private RenderTexture appliedRenderTexture;
	/// <summary>
	/// Only this texture is destroyed by Clean, not a preconfigured one held in
	/// appliedRenderTexture.
	/// </summary>
	private RenderTexture generatedMaskRenderTexture;

	[Header("Render Texture generation")]
	public RenderTextureGenerationMode renderTextureGenerationMode = RenderTextureGenerationMode.FROM_RENDERER;
	public int renderTexturePixelsSizeX = 256;
	public int renderTexturePixelsSizeY = 256;

	[Header("Misc")]
	public bool playOnStart = true;
	public bool restoreOnDisable = true;
	public bool playOnEnable = true;

	protected virtual void Start() {
		if (playOnStart) {
			PlayEffect();
		}
	}

	private void OnDestroy() {
		Clean();
	}

	private void OnDisable() {
		if (restoreOnDisable) {
			RestoreToOriginal();
		}
	}

	private void OnEnable() {
		if (playOnEnable) {
			PlayEffect();
		}
	}

	/// <summary>
	/// Clean frees the previous play's generated objects before new ones replace them.
	/// </summary>
	public virtual void PlayEffect() {
		Clean();
		GenerateRenderTexture();
		GenerateAppliedMaterial();
		Apply();
	}

	public void RestoreToOriginal() {
		rendererToApplyMask.sharedMaterial = originalRendererMaterial;
	}

	private void Clean() {
		if (generatedMaterial != null) {
			Destroy(generatedMaterial);
		}

		if (generatedMaskRenderTexture != null) {
			Destroy(generatedMaskRenderTexture);
		}
	}

	/// <summary>
	/// A null reference returns early and leaves appliedRenderTexture as it was.
	/// </summary>
	private void GenerateRenderTexture() {
		switch (renderTextureGenerationMode) {
			case RenderTextureGenerationMode.PRECONFIGURED:
				if (preconfiguredRenderTexture == null) {
					LogError("Wrong configuration. preconfiguredRenderTexture is null");
					return;
				}

				appliedRenderTexture = preconfiguredRenderTexture;
				break;
			case RenderTextureGenerationMode.FIXED_SIZE:
				appliedRenderTexture = GenerateRenderTexture(renderTexturePixelsSizeX, renderTexturePixelsSizeY);
				break;
			case RenderTextureGenerationMode.FROM_RENDERER:
				if (rendererToApplyMask == null) {
					LogError("Wrong configuration. rendererToApplyMask is null");
					return;
				}

				appliedRenderTexture = GenerateRenderTextureFromRenderer(rendererToApplyMask);
				break;
		}
	}

	/// <summary>
	/// Width follows renderTexturePixelsSizeX and height follows the renderer's x/y scale ratio.
	/// Example: width 256 and ratio 3 give sizeY = round(85.33) = 85, then sizeX = round(255) =
	/// 255.
	/// </summary>
	private RenderTexture GenerateRenderTextureFromRenderer(Renderer renderer) {
		var rendererTransform = renderer.transform;
		var ratio = rendererTransform.localScale.x / rendererTransform.localScale.y;
		var sizeY = (int)Mathf.Round (renderTexturePixelsSizeX / ratio);
		var sizeX = (int)Mathf.Round (sizeY * ratio);

		return GenerateRenderTexture(sizeX, sizeY);
	}

	private void GenerateAppliedMaterial() {
		if (rendererToApplyMask == null) {
			LogError("Wrong configuration. rendererToApplyMask is null");
			return;
		}

		if (rendererToApplyMask == null) {
			LogError("Wrong configuration. cameraMaskRenderTexture is null");
			return;
		}

		if (appliedRenderTexture == null) {
			LogError("Wrong configuration. appliedRenderTexture is null");
			return;
		}

		// Shader and texture changes go to this new copy, not to the renderer's material.
		generatedMaterial = new Material(rendererToApplyMask.material);
		generatedMaterial.shader = Shader.Find(SHADER_NAME_TRANSPARENT_ALPHA);

		generatedMaterial.SetTexture(MATERIAL_PARAM_ALPHA_TEXTURE, appliedRenderTexture);
	}

	private void Apply() {
		if (cameraMask == null || rendererToApplyMask == null) {
			LogError("Wrong configuration. cameraMask or rendererToApplyMask is null");
			return;
		}

		// Set only once, because on later plays the renderer already holds a generated material,
		// which must not become the original.
		if (originalRendererMaterial == null) {
			originalRendererMaterial = rendererToApplyMask.sharedMaterial;
		}

		cameraMask.targetTexture = appliedRenderTexture;
		rendererToApplyMask.sharedMaterial = generatedMaterial;
	}

	/// <summary>
	/// Prefixes the runtime type name, so subclasses log under their own name.
	/// </summary>
	protected void LogError(string message) {
		Debug.LogError("[" + GetType().Name + "] " + message);
	}

	private RenderTexture GenerateRenderTexture(int sizeX, int sizeY) {
		// Kept in generatedMaskRenderTexture so the next Clean destroys it.
		generatedMaskRenderTexture = new RenderTexture(sizeX, sizeY, RENDER_TEXTURE_DEPTH, RenderTextureFormat.Default);

		return generatedMaskRenderTexture;
	}
}
