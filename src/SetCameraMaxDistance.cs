/*
 * Limits how far the map camera can travel, using a level derived from whichever path drawer type
 * is present, then completes.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Maps;
using System.Collections;

public class SetCameraMaxDistance : FlowAction {

	PathDrawerPlanet pathDrawerPlanet;
	PathDrawerEvent pathdrawerEvent;

	protected override void Init () {
		// A failed "as" cast leaves the field null, so at most the matching branch in Action
		// applies.
		pathDrawerPlanet = MapController.Instance.pathDrawer as PathDrawerPlanet;
		pathdrawerEvent = MapController.Instance.pathDrawer as PathDrawerEvent;
	}

	protected override IEnumerator CheckCondition (System.Action<bool> hasToRun) {

		hasToRun (true);

		yield return null;
	}

	protected override void Action () {

		int maxLevel = 0;

		if (pathDrawerPlanet != null) {
			// Example: MaxUnlockedLevel 7 and NextHeroicLevel 5 give LastLevel. With
			// MaxUnlockedLevel 3, the result is 5.
			maxLevel = (pathDrawerPlanet.MaxUnlockedLevel > pathDrawerPlanet.NextHeroicLevel) ? pathDrawerPlanet.LastLevel : pathDrawerPlanet.NextHeroicLevel;
		}

		if (pathdrawerEvent != null) {
			// Checked second, so an event drawer's LastLevel wins. If neither type matches, the
			// max level stays 0.
			maxLevel = pathdrawerEvent.LastLevel;
		}

		MapController.Instance.moveCameraBehaviour.SetMaxDistance (maxLevel);

		ActionCompleted ();
	}
}
