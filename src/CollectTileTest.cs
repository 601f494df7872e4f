/*
 * A component whose Collect method is empty and does nothing.
 */
using UnityEngine;
 
public class CollectTileTest : MonoBehaviour 
{
	public void Collect()
	{
	}
}
