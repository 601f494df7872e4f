using ElmeNex.Core.Utils;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Renderers
{
	/// <summary>
	/// Renderer of a pipe tile: the pipe sprite, and its break effect when the pipe is destroyed.
	/// </summary>
	public class PipeRenderer : TileSpriteRenderer
	{
		public GameObject destroyEffectPrefab;
		public float destroyEffectLifeTime = 2f;

		private bool destroyed;

		public override void Init(params object[] initParameters)
		{
			if (initParameters != null && initParameters.Length > 0 && initParameters[0] is AbstractTile)
			{
				ownerTile = initParameters[0] as AbstractTile;
			}
			destroyed = false;
		}

		/// <summary>
		/// Plays the break effect (under the board's effects) and hides the pipe.
		/// </summary>
		public void DoDestroyEffect()
		{
			if (destroyed)
			{
				return;
			}
			destroyed = true;

			if (destroyEffectPrefab != null)
			{
				GameObject effect = Instantiate(destroyEffectPrefab);
				if (Singleton<Match3Manager>.IsInstanceValid && Match3Manager.Instance.fxPool != null)
				{
					effect.transform.SetParent(Match3Manager.Instance.fxPool, true);
				}
				effect.transform.position = transform.position;
				effect.SetActive(true);
				Destroy(effect, destroyEffectLifeTime);
			}
			if (spriteRenderer != null)
			{
				spriteRenderer.enabled = false;
			}
		}
	}
}
