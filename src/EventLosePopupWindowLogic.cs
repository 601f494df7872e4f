/*
 * Handles the two buttons of the popup shown when an event level is lost. Retry branches on the
 * game state machine: outside the pause state it offers more moves, and in the pause state it
 * dismisses the popup and resumes play. Exit resets event progression, stores a move to the droid
 * bay in exitAction and navigates back. The lives-store handler reacts only to the "MoreLives"
 * store closing, when it re-enables the buttons and clears pendingRetry.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;

public class EventLosePopupWindowLogic : ObnoNex.UI.Windows.GamePanelWindowLogic {

	void OnDestroy()
	{
		PaymentsManager.OnVirtualStoreClosed -= HandleVirtalStoreClosed_Lives;
	}

	public override void Retry()
	{
		base.Retry();

		// Any state other than the pause state takes the lose path, which closes this popup before
		// offering more moves.
		if(Singleton<Match3Manager>.Instance.logic.fsm.GetCurrentState() != Singleton<Match3Manager>.Instance.logic.pauseGameState)
		{
			Singleton<WindowManager>.Instance.ClosePopup(WindowId.EventLosePopup, NavigationActionPriority.ExecuteWhenReady);
			
			// With at least one owned ExtraMoves consumable, the consumable soft-lose popup opens
			// with an empty argument list; with none, the soft-lose virtual store is shown.
			var extraMovesAmount = Singleton<DordaTo>.Instance.itemController.GetConsumibleQuantiy("ExtraMoves");

			if(extraMovesAmount > 0)
			{
				System.Collections.Generic.List<object> args = new System.Collections.Generic.List<object>();
				var config = new WindowViewConfiguration(args);
				Singleton<WindowManager>.Instance.NavigateTo(WindowId.SoftLosePopupConsumable, config, NavigationActionPriority.ExecuteWhenReady);
			}
			else
			{
				Singleton<DordaTo>.Instance.paymentsManager.ShowSoftLoseVirtualStore();
			}
		}
		else
		{
			// In the pause state the state machine goes back to the state before pausing, and
			// touches are re-enabled only when a BradeVan instance exists.
			Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
			if(Singleton<Match3Manager>.Instance.logic != null)
			{
				Singleton<Match3Manager>.Instance.logic.fsm.RevertToPreviousState();
			}

			if(Singleton<BradeVan>.IsInstanceValid)
			{
				Singleton<BradeVan>.Instance.EnableTouches(true);
			}

		}
		
	}

	public override void Exit()
	{
		base.Exit();

		Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.cameFromGame = true;

		Singleton<SWGame>.Instance.Logic.FinishOneActionLoseConditionReached(false);

		Singleton<ObnoNex.AppManager.DordaTo>.Instance.eventsController.ResetEventProgressionByLose();

		// Left before the first move: the life taken when the level loaded is given back, as outside an event.
		if (!Singleton<SWGame>.Instance.Logic.LifeConsumed)
		{
			Singleton<DordaTo>.Instance.healthController.UndoConsumeLife();
		}

		// Assigned before Back is called, so the action is already set when navigation runs.
		exitAction = delegate 
		{ 
			Singleton<ObnoNex.Utils.StarWarsUtils>.Instance.GoToDroidBayFromGameOrEvent();
		};

		Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
	}

	void HandleVirtalStoreClosed_Lives (string popupId)
	{
		// Other store ids leave the subscription in place.
		if(popupId == "MoreLives")
		{
			PaymentsManager.OnVirtualStoreClosed -= HandleVirtalStoreClosed_Lives;
			EnableButtons();
			pendingRetry = false;
		}
	}

	protected override void WindowShown (Window window)
	{
		base.WindowShown (window);
		// Any other configurator type gives null here, and then no node animation plays.
		var eventConfigurator = Window.WindowViewConfigurator as EventLosePopupWindowConfigurator;
		if(eventConfigurator != null)
		{
			eventConfigurator.SetNodeAnimation();
		}
	}

}
