/*
 * Keeps a layer count that Init sets, hits lower, regeneration raises and SilentChangeOfLayers
 * replaces; after every change UpdateSprite shows the matching sprite or hides the renderer at
 * zero, and only hits spawn a timed break effect.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Metal-gem blocker: one sprite per layer left (layerSprites[layers - 1]); each hit removes a layer
/// and plays the break particle of the layers left (multiParticleBreak[layers]).
/// </summary>
public class MetalGemBlockerRenderer : AbstractBlockerRenderer
{
	public Sprite[] layerSprites;
	public GameObject[] multiParticleBreak;
	public float effectLifeTime = 3f;

	protected int layers;

	/// <summary>
	/// Parameters: [0] layers, [1] owner tile (optional).
	/// </summary>
	public override void Init(params object[] initParameters)
	{
		if (initParameters != null && initParameters.Length > 0 && initParameters[0] is int)
		{
			layers = (int)initParameters[0];
		}
		if (initParameters != null && initParameters.Length > 1 && initParameters[1] is AbstractTile)
		{
			ownerTile = initParameters[1] as AbstractTile;
		}
		UpdateSprite();
	}

	public override void HitBlocker()
	{
		// The effect is picked after the decrement, so hitting 3 layers leaves 2 and plays
		// multiParticleBreak[2]; at 0 it stays 0 and plays index 0 again.
		layers = Mathf.Max(0, layers - 1);
		InstantiateEffect();
		UpdateSprite();
	}

	public override void RegenBlocker()
	{
		// Not capped: past the end of layerSprites the current sprite just stays.
		layers++;
		UpdateSprite();
	}

	public override void SilentChangeOfLayers(int newLayers)
	{
		layers = Mathf.Max(0, newLayers);
		UpdateSprite();
	}

	protected virtual void InstantiateEffect()
	{
		if (multiParticleBreak == null || layers >= multiParticleBreak.Length || multiParticleBreak[layers] == null)
		{
			return;
		}
		GameObject effect = Instantiate(multiParticleBreak[layers]);
		// Without the manager's fx pool the effect stays at the scene root.
		if (Singleton<Match3Manager>.IsInstanceValid && Match3Manager.Instance.fxPool != null)
		{
			effect.transform.SetParent(Match3Manager.Instance.fxPool, true);
		}
		effect.transform.position = transform.position;
		effect.SetActive(true);
		Destroy(effect, effectLifeTime);
	}

	protected void UpdateSprite()
	{
		if (spriteRenderer == null)
		{
			return;
		}
		// The sprite is left as it was when hidden; it is swapped only when layers is above 0.
		spriteRenderer.enabled = layers > 0;
		if (layers > 0 && layerSprites != null && layers - 1 < layerSprites.Length && layerSprites[layers - 1] != null)
		{
			spriteRenderer.sprite = layerSprites[layers - 1];
		}
	}
}
