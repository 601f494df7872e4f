/*
 * Concrete sprite tile renderer whose initialization accepts any parameters and does nothing.
 */
using UnityEngine;

public class NormalRenderer : TileSpriteRenderer	
{
	public NormalRenderer()
	{

	}

	public override void Init(params object[] initParameters)
	{

	}
}
