/*
 * Fades a tile's sprite in from transparent and turns on its child particle systems once the fade
 * ends. Awake caches the sprite renderer and its color, gathers the particles and, when an appear
 * effect is set, hides both; Start then fades at once, or through a coroutine when the active
 * board says tiles must wait. Without an appear effect, particles stay on and alpha is set to
 * full.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public abstract class TileSpriteRenderer : AbstractTileRenderer {
	
#region Public properties

	public SpriteRenderer spriteRenderer = null;
		public GameObject particlesObject = null;

	protected List<ParticleSystem> tileParticles = null;
#endregion

#region Private properties

	private Color color;
#endregion

	protected override void Reset () 
	{
		spriteRenderer = GetComponent<SpriteRenderer>();

		if (spriteRenderer != null)
		{
			color = spriteRenderer.color;
		}
	}

	protected TileSpriteRenderer () 
	{
	}

	protected override void Awake()
	{
		// Runs Reset so the renderer and color are cached at runtime too.
		Reset ();

		tileParticles = new List<ParticleSystem>();
		// Passing true also collects particle systems whose objects are already inactive.
		tileParticles.AddRange(GetComponentsInChildren<ParticleSystem>(true));

		// Raises maxAppearTime to this tile's appearTime when that is larger.
		if(appearTime > maxAppearTime)
			maxAppearTime = appearTime;

		if (hasAppearEffect)
		{
			foreach(var tileParticle in tileParticles)
				tileParticle.gameObject.SetActive(false);

			if (spriteRenderer != null)
			{
				spriteRenderer.color = new Color(color.r, color.g, color.b, 0);
			}
		}
		else
		{
			foreach(var tileParticle in tileParticles)
				tileParticle.gameObject.SetActive(true);
		}
	}
	
	protected override void Start()
	{
		base.Start();
		
		if (hasAppearEffect)
		{
			if (!Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.HasToWaitToDoAppearEffect)
			ExecuteAppearEffect();
			else
				DelayedExecuteAppearEffect();
				}
		else if (spriteRenderer != null)
		{
			spriteRenderer.color = new Color(color.r, color.g, color.b, 1);
		}
	}

	protected override void ExecuteAppearEffect()
	{
		if (spriteRenderer != null)
		{
			spriteRenderer.DOFade (1, appearTime).OnComplete(() =>
			{
				foreach(var tileParticle in tileParticles)
					tileParticle.gameObject.SetActive(true);
			});
		}
	}

	protected override void DelayedExecuteAppearEffect()
	{
		StartCoroutine(WaitToExecuteTheAppearEffect());
	}

	public IEnumerator WaitToExecuteTheAppearEffect()
	{
		while (Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.HasToWaitToDoAppearEffect)
			{
			yield return null;
		}
		
		// The float Random.Range picks a delay from 0 to the board's maximum, staggering tiles.
		yield return new WaitForSeconds(Random.Range(0, Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.maxTimeDelayedForTilesToAppear));
		
		ExecuteAppearEffect();
	}
}
