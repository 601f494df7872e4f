using System;
using UnityEngine;

/// <summary>
/// A piece covered by layers (sand, stone…): each hit removes one layer; the piece is cleared when
/// none are left. OnLayeredBoardPieceHit is raised for every hit that removes a layer.
/// </summary>
public class LayeredBoardPiece : Match3BoardPiece
{
	public static event Action<AbstractBoardPiece> OnLayeredBoardPieceHit;

	[Header("Layers")]
	[SerializeField]
	protected int numLayers = 1;

	private int initialNumLayers = -1;

	public int NumLayers
	{
		get { return numLayers; }
	}

	/// <summary>
	/// The layers the piece started the level with.
	/// </summary>
	public int InitialNumLayers
	{
		get { return initialNumLayers < 0 ? numLayers : initialNumLayers; }
	}

	public override void InitComponent(AbstractBoardRenderer _boardRenderer)
	{
		if (initialNumLayers < 0)
		{
			initialNumLayers = numLayers;
		}
		base.InitComponent(_boardRenderer);
		UpdateGraphics();
	}

	public override void HitPiece()
	{
		base.HitPiece();
		if (numLayers > 0)
		{
			SetLayers(numLayers - 1);
		}
	}

	public override bool HasLayers()
	{
		return numLayers > 0;
	}

	public override int GetLayersLeft()
	{
		return numLayers;
	}

	/// <summary>
	/// Removes every layer at once.
	/// </summary>
	public void ForceDestroy()
	{
		if (numLayers > 0)
		{
			SetLayers(0);
		}
	}

	/// <summary>
	/// Sets the layers left (never below zero); losing layers counts as a hit.
	/// </summary>
	public void ManualSetLayers(int layers)
	{
		SetLayers(Mathf.Max(0, layers));
	}

	private void SetLayers(int layers)
	{
		int previous = numLayers;
		numLayers = layers;
		UpdateGraphics();
		if (layers < previous && OnLayeredBoardPieceHit != null)
		{
			OnLayeredBoardPieceHit(this);
		}
	}

	/// <summary>
	/// Shows the layers left on the piece renderer.
	/// </summary>
	protected virtual void UpdateGraphics()
	{
		if (pieceRenderer != null)
		{
			pieceRenderer.UpdateLayers(numLayers, InitialNumLayers);
		}
	}
}
