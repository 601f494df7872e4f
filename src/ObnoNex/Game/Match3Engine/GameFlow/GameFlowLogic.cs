using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.GameFlow
{
	/// <summary>
	/// Moments of a level at which the game runs actions registered with AddActionSpecified.
	/// </summary>
	public enum ActionMoments
	{
		AfterTheTilesAreOnTheBoard = 0,
		BeforeFreeFall = 1,
		LoseConditionReached = 2
	}

	/// <summary>
	/// The game's own flow on top of the engine logic: actions run at given moments (after the tiles
	/// are on the board, before the free fall, when the lose condition is reached), the ending state
	/// of a won level, the level music and the life the level costs once the player has moved.
	/// An action returns true when it is done at once; otherwise it reports later (for the lose
	/// condition, with FinishOneActionLoseConditionReached).
	/// </summary>
	public class GameFlowLogic : Match3Logic
	{
		public delegate bool GameFlowAction();

		private class SpecifiedAction
		{
			public GameFlowAction action;
			public int priority;
			public int sequence;
		}

		[Header("Game flow")]
		public EndingGameState endingGameState = new EndingGameState();
		public bool showLogs = false;

		private readonly Dictionary<ActionMoments, List<SpecifiedAction>> specifiedActions = new Dictionary<ActionMoments, List<SpecifiedAction>>();
		private readonly HashSet<ActionMoments> passedMoments = new HashSet<ActionMoments>();
		private int actionSequence;

		private readonly List<GameFlowAction> actionsLoseConditionReached = new List<GameFlowAction>();
		private int pendingLoseConditionActions;
		private bool isLoseConditionReached;

		private string stableBoardSpecialCase = string.Empty;
		private string musicKey = string.Empty;
		private string playingMusicKey = string.Empty;

		#region Properties
		/// <summary>
		/// True once the player has moved: leaving the level costs its life from then on.
		/// </summary>
		public bool LifeConsumed { get; private set; }

		/// <summary>
		/// Name of the special case of the stable-board priorities used by the level (empty for none).
		/// </summary>
		public string StableBoardSpecialCase
		{
			get { return stableBoardSpecialCase; }
			set { stableBoardSpecialCase = value ?? string.Empty; }
		}

		public string MusicKey
		{
			get { return musicKey; }
			set { musicKey = value ?? string.Empty; }
		}
		#endregion

		#region MonoBehaviour
		protected override void Awake()
		{
			base.Awake();
			fsm.AddFSMState(endingGameState);
			Match3TurnDirector.OnNewMove += HandleOnNewMove;
		}

		protected override void OnDestroy()
		{
			Match3TurnDirector.OnNewMove -= HandleOnNewMove;
			if (!string.IsNullOrEmpty(playingMusicKey))
			{
				AudioEventsBroadcaster.SendMusicEvent(playingMusicKey, MasterSoundManager.EventOption.STOP, null);
			}
			base.OnDestroy();
		}

		private void HandleOnNewMove(AbstractTile firstTile, AbstractTile secondTile)
		{
			LifeConsumed = true;
		}
		#endregion

		#region Actions
		/// <summary>
		/// Registers an action for a moment; lower priorities run first.
		/// </summary>
		public void AddActionSpecified(ActionMoments moment, GameFlowAction action, int priority = 0)
		{
			if (action == null)
			{
				return;
			}
			if (moment == ActionMoments.BeforeFreeFall)
			{
				endingGameState.AddActionBeforeFreeFall(action);
				return;
			}
			if (moment == ActionMoments.LoseConditionReached)
			{
				AddActionLoseConditionReached(action);
				return;
			}

			// A moment already passed runs the action at once.
			if (passedMoments.Contains(moment))
			{
				action();
				return;
			}

			List<SpecifiedAction> actions;
			if (!specifiedActions.TryGetValue(moment, out actions))
			{
				actions = new List<SpecifiedAction>();
				specifiedActions[moment] = actions;
			}
			actions.Add(new SpecifiedAction { action = action, priority = priority, sequence = actionSequence++ });
		}

		/// <summary>
		/// Runs the actions of a moment once, in priority order.
		/// </summary>
		private void RunSpecifiedActions(ActionMoments moment)
		{
			passedMoments.Add(moment);
			List<SpecifiedAction> actions;
			if (!specifiedActions.TryGetValue(moment, out actions) || actions.Count == 0)
			{
				return;
			}
			specifiedActions.Remove(moment);
			actions.Sort((a, b) => a.priority != b.priority ? a.priority.CompareTo(b.priority) : a.sequence.CompareTo(b.sequence));
			foreach (SpecifiedAction specified in actions)
			{
				ShowLog("ACTION " + moment);
				specified.action();
			}
		}

		/// <summary>
		/// Registers an action for the lose condition (a lose panel, an offer of extra moves).
		/// </summary>
		public void AddActionLoseConditionReached(GameFlowAction action)
		{
			if (action == null || actionsLoseConditionReached.Contains(action))
			{
				return;
			}
			actionsLoseConditionReached.Add(action);
			if (isLoseConditionReached)
			{
				// Registered while the condition is already reached: it runs now.
				pendingLoseConditionActions++;
				if (action())
				{
					FinishOneActionLoseConditionReached(false);
				}
			}
		}

		/// <summary>
		/// A lose action is over: solved (moves were added) the game goes on, otherwise the level
		/// is lost once every action is over.
		/// </summary>
		public void FinishOneActionLoseConditionReached(bool solved)
		{
			if (!isLoseConditionReached)
			{
				return;
			}
			if (solved)
			{
				ShowLog("LOSE CONDITION SOLVED");
				isLoseConditionReached = false;
				pendingLoseConditionActions = 0;
				actionsLoseConditionReached.Clear();
				SolveLoseCondition();
				return;
			}

			pendingLoseConditionActions = Mathf.Max(0, pendingLoseConditionActions - 1);
			if (pendingLoseConditionActions == 0)
			{
				ShowLog("LOSE GAME");
				isLoseConditionReached = false;
				actionsLoseConditionReached.Clear();
				LoseGame();
			}
		}

		protected internal override void HandleLoseConditionSolved()
		{
			if (isLoseConditionReached)
			{
				FinishOneActionLoseConditionReached(true);
			}
			else
			{
				base.HandleLoseConditionSolved();
			}
		}

		protected internal override IEnumerator LoseConditionReachedRoutine()
		{
			isLoseConditionReached = true;
			ShowLog("LOSE CONDITION REACHED");
			yield return base.LoseConditionReachedRoutine();

			List<GameFlowAction> actions = new List<GameFlowAction>(actionsLoseConditionReached);
			pendingLoseConditionActions = actions.Count;
			foreach (GameFlowAction action in actions)
			{
				if (!isLoseConditionReached)
				{
					yield break;
				}
				if (action())
				{
					FinishOneActionLoseConditionReached(false);
				}
			}

			if (!isLoseConditionReached || pendingLoseConditionActions > 0)
			{
				yield break;
			}

			// The player is offered to go on (the lose panels register their actions when they
			// show and finish them when they close); without a game UI the level is lost.
			bool hasUI = Singleton<SWGame>.IsInstanceValid && Singleton<SWGame>.Instance.UI != null && Singleton<WindowManager>.IsInstanceValid;
			if (hasUI)
			{
				ShowLosePanel();
			}
			else
			{
				isLoseConditionReached = false;
				LoseGame();
			}
		}

		/// <summary>
		/// Event levels show their lose popup; otherwise the extra moves the player owns are offered
		/// first, else the store's soft-lose offer (moves for gems; declining it opens the lose popup),
		/// else the out-of-moves lose popup shows.
		/// </summary>
		private void ShowLosePanel()
		{
			DordaTo dordaTo = Singleton<DordaTo>.IsInstanceValid ? Singleton<DordaTo>.Instance : null;
			WindowManager windowManager = Singleton<WindowManager>.Instance;
			if (dordaTo != null && dordaTo.eventsController != null && dordaTo.eventsController.InEvent)
			{
				windowManager.NavigateTo(WindowId.EventLosePopup, new WindowViewConfiguration(new List<object>()), NavigationActionPriority.ExecuteWhenReady);
				return;
			}
			if (dordaTo != null && dordaTo.itemController != null && dordaTo.itemController.GetConsumibleQuantiy(DordaTo.EXTRAMOVES_KEY) > 0)
			{
				windowManager.NavigateTo(WindowId.SoftLosePopupConsumable, new WindowViewConfiguration(new List<object>()), NavigationActionPriority.ExecuteWhenReady);
				return;
			}
			if (dordaTo != null && dordaTo.paymentsManager != null && dordaTo.configuration != null && dordaTo.configuration.store != null && dordaTo.configuration.store.DeviceConfig != null)
			{
				List<string> softLoseIds = dordaTo.configuration.store.GetVirtualPopUpIdsWithRoot(Singleton<SoftLoseController>.Instance.popUpIdRootToSearchInConfig);
				if (softLoseIds != null && softLoseIds.Count > 0)
				{
					dordaTo.paymentsManager.ShowSoftLoseVirtualStore();
					return;
				}
			}
			List<object> parameters = new List<object>();
			parameters.Add(Singleton<BlackBoard>.IsInstanceValid ? Singleton<BlackBoard>.Instance.Level : null);
			windowManager.NavigateTo(WindowId.LosePopup, new WindowViewConfiguration(WindowContext.Lose_OutOfMoves, parameters), NavigationActionPriority.ExecuteWhenReady);
		}
		#endregion

		#region Flow
		protected override void HandleLevelLoaded()
		{
			base.HandleLevelLoaded();
			LifeConsumed = false;
			if (Singleton<SWGame>.IsInstanceValid)
			{
				Singleton<SWGame>.Instance.layoutLoaded = true;
				// The HUD is laid out for the level's goals and its power-ups once the level is loaded.
				if (Singleton<SWGame>.Instance.UI != null)
				{
					Singleton<SWGame>.Instance.UI.InitComponent(GetLevelWinConditions());
				}
			}
		}

		/// <summary>
		/// The goals of the board played: those of a multiple goal one by one.
		/// </summary>
		private List<AbstractWinCondition> GetLevelWinConditions()
		{
			List<AbstractWinCondition> winConditions = new List<AbstractWinCondition>();
			AbstractWinCondition winCondition = ActiveBoard != null ? ActiveBoard.winCondition : null;
			MultipleWinConditions multiple = winCondition as MultipleWinConditions;
			if (multiple != null)
			{
				winConditions.AddRange(multiple.winConditionsList);
			}
			else if (winCondition != null)
			{
				winConditions.Add(winCondition);
			}
			return winConditions;
		}

		protected override IEnumerator BeforeStartGame()
		{
			RunSpecifiedActions(ActionMoments.AfterTheTilesAreOnTheBoard);
			yield return base.BeforeStartGame();
		}

		protected override void EnterWinState()
		{
			ShowLog("WIN");
			ChangeState(endingGameState, null);
		}

		/// <summary>
		/// From the ending state the free fall runs inside it, so the ending state hears its end.
		/// </summary>
		public override void ChangeStateToFreeFall(Hashtable parameters)
		{
			if (fsm.GetCurrentState() == endingGameState)
			{
				ShowLog("FREE FALL");
				SetInputAllowed(false);
				StartCoroutine(FreeFallRoutine());
				return;
			}
			base.ChangeStateToFreeFall(parameters);
		}
		#endregion

		#region Music
		/// <summary>
		/// Switches the music state to the level music named by MusicKey.
		/// </summary>
		public void ReproduceLevelMusicClip()
		{
			if (string.IsNullOrEmpty(musicKey))
			{
				return;
			}
			playingMusicKey = musicKey;
			AudioEventsBroadcaster.SendMusicEvent(musicKey, MasterSoundManager.EventOption.SWITCH, null);
		}
		#endregion

		public void ShowLog(string message)
		{
			if (showLogs)
			{
				Debug.Log("[GameFlowLogic] " + message);
			}
		}
	}
}
