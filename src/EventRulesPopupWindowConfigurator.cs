/*
 * When the rules popup is configured, instantiates the events controller's rules content prefab
 * under contentParent, or logs an error when the event bundle supplied none.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using UnityEngine;

public class EventRulesPopupWindowConfigurator : WindowViewConfigurator {

	public GameObject contentParent;

	protected internal override void StaticConfigure()
	{
		if(Singleton<DordaTo>.Instance.eventsController.eventRulesContent != null )
		{
			Singleton<StarWarsUtils>.Instance.InstantiateAndSetAsChild(Singleton<DordaTo>.Instance.eventsController.eventRulesContent, contentParent.transform);
		}
		else
		{
			Debug.LogError("There is no event rules content in event bundle.");
		}
	}

}
