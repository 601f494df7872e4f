/*
 * A hand-pointer tutorial that points at a level node on the map. Once its own tutorial popup is
 * shown, it unlocks only that node and map input, and locks the camera. nodeNum is 1-based; Awake
 * stores the 0-based index that the path drawer and TutorialMapController expect.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Maps;
using UnityEngine;

public class UINodeTutorialItem : UIHandTutorialItem
{
    public int nodeNum;
    public float offsetY = 0.5f;

    int nodeLevelIndex;

    override protected void Awake () 
    {
        base.Awake();
        // Example: nodeNum 3 gives nodeLevelIndex 2.
        nodeLevelIndex = nodeNum - 1;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (WindowManager.IsInstanceValid) { WindowManager.Instance.OnWindowShown -= HandleOnWindowShown; }
    }

    public override void PlayTutorial()
    {
        base.PlayTutorial();
        // The listener is added after the base play call and removed again in OnDestroy in case
        // the popup never appears.
        WindowManager.Instance.OnWindowShown += HandleOnWindowShown;
    }

    override protected Vector3 GetTargetViewportPosition()
    {
        Vector3 targetViewportWorldPosition = Vector3.zero;

        // Calculate viewport position
        Camera mapCamera = MapController.Instance.cameraMap;
        var levelButton = MapController.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex (nodeLevelIndex);
        // With no button at that index, the hand target falls back to the viewport origin (0,0,0).
        if (levelButton == null)
        {
            return targetViewportWorldPosition;
        }
        var levelPosition = levelButton.gameObject.transform.position;
        // offsetY is in world units on the map, applied before projection. A node at y = 2 with
        // the default 0.5 is projected from y = 2.5.
        var newPosition = new Vector3(levelPosition.x , levelPosition.y + offsetY, levelPosition.z);
        targetViewportWorldPosition = mapCamera.WorldToViewportPoint(newPosition);

        return targetViewportWorldPosition;
    }

    void HandleOnWindowShown (Window window)
    {
        if (window.WindowId == tutorialPopUpId)
        {
            if (WindowManager.IsInstanceValid) { WindowManager.Instance.OnWindowShown -= HandleOnWindowShown; }

            // Unlocking happens only after the popup is up, so the player can tap this node and
            // nothing else.
            TutorialMapController.Instance.UnlockNode(nodeLevelIndex);
            TutorialMapController.Instance.UnlockInputMap();
            TutorialMapController.Instance.LockCamera(true);
        }
    }
}
