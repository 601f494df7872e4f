/*
 * Builds a single-state menu FSM for the age gate once DordaTo is ready, either at once in Awake
 * or later through the OnDordaToReady event. It then activates the BlackBoard and shows the
 * AgeConfirmMain window. On destroy it drops the event handler and unloads the "agegate" bundle.
 */
using ElmeNex.Core.Utils;
using ElmeNex.StatesMachine;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using System;
using UnityEngine;

public class AgeGateFSM : Singleton<AgeGateFSM>
{
	[Header("FSM")]
	public MenuState menuState;
	public FSM fsm;

	private void Awake()
	{
		// Setup runs immediately only if DordaTo is both valid and ready.
		if (Singleton<DordaTo>.IsInstanceValid && DordaTo.isReady)
		{
			InitComponent();
		}
		else
		{
			// Subscribe before calling InitDordaTo so a ready event raised during that call
			// still reaches this object.
			DordaTo.OnDordaToReady += HandleOnDordaToReady;
			Singleton<DordaTo>.Instance.InitDordaTo();
		}
	}

	private void InitComponent()
	{
		fsm = FSM.CreateFSM(this);
		fsm.fsmName = "Age Gate FSM";
		fsm.AddFSMState(menuState);

		Singleton<BlackBoard>.Instance.gameObject.SetActive(true);

		// The first use initializes WindowManager on the age confirm window; later uses navigate
		// there instead.
		if (!WindowManager.Instance.Initialized)
			WindowManager.Instance.Init(WindowId.AgeConfirmMain);
		else
			WindowManager.Instance.NavigateTo(WindowId.AgeConfirmMain, null, NavigationActionPriority.ExecuteIfReady);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Unsubscribing keeps a later ready event from reaching this destroyed object.
		DordaTo.OnDordaToReady -= HandleOnDordaToReady;

		// Unload the agegate bundle.
		AssetBundles.AssetBundleDownloadManager.UnloadAssetBundle("agegate");
	}

	private void HandleOnDordaToReady()
	{
		InitComponent();
	}

	public void ChangeStateToMenu(System.Collections.Hashtable hashtable)
	{
		// fsm is assigned only in InitComponent, so this needs that setup to have run first.
		fsm.ChangeState(this.menuState, hashtable);
	}

	[Serializable]
	public class MenuState : FSM.FSMState
	{
		public override void Init()
		{
			base.Init();
		}

		public override void Enter(System.Collections.Hashtable _parameters)
		{
			base.Enter(_parameters);
		}
	}
}
