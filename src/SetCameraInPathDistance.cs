/*
 * Moves the map camera to a fixed distance along the path and completes immediately.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Maps;
using System.Collections;

public class SetCameraInPathDistance : FlowAction {

	#region SERIALIZABLE VARIABLES

	/// <summary>
	/// Path distance passed directly to SetCameraAtDistance.
	/// </summary>
	public float distance;

	#endregion

	protected override void Init () { }

	protected override IEnumerator CheckCondition (System.Action<bool> hasToRun) {

		hasToRun (true);

		yield return null;
	}

	protected override void Action () {

		MapController.Instance.moveCameraBehaviour.SetCameraAtDistance (distance);

		ActionCompleted ();
	}
}
