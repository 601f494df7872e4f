/*
 * Hand tutorial that points at the mission tile indicator: it offsets the indicator's world
 * position and projects the result through the game UI camera into viewport coordinates.
 */
using UnityEngine;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.UI;

public class UIHighlightMissionTileIndicatorTutorialItem : UIHandTutorialItem
{
	public Vector2 handOffset = Vector2.zero;

	protected override Vector3 GetTargetViewportPosition ()
	{
		Vector3 defaultPosition = Vector3.zero;
		Camera uiCamera = SWGame.Instance.UI.uiCamera;

		MissionTileIndicator missionTileIndicator = DordaTo.Instance.missionsManager.GetMissionTileIndicator();
		GameObject missionTileIndicatorGameObject = missionTileIndicator != null ? missionTileIndicator.gameObject : null;
		// With no indicator, the hand falls back to viewport (0,0).
		if(missionTileIndicatorGameObject == null)
		{
			return defaultPosition;
		}

		Vector3 missionTileIndicatorPosition = missionTileIndicatorGameObject.transform.position;
		// The offset is in world units and is applied before projection; the indicator's z is kept
		// unchanged.
		Vector3 hanPosition = new Vector3(missionTileIndicatorPosition.x + handOffset.x, missionTileIndicatorPosition.y + handOffset.y, missionTileIndicatorPosition.z);
		return uiCamera.WorldToViewportPoint(hanPosition);
	}
}
