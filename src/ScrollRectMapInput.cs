/*
 * Blocks map input while the player drags this scroll view, and gives it back when the drag ends
 * or the object is destroyed. Locking happens only if a MapController existed at Start.
 * mapInputLocked keeps every DisableInput call matched by at most one EnableInput, with this
 * component passed as the requester.
 */
using DG.Tweening;
using ElmeNex.Core.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollRectMapInput : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
	private bool ready       = false;
	private bool mapInputLocked = false;
	
	void Start()
	{
		if ( Singleton<ObnoNex.Maps.MapController>.IsInstanceValid )
		{
			ready = true;
		}
	}

	void OnDestroy()
	{
		if ( Singleton<ObnoNex.Maps.MapController>.IsInstanceValid )
		{
			UnlockMapInput();
		}
	}
	public void OnBeginDrag(PointerEventData data)
	{
		LockMapInput();
	}

	public void OnEndDrag(PointerEventData data)
	{
		UnlockMapInput();
	}

	public void OnPointerEnter ( PointerEventData eventData )
	{
		
	}

	public void OnPointerExit ( PointerEventData eventData )
	{
		
	}

	/*
	 * UTILS
	 */
	
	void LockMapInput()
	{
		if ( !ready || mapInputLocked ) return;
		Singleton<ObnoNex.Maps.MapController>.Instance.DisableInput(this);
		mapInputLocked = true;
	}

	void UnlockMapInput()
	{
		if ( !ready || !mapInputLocked ) return;
		Singleton<ObnoNex.Maps.MapController>.Instance.EnableInput(this);
		mapInputLocked = false;
	}
}
