/*
 * Abstract mesh-based tile renderer whose lifecycle overrides and appear-effect hooks all have
 * empty bodies, so it adds no behaviour of its own.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

public abstract class TileMeshRenderer : AbstractTileRenderer {

#region Public properties
	public Renderer myRenderer;
#endregion

#region Protected properties
	bool isGameStarted = false;
	float timeToFade = 0;
	float timeCounter = 0;
	
	Material material;
#endregion

	protected override void Reset () {

	}

	protected TileMeshRenderer ()
	{
	}

	/// <summary>
	/// Does not call base.Start, so the base start logic never runs here.
	/// </summary>
	protected override void Start () {

	}
	protected override void Awake()
	{

	}
	
	protected override void ExecuteAppearEffect()
	{
	}
	
	protected override void DelayedExecuteAppearEffect()
	{
	}
}
