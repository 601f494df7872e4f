/*
 * Base for launchers that play a combination effect at a board cell, choosing among four effect
 * prefabs by tile type.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

public abstract class AbstractCombinationLauncher : MonoBehaviour 
{
	[Header("Combination Prefab:")]
    public DestroyEffect combinedWithColorBomb;
	public DestroyEffect combinedWithCrystalBomb;
	public DestroyEffect combinedWithBomb;
	public DestroyEffect combinedWithDirectional;
	
	public abstract bool CombineAt(int row, int col);
}
