/*
 * Holds the anchor transforms of a character model and, in InitComponent, hands its own parent to
 * AbsoluteParentPosition.
 */
using UnityEngine;

public class RootInformation : MonoBehaviour
{
	public AbsoluteParentPosition absoluteParentPosition;
	public Transform uiTransform;
	public Transform characterTransform;
	public Transform spawnTransform;

	public void InitComponent()
	{
		if(absoluteParentPosition != null)
		{
			absoluteParentPosition.SetParent (transform.parent);
		}
	}
	public Transform GetUITransform()
	{
		return uiTransform;
	}

	public Transform GetCharacterTransform()
	{
		return characterTransform;
	}

	public Transform GetSpawnTransform()
	{
		return spawnTransform;
	}
}
