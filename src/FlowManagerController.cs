/*
 * Holds two FlowManager references, one for the map and one for events; InitComponent is empty.
 */
using UnityEngine;


	public class FlowManagerController : MonoBehaviour 
	{

		public FlowManager mapFlowManager;
		public FlowManager eventFlowManager;

		public void InitComponent()
		{

		}
	}
