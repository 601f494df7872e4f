using UnityEngine;

/// <summary>
/// The remaining-goal item to use when the level has goalNum goals.
/// </summary>
[System.Serializable]
public class RemainGoalPrefabByGoalNumConfig
{
	public int goalNum;
	public GameObject goalPrefab;
}
