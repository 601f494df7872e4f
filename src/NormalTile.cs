/*
 * Tile that, after base initialization, hands itself to its sprite renderer's initialization.
 */
using ElmeNex.Core.Utils;
using UnityEngine;


public class NormalTile : AbstractTile
{
	
	private string originalEditorModeIconName = string.Empty;
	
	
	
	#region monoBehaviour calls

	public NormalTile()
	{
		
	}

	// Use this for initialization
	public override void InitComponent()
	{
		base.InitComponent();
		
		TileSpriteRenderer tileRendererComponent=tileGraphicController.GetRendererComponent() as TileSpriteRenderer;
		// The as cast yields null for non-sprite renderers, so those skip Init.
		if (tileRendererComponent!=null) tileRendererComponent.Init(this);
	}
	
	#endregion


	
}
