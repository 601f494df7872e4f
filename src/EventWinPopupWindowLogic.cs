/*
 * Drives the event win popup. Before it shows, a coroutine counts the score label up to the final
 * score with a repeating count sound, the level-complete title is set and confetti is spawned.
 * Once shown, it loops the collect button, plays the configurator's node animation and raises
 * OnWinPopupShowed. Hiding or destroying the window stops the count. Exit stores a droid bay move
 * unless the game has a custom exit, goes back, and raises OnWinCustom and OnWinExit.
 */
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;


public class EventWinPopupWindowLogic : ObnoNex.UI.Windows.GamePanelWindowLogic
{

	#region Constants

	public const string NORMAL_PANEL_ID = "NORMAL_PANEL";

	public const string MISSION_PANEL_ID = "MISSION_PANEL";

	#endregion

	#region Events
	
	public static event System.Action OnWinPopupShowed;
	
	#endregion
	
	#region References

	[Header("References")]

	[SerializeField]
	private LocalizeNonRomanicSelector levelCompleteLabel;
    
	[SerializeField]
	private Text scoreCounter;

	[SerializeField]
	private Animator buttonCollectAnimator;

	[SerializeField]
	private GameObject confetiPrefab;

	[SerializeField]
	private Transform confetiPosition;
	#endregion

	#region Rewards Config
	[SerializeField]
	[Header("Rewards Config")]
	private string noRewardStringText = "winpopup_no_rewards";

	[SerializeField]
	protected string myCountAudioEvent = "UI_Counting";
	#endregion

	private bool hasMission;

	/// <summary>
	/// Value the counter currently displays, carried across frames of IncrementScoreLabel.
	/// </summary>
	private int auxScore;
	/// <summary>
	/// Loop flag for the count, cleared once the displayed value reaches the final score.
	/// </summary>
	private bool incrementing;

	#region Events
	
	public static event System.Action OnWinExit;
	public static event System.Action OnWinCustom;

	#endregion


	#region MonoBehaviour

	protected void OnDestroy()
	{
		// Stops the score count if the window is destroyed while it is still running.
		StopAllCoroutines();
	}

	#endregion
	
	#region Logic
	protected void Initialize()
	{
		StartCoroutine(IncrementScoreLabel(Singleton<Match3Manager>.Instance.scoreSystem.Score));
		// The title number is LevelNumber plus LevelNumberToStart, inserted into the localized
		// "game_level_complete" format.
		levelCompleteLabel.text = string.Format(DordaTo.Instance.localization.Get("game_level_complete"), (ObnoNex.blackBoard.BlackBoard.Instance.LevelNumber + ObnoNex.blackBoard.BlackBoard.Instance.LevelNumberToStart).ToString());
		SpawnConfeti();
	}

	void SpawnConfeti()
	{
		// Confetti is parented under the match-3 fx pool and placed at the world position of
		// confetiPosition.
		GameObject conf = Instantiate(confetiPrefab);
		conf.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
		conf.transform.position = confetiPosition.position;
	}
	
	IEnumerator IncrementScoreLabel(int score)
	{
		incrementing = true;

		SWGame.Instance.UI.audioLibrary.StartRepetitiveSound(myCountAudioEvent);
		
		// Each frame adds half the final score times deltaTime, rounded up, so the count takes
		// about two seconds whatever the score. For example, a score of 1000 at 60 fps adds
		// ceil(8.33) = 9 per frame. The clamp stops at the score; with a score of 0 the loop ends
		// after one frame.
		while (incrementing)
		{
			SetScoreLabel(auxScore);
			yield return null;
			
			auxScore = Mathf.Clamp(auxScore + Mathf.CeilToInt((Singleton<Match3Manager>.Instance.scoreSystem.Score * Time.deltaTime) * 0.5f),  0, Singleton<Match3Manager>.Instance.scoreSystem.Score);
			
			if(auxScore >= Singleton<Match3Manager>.Instance.scoreSystem.Score)
				incrementing = false;
		}

		// Writes the exact final score and stops the sound started at the top of the coroutine.
		SetScoreLabel(Singleton<Match3Manager>.Instance.scoreSystem.Score);
		SWGame.Instance.UI.audioLibrary.StopRepetitiveSound(myCountAudioEvent);
	}
	
	private void SetScoreLabel(int score)
	{
	    scoreCounter.text = DordaTo.Instance.localization.GetNumberFormatted(score);
	}

	public override void Retry()
	{
		base.Retry();
		
		// Goes back only if pendingRetry is still set after the base Retry.
		if(pendingRetry)
		{
			Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
		}
	}

	public override void Exit()
	{
        base.Exit();

        // A custom exit replaces the droid bay move, and listeners to OnWinCustom handle it
        // instead.
        exitAction = delegate 
		{
			if(!SWGame.Instance.haveCustomExit)
				Singleton<ObnoNex.Utils.StarWarsUtils>.Instance.GoToDroidBayFromGameOrEvent();
		};
		
		Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
		
		// OnWinCustom fires only with a custom exit. OnWinExit fires on every exit, after Back has
		// been requested.
		if(SWGame.Instance.haveCustomExit)
		{
			if(OnWinCustom != null)
				OnWinCustom();
		}
			
		
		if(OnWinExit != null)
		{
			OnWinExit();
		}
	}

	protected override void WindowPreShow(Window window, bool forward)
	{
		// Runs before the base pre-show, so the title, count and confetti are set up as the window
		// appears.
		Initialize();
		base.WindowPreShow(window, forward);
	}

	protected override void WindowPreHide(Window window, bool forward)
	{
		base.WindowPreHide(window, forward);
		// Stopping the coroutine skips its own StopRepetitiveSound call, so the sound is stopped
		// explicitly on the next line.
		StopAllCoroutines();
		Singleton<SWGame>.Instance.UI.audioLibrary.StopRepetitiveSound(myCountAudioEvent);
	}


    protected override void WindowShown(Window window)
    {
        if (buttonCollectAnimator != null)
        {
            this.buttonCollectAnimator.SetTrigger("Loop");
        }

		// The node animation plays only after the window is shown, so the player sees it.
		var eventConfiguration = Window.WindowViewConfigurator as EventWinPopupWindowConfigurator;
		if(eventConfiguration != null)
		{
			eventConfiguration.SetNodeAnimation();
		}
		
		base.WindowShown(window);
		
		if (OnWinPopupShowed != null)
		{
			OnWinPopupShowed();
		}
    }

	#endregion

}
