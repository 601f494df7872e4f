/*
 * When the try-again popup is configured, instantiates the events controller's try-again content
 * prefab under contentParent, or logs an error when the event bundle supplied none.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using UnityEngine;

public class EventTryAgainPopupWindowConfigurator : WindowViewConfigurator {

	public GameObject contentParent;

	protected internal override void StaticConfigure()
	{
		if(Singleton<DordaTo>.Instance.eventsController.eventTryAgainContent != null )
		{
			Singleton<StarWarsUtils>.Instance.InstantiateAndSetAsChild(Singleton<DordaTo>.Instance.eventsController.eventTryAgainContent, contentParent.transform);
		}
		else
		{
			Debug.LogError("There is no event try again content in event bundle.");
		}
	}

}
