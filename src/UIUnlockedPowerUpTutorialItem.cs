/*
 * A MonoBehaviour whose Start and Update are both empty.
 */
using ObnoNex.blackBoard;
using UnityEngine;

public class UIUnlockedPowerUpTutorialItem:MonoBehaviour
{
	void Start ()
	{

	}
	
	void Update () {
	
	}
}
