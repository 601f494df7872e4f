using System;
using UnityEngine;

/// <summary>
/// Builds and lays out the pieces of one board. OnBoardFinishedSetup is raised once every piece,
/// tile and board controller of the board is initialised.
/// </summary>
public abstract class AbstractBoardRenderer : MonoBehaviour
{
	public static event Action<AbstractBoardRenderer> OnBoardFinishedSetup;

	protected Board board;
	protected bool isSetupFinished;

	protected void RaiseOnBoardFinishedSetup()
	{
		isSetupFinished = true;
		if (OnBoardFinishedSetup != null)
		{
			OnBoardFinishedSetup(this);
		}
	}
}
