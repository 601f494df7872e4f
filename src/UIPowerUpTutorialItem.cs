/*
 * A hand tutorial for a power-up slot in the match UI. PlayTutorial enables either all power-ups
 * or only the chosen one. Depending on useMode, it then makes that power-up free for the level or
 * sets its charge count. It then waits for the game UI panel event before running the base hand
 * tutorial. The panel flag is set by a handler added in Awake, so a panel shown before
 * PlayTutorial still counts. powerUp is 1-based; powerUpIndex is the 0-based slot used for all UI
 * lookups.
 */
using ElmeNex.Core.Utils;
using ObnoNex.PowerUps.Abstract;
using System.Collections;
using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;

public class UIPowerUpTutorialItem : UIHandTutorialItem
{
    public int powerUp;
    public bool activateAllPowerUps = true;
    public TutorialPowerUpUseMode useMode = TutorialPowerUpUseMode.INFINITE;
    public int powerUpQuantity = 1;

    bool showingBottomPanel;
    int powerUpIndex;

    override protected void Awake()
    {
        base.Awake();

        // Example: powerUp 2 gives slot index 1.
        powerUpIndex = powerUp - 1;
        // Overrides the inspector value, so this popup never lets the player close it.
        allowUserToClose = false;
        ObnoNex.UI.GameUiController.OnGameUIPanelShowed += HandleOnBottomPanelShowed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        ObnoNex.UI.GameUiController.OnGameUIPanelShowed -= HandleOnBottomPanelShowed;
    }
    
    public override void PlayTutorial()
    {
		if (activateAllPowerUps)
		{
            TutorialGameUIController.Instance.ActivateAllPowerUps();
		}
		else
		{
			TutorialGameUIController.Instance.ActivatePowerUp(powerUpIndex);
		}

		// Any mode other than INFINITE or SET_QUANTITY leaves the power-up's charges unchanged.
		switch (useMode)
		{
            case TutorialPowerUpUseMode.INFINITE:
            {
                PowerUpWontUseChargesThisLevel();
                break;
            }
            case TutorialPowerUpUseMode.SET_QUANTITY:
            {
				SetPowerUpQuantity();
                break;
            }
            default:
            {
                break;
            }
		}		
		
        StartCoroutine(LogicChain());
    }

    override protected Vector3 GetTargetViewportPosition()
    {
        Vector3 targetViewportWorldPosition = Vector3.zero;

        // Calculate viewport position
        Camera uiCamera = SWGame.Instance.UI.uiCamera;
        var powerUpView = SWGame.Instance.UI.GetPowerUpGameObject(powerUpIndex);
        if (powerUpView == null)
        {
            return targetViewportWorldPosition;
        }
        targetViewportWorldPosition = uiCamera.WorldToViewportPoint(powerUpView.transform.position);

        return targetViewportWorldPosition;
    }

    IEnumerator LogicChain()
    {
        // Polled once per frame; if the panel event never fires, the hand tutorial never starts.
        while (!showingBottomPanel) {yield return null;}

        base.PlayTutorial();
    }

    private void PowerUpWontUseChargesThisLevel()
	{
		// Requires the slot to exist and carry a CommonPowerUp; this path does not check for null.
		var commonPowerUp = SWGame.Instance.UI.GetPowerUpGameObject(powerUpIndex).GetComponent<CommonPowerUp>();
		commonPowerUp.ActivateInfiniteMode();
		// Infinite mode passes -1 as the glow count, while SetPowerUpQuantity passes the real
		// quantity.
		SWGame.Instance.UI.PlayPowerUpGlowAnimation(powerUpIndex, -1);
	}

	private void SetPowerUpQuantity()
	{
		var commonPowerUp = SWGame.Instance.UI.GetPowerUpGameObject(powerUpIndex).GetComponent<CommonPowerUp>();
		commonPowerUp.SetQuantity(powerUpQuantity);
		SWGame.Instance.UI.PlayPowerUpGlowAnimation(powerUpIndex, powerUpQuantity);
	}
    
    void HandleOnBottomPanelShowed ()
    {
        showingBottomPanel = true;
    }
}
