/*
 * Spawns the reward prefab on demand and runs its CollectTilesReward component with the sprite
 * name and level number set in the inspector, and a null second argument.
 */
using UnityEngine;

public class CollectTileRewardTest : MonoBehaviour 
{
	public GameObject collectTileMissionsRewardPrefab;	
	public int initNodelevelNumber = 4;
	public string missionTileSprite = "Mission_Tile_01";
	
	public void DoDoobering()
	{
		GameObject newObj = (GameObject)Instantiate(collectTileMissionsRewardPrefab);
		var component = newObj.GetComponent<CollectTilesReward>();
		component.Execute(missionTileSprite, null, initNodelevelNumber);
	}
}
