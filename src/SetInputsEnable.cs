/*
 * Gives input back to the player on the map and completes at once. It removes the map flow lock
 * context and then re-enables MapController input.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Maps;
using System.Collections;

public class SetInputsEnable : FlowAction {


	protected override void Init () { }

	protected override IEnumerator CheckCondition (System.Action<bool> hasToRun) {

		hasToRun (true);

		yield return null;
	}

	protected override void Action () {
		InputManager.Instance.RemoveLockContext (InputManagerLockContext.MapFlowAction);
		MapController.Instance.EnableInput (this);

		ActionCompleted ();
	}


}
