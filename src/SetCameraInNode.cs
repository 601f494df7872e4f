/*
 * Places the map camera at a level node and completes at once. A pending droid bay lock node takes
 * priority, then the level just played when returning from a game, and otherwise the chapter's
 * next level cached in Init.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.DroidBay;
using ObnoNex.Maps;
using System.Collections;

public class SetCameraInNode : FlowAction {

	private int nextLevelIndex;

	protected override void Init () {

		// The chapter is looked up by the path drawer's object name.
		nextLevelIndex = DordaTo.Instance.memoryCard.GetProgression.GetNextLevelFromChapter (MapController.Instance.pathDrawer.name);

	}

	protected override IEnumerator CheckCondition (System.Action<bool> hasToRun) {

		hasToRun (true);

		yield return null;
	}

	protected override void Action () {

		if (DroidBayFSM.IsInstanceValid && DroidBayFSM.Instance.islockNode) {
			MapController.Instance.moveCameraBehaviour.SetCameraAtLevel (
				DroidBayFSM.Instance.lockNode);
			
			// Clearing the flag consumes the lock, so later runs fall through to the other cases.
			DroidBayFSM.Instance.islockNode = false;
		} else if (MapController.Instance.cameFromGameBlackBoardCached) {
			// Uses the cached level number minus one. Example: cached level 5 places the camera at
			// 4.
			MapController.Instance.moveCameraBehaviour.SetCameraAtLevel (MapController.Instance.levelNumberBlackBoardCached - 1);
		} else {
			MapController.Instance.moveCameraBehaviour.SetCameraAtLevel (nextLevelIndex);
		}

		ActionCompleted ();
	}
}
