/*
 * A flow step that, once the chapter's next heroic gate is locked, directly follows the next level
 * and is affordable with current soft coins, waits, auto-moves the map camera to it, marks it
 * purchasable, waits again and reports completion. Init must run before CheckCondition to set the
 * index and button.
 */
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases;
using UnityEngine;

public class NotificateNextGateCanBeUnlocked : FlowAction
{
    private int nextLevelIndex;
    private HeroicLevelButton nextHeroicLevelButton;
    [SerializeField] private float autoMoveSpeed = 30;
    [SerializeField] private float delayBeforeAutoMove = 1.1f;
    [SerializeField] private float delayAfterAutoMove = 2f;

    protected override void Init()
    {
        // The condition later expects the button's levelNumber to be this value plus one, so index
        // 4 matches level 5.
        nextLevelIndex = DordaTo.Instance.memoryCard.GetProgression.GetNextLevelFromChapter(MapController.Instance.pathDrawer.name);

        PathDrawerPlanet planetPathDrawer = MapController.Instance.pathDrawer as PathDrawerPlanet;
        if (planetPathDrawer != null)
        {
            nextHeroicLevelButton = planetPathDrawer.NextHeroicLevelButton;
        }
        else
        {
            // The button stays null, so CheckCondition reports false.
            Debug.LogError("Path drawer is not PlanetPathDrawer or is null.");
        }
    }

    protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        hasToRun(nextHeroicLevelButton != null &&
                 !nextHeroicLevelButton.IsUnlocked &&
                 nextLevelIndex + 1 == nextHeroicLevelButton.levelNumber &&
                 DordaTo.Instance.currencyController.SoftCoins >= nextHeroicLevelButton.KeysToUnlock
                 );
        yield return null;
    }

    protected override void Action()
    {
        StartCoroutine(ActionCoroutine());
    }

    IEnumerator ActionCoroutine()
    {
        yield return new WaitForSeconds(delayBeforeAutoMove);

        //Moves the cameraController automatically to the next gate to unlock.
        MovePathCameraBehaviour.OnAutoMovingEnded += OnOnAutoMovingEnded;
        // The same offset as the condition: level 5 targets index 4.
        MapController.Instance.moveCameraBehaviour.StartAutoMove(nextHeroicLevelButton.levelNumber - 1, autoMoveSpeed, true);
    }

    private void OnOnAutoMovingEnded(bool b)
    {
        // Unsubscribing first stops this static event from calling back on later auto-moves.
        MovePathCameraBehaviour.OnAutoMovingEnded -= OnOnAutoMovingEnded;
        nextHeroicLevelButton.SetAsPurchasable();
        StartCoroutine(PostActionCoroutine());
    }

    IEnumerator PostActionCoroutine()
    {
        yield return new WaitForSeconds(delayAfterAutoMove);
        ActionCompleted();
    }
}
