/*
 * A hand tutorial that points at one TutorialButton. PlayTutorial locks the map and waits until a
 * button whose buttonId equals tutorialButtonId announces itself. It then waits
 * timeToActivateTutorialButton more seconds and starts the inherited logic chain. The announce
 * handler is added in Awake, so a button shown before PlayTutorial is still caught, and the
 * matched button becomes the hand's target.
 */
using ElmeNex.Core.Utils;
using System.Collections;
using UnityEngine;

public class UITutorialButtonTutorialItem : UIHandTutorialItem
{
    public float timeToActivateTutorialButton;
    public Vector2 handOffsetPosition;
    
    bool showTutorialButton;
    TutorialButton tutorialButton;

    override protected void Awake()
    {
        base.Awake();

        // Subscribed early because the button may announce itself before this item plays.
        TutorialButton.OnShowTutorialButton += HandleOnShowTutorialButton;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        TutorialButton.OnShowTutorialButton -= HandleOnShowTutorialButton;

        StopAllCoroutines();
    }

    public override void PlayTutorial()
    {
        StartCoroutine(WaitForShowTutorialButton());
    }

    override protected Vector3 GetTargetViewportPosition()
    {
        if (tutorialButton == null)
        {
            return Vector3.zero;
        }

        var camera = WindowManager.Instance.Canvas.worldCamera;
        var tutorialButtonGO = tutorialButton.gameObject;
        Vector3 viewportWorldPosition = camera.WorldToViewportPoint(tutorialButtonGO.transform.position);
        // The offset is added in viewport units, where 0 to 1 spans the screen. Example: viewport
        // (0.5, 0.4) with offset (0.05, -0.1) gives (0.55, 0.3). z comes from this object's own
        // transform, not from the projection.
        var newPosition = new Vector3(viewportWorldPosition.x + handOffsetPosition.x, viewportWorldPosition.y + handOffsetPosition.y, transform.position.z);

        return newPosition;
    }

    IEnumerator WaitForShowTutorialButton ()
    {
        TutorialMapController.Instance.LockMap();

        while(!showTutorialButton)
        {
            yield return null;
        }

        // The extra delay starts only after the button has appeared.
        yield return new WaitForSeconds(timeToActivateTutorialButton);

        ExecuteLogicChain();

        yield return null;
    }

    void HandleOnShowTutorialButton (TutorialButton tutorialButton)
    {
        if (tutorialButton == null) { return; }

        string tutorialButtonIdLoaded = tutorialButton.buttonId;

        // Buttons with other ids are ignored, and the listener stays subscribed until the matching
        // one shows.
        if (tutorialButtonId == tutorialButtonIdLoaded)
        {
            TutorialButton.OnShowTutorialButton -= HandleOnShowTutorialButton;
            showTutorialButton = true;
            this.tutorialButton = tutorialButton;
        }
    }
}
